using System;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.RequestIdentifiers;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals
{
    /// <summary>
    /// Represents abstract internally used state machine signal.
    /// </summary>
    internal abstract class SignalBase
    {
        /// <summary>
        /// Shared by all signals request identifier factory.
        /// </summary>
        private static RequestIdentifierFactory identifierFactory = new RequestIdentifierFactory();

        private System.Type signalInterface;

        private System.Type[] methodArgumentsTypes;

        /// <summary>
        /// Protected constructor of any derived signal.
        /// </summary>
        /// <param name="signalName">Signal name.</param>
        protected SignalBase(string signalName, System.Type signalInterface, System.Type[] methodArgumentsTypes)
        {
            DbC.RequireParameterNotNull(this, signalName);
            DbC.Require(this, signalName != string.Empty, "Value cannot be empty.");
            DbC.RequireParameterNotNull(this, signalInterface);

            this.SignalId = identifierFactory.Create();

            this.signalInterface = signalInterface;
            this.Name = signalName;
            this.methodArgumentsTypes = methodArgumentsTypes;
        }

        /// <summary>
        /// Gets signal name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the signal unique identifier.
        /// </summary>
        internal int SignalId { get; private set; }

        #region Public Static Methods

        /// <summary>
        /// Gets the signal unique identifier.
        /// </summary>
        /// <param name="signal">Signal instance.</param>
        /// <returns>The unique signal identifier.</returns>
        public static implicit operator int(SignalBase signal)
        {
            DbC.RequireParameterNotNull(typeof(SignalBase), signal);

            int result = signal.SignalId;
            return result;
        }

        /// <summary>
        /// Overrides implicit conversion to string for generic signal type.
        /// </summary>
        /// <param name="signal">Signal instance.</param>
        /// <returns>The string which describes signals interface type and signal name.</returns>
        public static implicit operator string(SignalBase signal)
        {
            DbC.RequireParameterNotNull(typeof(SignalBase), signal);

            string result = signal.ToString();
            return result;
        }

        /// <summary>
        /// Overrides implicit conversion to string for generic signal type.
        /// </summary>
        /// <returns>The string which describes signals class type and signal name.</returns>
        public override string ToString()
        {
            return string.Format("{0}.{1}", signalInterface.Name, Name);
        }

        public System.Type GetInterfaceType()
        {
            return this.signalInterface;
        }

        public System.Type[] GetMethodArgumentsTypes()
        {
            return this.methodArgumentsTypes;
        }

        #endregion
    }
}
