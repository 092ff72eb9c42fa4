/*
 * Base for every state machine signal. It holds a name, an interface type used as a naming scope,
 * optional method argument types, and an integer id taken at construction from one static
 * RequestIdentifierFactory. Implicit conversions let a signal stand in directly for its int id or
 * its "Interface.Name" string. SubSignal builds on this by deriving its name, interface and
 * argument types from a parent.
 */
#region Using directives

using System;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.RequestIdentifiers;

#endregion


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    namespace StateMachineSignals
    {
        /// <summary>
        /// Base class for all signals of state machines associated with specified interface and corresponding method.
        /// </summary>
        internal abstract class SignalBase
        {
            /// <summary>
            /// Constructs an object.
            /// </summary>
            /// <param name="signalName">Name of signal</param>
            /// <param name="signalInterface">Interface type of signal</param>
            /// <param name="methodArgumentsTypes">Method arguments types of the signal</param>
            protected SignalBase(string signalName, Type signalInterface, Type[] methodArgumentsTypes)
            {
                DbC.RequireParameterNotNull(this, signalName);
                // The name must be non-null and non-empty and the interface non-null. Argument
                // types are not checked and may be null, which is what every signal in Signals
                // passes.
                DbC.Require(this, signalName != string.Empty, "Value cannot be empty.");
                DbC.RequireParameterNotNull(this, signalInterface);

                // The id comes from the factory shared by all signal types and is not derived from
                // the name or interface.
                signalId = IdentifierFactory.Create();
                this.signalInterface = signalInterface;
                this.signalName = signalName;
                this.methodArgumentsTypes = methodArgumentsTypes;
            }

            #region Members


            public string Name
            {
                get { return signalName; }
            }

            internal int SignalId
            {
                get { return signalId; }
            }

            public static implicit operator int(SignalBase signal) // cast operator
            {
                DbC.RequireParameterNotNull(typeof (SignalBase), signal);

                return signal.SignalId;
            }

            public static implicit operator string(SignalBase signal) // cast operator
            {
                DbC.RequireParameterNotNull(typeof (SignalBase), signal);

                // Returns ToString(), for example "Module.Initialize" for
                // Signals.Module.Initialize, because Type.Name of a nested class is its simple
                // name.
                return signal.ToString();
            }


            /// <summary>
            /// Overrides <see cref="object.ToString"/>.
            /// </summary>
            public override string ToString()
            {
                return string.Format("{0}.{1}", signalInterface.Name, signalName);
            }

            public Type GetInterfaceType()
            {
                return signalInterface;
            }

            public Type[] GetMethodArgumentsTypes()
            {
                // Returns the stored array itself, so callers get null when the signal was built
                // without argument types.
                return methodArgumentsTypes;
            }

            #endregion

            #region Attributes

            private readonly int signalId;
            private readonly Type signalInterface;
            private readonly string signalName;
            private readonly Type[] methodArgumentsTypes;
            private static readonly RequestIdentifierFactory IdentifierFactory = new RequestIdentifierFactory();

            #endregion
        }
    }
}
