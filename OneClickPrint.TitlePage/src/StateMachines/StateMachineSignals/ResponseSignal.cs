/*
 * Represents the response half of an AsyncSignal. It mirrors RequestSignal: it requires an
 * AsyncSignal parent and exposes that parent with the narrower type.
 */
using System.Linq;
using CoDIA.Infrastructure.DesignByContract;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals
{
    internal class ResponseSignal : SubSignal
    {
        /// <summary>
        /// ResponseSignal constructor.
        /// </summary>
        /// <param name="signalName">Signal name.</param>
        /// <param name="parentSignal">Parent signal instance.</param>
        internal ResponseSignal(string signalName, SignalBase parentSignal)
            : base(signalName, parentSignal)
        {
            // This check runs after the base constructor has copied the name and types from the
            // parent. A parent that is not an AsyncSignal fails the contract here.
            DbC.Require(this, parentSignal is AsyncSignal, "Parent signal should be derived from AsyncSignal.");
        }

        /// <summary>
        /// Parent signal.
        /// </summary>
        public new AsyncSignal Parent
        {
            // This hides SubSignal.Parent with a typed view of the same stored object, so callers
            // can reach Request and Response without casting.
            get { return base.Parent as AsyncSignal; }
        }
    }
}
