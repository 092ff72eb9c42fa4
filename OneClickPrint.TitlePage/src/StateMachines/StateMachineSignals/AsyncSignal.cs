using System;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals
{
    internal class AsyncSignal : SignalBase
    {
        /// <summary>
        /// AsyncSignal constructor.
        /// </summary>
        /// <param name="signalName">Signal Name.</param>
        internal AsyncSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes) : base(signalName, signalInterface, methodArgumentsTypes)
        {
            this.Request = new RequestSignal("Request", this);
            this.Response = new ResponseSignal("Response", this);
        }

        #region Public Properties

        /// <summary>
        /// Invocation request for this signal.
        /// </summary>
        public RequestSignal Request { get; private set; }

        /// <summary>
        /// Invocation response for this signal.
        /// </summary>
        public ResponseSignal Response { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method checks whether signal type is request.
        /// </summary>
        /// <param name="signal">Signal type.</param>
        /// <returns>True, if signal is request, false otherwise.</returns>
        public static bool IsRequest(SignalBase signal)
        {
            return signal is RequestSignal;
        }

        /// <summary>
        /// Method checks whether signal type is response.
        /// </summary>
        /// <param name="signal">Signal type.</param>
        /// <returns>True, if signal is response, false otherwise.</returns>
        public static bool IsResponse(SignalBase signal)
        {
            return signal is ResponseSignal;
        }

        #endregion
    }
}
