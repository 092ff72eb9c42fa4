/*
 * Defines an asynchronous signal kind made of a Request and a Response sub-signal. Both are
 * created by the AsyncSignal constructor and point back to it through a typed Parent. Static
 * helpers classify any signal by its sub-signal type.
 */
using System;
using System.Linq;

using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.ExceptionHandling;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Services;
using SanfordStateMachine;
using SanfordStateMachine.Interfaces;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using PrintDocumentProvider;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals
{
    internal class AsyncSignal : SignalBase
    {
        private readonly RequestSignal request;
        private readonly ResponseSignal response;

        internal AsyncSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes)
            : base(signalName, signalInterface, methodArgumentsTypes)
        {
            // Sub-signal names are built from the parent name plus the given name. For example,
            // "Print" yields "PrintRequest" and "PrintResponse".
            request = new RequestSignal("Request", this);
            response = new ResponseSignal("Response", this);
        }

        public RequestSignal Request
        {
            get { return this.request; }
        }

        public ResponseSignal Response
        {
            get { return this.response; }
        }

        /// <summary>
        /// gets a value that indicates if the signal is a request signal
        /// </summary>
        public static bool IsRequest(SignalBase signal)
        {
            // True only for the Request sub-signal, not for the AsyncSignal itself; a null signal
            // gives false.
            return signal is RequestSignal;
        }

        /// <summary>
        /// gets a value that indicates if the signal is a response signal
        /// </summary>
        public static bool IsResponse(SignalBase signal)
        {
            // Same rule for Response sub-signals.
            return signal is ResponseSignal;
        }
    }

    internal class RequestSignal : SubSignal
    {
        internal RequestSignal(string signalName, SignalBase parentSignal)
            : base(signalName, parentSignal)
        {
            // The contract ties each request to an AsyncSignal, so the typed Parent below does not
            // come back null.
            DbC.Require(this, parentSignal is AsyncSignal, "Parent signal should be derived from AsyncSignal.");
        }

        /// <summary>
        /// gets the parent signal
        /// </summary>
        public new AsyncSignal Parent
        {
            // Hides SubSignal.Parent with an AsyncSignal-typed view of the same reference.
            get { return base.Parent as AsyncSignal; }
        }
    }
    internal class ResponseSignal : SubSignal
    {
        internal ResponseSignal(string signalName, SignalBase parentSignal)
            : base(signalName, parentSignal)
        {
            // Same parent rule as RequestSignal.
            DbC.Require(this, parentSignal is AsyncSignal, "Parent signal should be derived from AsyncSignal.");
        }

        /// <summary>
        /// gets the parent signal
        /// </summary>
        public new AsyncSignal Parent
        {
            // Typed view of the parent, as in RequestSignal.
            get { return base.Parent as AsyncSignal; }
        }
    }

}
