/*
 * Models a signal split into a request and a reply. Constructing one also builds a RequestSignal
 * and a ResponseSignal whose parent is this instance, so both take a name derived from this one
 * and share its interface type and argument types. The static helpers tell the two halves apart by
 * runtime type.
 */
#region Using directives

using System;
using CoDIA.Infrastructure.DesignByContract;

#endregion


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    namespace StateMachineSignals
    {
        /// <summary>
        /// Asynchronous signal sent by the state machine to other component.
        /// Current asynchronous signal is assosiated with an interface and its method.
        /// </summary>
        internal class AsyncSignal : SignalBase
        {
            internal AsyncSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes)
                : base(signalName, signalInterface, methodArgumentsTypes)
            {
                // The halves are created after the base constructor has stored the name and
                // interface, which they read, so "OpenCatalog" yields "OpenCatalogRequest" and
                // "OpenCatalogResponse".
                requestSignal = new RequestSignal("Request", this);
                responseSignal = new ResponseSignal("Response", this);
            }

            #region Members

            public RequestSignal Request
            {
                get { return requestSignal; }
            }

            public ResponseSignal Response
            {
                get { return responseSignal; }
            }

            public static bool IsRequest(SignalBase signal)
            {
                return signal is RequestSignal;
            }


            public static bool IsResponse(SignalBase signal)
            {
                return signal is ResponseSignal;
            }

            #endregion

            #region Attributes

            private readonly RequestSignal requestSignal;
            private readonly ResponseSignal responseSignal;

            #endregion
        }
    }
}
