using System;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;


namespace ZenbeFen.Components.CoDIAbased.PrintControl
{
    /// <summary>
    /// Used to observe a value.
    /// </summary>
    public class Observer
    {
        #region Protected attributes

        /// <summary>
        /// Gets the reference to the Plugin class.
        /// </summary>
        protected readonly IPlugin _Plugin;

        #endregion




        #region Public API

        /// <summary>
        /// Occurs when the value has changed.
        /// </summary>
        public event ValueChangedDelegate OnValueChanged;
        public delegate void ValueChangedDelegate( CoDIAValue value );

        /// <summary>
        /// Occurs when observing has stopped.
        /// </summary>
        public event EventHandler OnObservingStopped;


        /// <summary>
        /// Initializes a new instance of the <see cref="Observer"/> class.
        /// </summary>
        public Observer( IPlugin plugin )
        {
            _Plugin = plugin;
            // set _CurrentState to _TargetState to prevent unforeseen behaviour
            _CurrentState = eState.Idle;
            _TargetState = eState.Idle;
        }


        /// <summary>
        /// Starts observing the value with the given value reference.
        /// </summary>
        /// <param name="valueReference">The value reference.</param>
        public virtual void StartObserving( string valueReference )
        {
            _ValueReference = valueReference;
            _TargetState = eState.Observing;
            switch (_CurrentState)
            {
                case eState.Idle:
                    // subscribe for the given valueReference
                    _CurrentState = eState.Subscribing;
                    _Plugin.OnSubscribed += _Plugin_OnSubscribed;
                    _Plugin.OnUpdate += _Plugin_OnUpdate;
                    _SubscribeRequestIdentifier = _Plugin.Subscribe( new ClientSubscription[]
                    {
                        new ClientSubscription( valueReference, 0 )
                    } );
                    _Plugin.ConfirmID( _SubscribeRequestIdentifier );
                    break;
                case eState.Observing:
                case eState.Subscribing:
                case eState.Unsubscribing:
                    // nothing to do
                    break;
                default:
                    DbC.Fail( this, "Unkown state: " + _CurrentState );
                    break;
            }
        }


        /// <summary>
        /// Stops observing the value.
        /// </summary>
        public virtual void StopObserving()
        {
            _TargetState = eState.Idle;
            switch (_CurrentState)
            {
                case eState.Idle:
                    if (OnObservingStopped != null)
                    {
                        OnObservingStopped( this, EventArgs.Empty );
                    }
                    break;
                case eState.Observing:
                    _CurrentState = eState.Unsubscribing;
                    // unsubscribe
                    _Plugin.OnUpdate -= _Plugin_OnUpdate;
                    _Plugin.OnUnsubscribed += _Plugin_OnUnsubscribed;
                    _Plugin.Unsubscribe( _SubscribeRequestIdentifier );
                    break;
                case eState.Subscribing:
                case eState.Unsubscribing:
                    // nothing to do
                    break;
                default:
                    DbC.Fail( this, "Unkown state: " + _CurrentState );
                    break;
            }
        }
        #endregion


        #region Event handling

        private void _Plugin_OnSubscribed( int subscribeRequestIdentifier, bool success )
        {
            if (_SubscribeRequestIdentifier == subscribeRequestIdentifier)
            {
                _Plugin.OnSubscribed -= _Plugin_OnSubscribed;
                if (success)
                {
                    // start monitoring
                    _CurrentState = eState.Observing;
                }
                else
                {
                    _Plugin.OnUpdate -= _Plugin_OnUpdate;
                    _CurrentState = eState.Idle;
                }

                if (_TargetState == eState.Idle)
                {
                    // subscription returned, but is not needed anymore
                    StopObserving();
                }
            }
        }


        private void _Plugin_OnUpdate( int observerId, int objectId, Object neValue )
        {
            if ((observerId == _SubscribeRequestIdentifier) && (objectId == 0))
            {
                CoDIAValue value = neValue as CoDIAValue;
                if (value != null)
                {
                    // update view
                    if (OnValueChanged != null)
                    {
                        OnValueChanged( value );
                    }
                }
                else
                {
                    Log.Error( this, "Value is no CoDIAValue: " + neValue );
                }
            }
        }


        private void _Plugin_OnUnsubscribed( int subscribeRequestIdentifier, bool success )
        {
            if (subscribeRequestIdentifier == _SubscribeRequestIdentifier)
            {
                _CurrentState = eState.Idle;
                _Plugin.OnUnsubscribed -= _Plugin_OnUnsubscribed;
                switch (_TargetState)
                {
                    case eState.Idle:
                        StopObserving();
                        break;
                    case eState.Observing:
                        // restart observing given valueReference
                        StartObserving( _ValueReference );
                        break;
                }
            }
        }

        #endregion


        #region Enums

        private enum eState
        {
            Idle,
            Subscribing,
            Observing,
            Unsubscribing
        }

        #endregion


        #region Private attributes

        /// <summary>
        /// State of the observer (state machine).
        /// </summary>
        volatile eState _CurrentState;

        /// <summary>
        /// The target state. this variable is used to verify late events and is not in an exact state during operation.
        /// </summary>
        volatile eState _TargetState;

        /// <summary>
        /// General purpose _SubscribeRequestIdentifier.
        /// </summary>
        volatile int _SubscribeRequestIdentifier;

        /// <summary>
        /// Value reference that is being observed.
        /// </summary>
        volatile string _ValueReference;

        #endregion

    }
}
