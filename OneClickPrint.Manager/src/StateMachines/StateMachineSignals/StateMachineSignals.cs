/*
 * Declares the signal objects that drive the module's state machines and the signal kinds they are
 * built from. The signals are grouped under nested classes of EventID.Signals: client commands,
 * module-internal signals and catalog signals. SequenceSignal and FunctionSignal add Succeeded and
 * Failed sub-signals, and FunctionSignal also inherits Request and Response from AsyncSignal. A
 * SubSignal takes its name, interface type and argument types from its parent. Every signal is
 * created once during static initialization and exposed through a property that can also replace
 * it.
 */
using System;

using CoDIA.Services;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.ExceptionHandling;
using SanfordStateMachine;
using SanfordStateMachine.Interfaces;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals
{
    /// <summary>
    /// contains the event ids and their corresponding event arguments
    /// </summary>
    internal class EventID
    {
        /// <summary>
        /// The abstract nested classes hold only static members, and their types are passed to the
        /// signals as the interface type.
        /// </summary>
        internal abstract class Signals
        {

            internal abstract class Commands
            {
                /// <summary>
                /// A SequenceSignal is sent as-is by the function service. It reports its outcome
                /// through InitializeSucceeded and InitializeFailed.
                /// </summary>
                private static SequenceSignal initialize = new SequenceSignal("Initialize", typeof(Signals.Commands), null);

                /// <summary>
                /// A FunctionSignal: the service sends Print.Request. The derived names are
                /// PrintRequest, PrintResponse, PrintSucceeded and PrintFailed.
                /// </summary>
                private static FunctionSignal print = new FunctionSignal("Print", typeof(Signals.Commands), null);

                /// <summary>
                /// The service sends SavePDF.Request together with SavePDFParameters.
                /// </summary>
                private static FunctionSignal savePDF = new FunctionSignal("SavePDF", typeof(Signals.Commands), null);

                /// <summary>
                /// The service sends Close.Request.
                /// </summary>
                private static FunctionSignal close = new FunctionSignal("Close", typeof(Signals.Commands), null);

                private static SequenceSignal openCatalog = new SequenceSignal("OpenCatalog", typeof(Signals.Commands), null);

                private static SequenceSignal closeCatalog = new SequenceSignal("CloseCatalog", typeof(Signals.Commands), null);

                /// <summary>
                /// CancelRequest sends this signal with the function handle as payload.
                /// </summary>
                private static SequenceSignal cancel = new SequenceSignal("Cancel", typeof(Signals.Commands), null);

                private static FunctionSignal applyChanges = new FunctionSignal("ApplyChanges", typeof(Signals.Commands), null);

                private static FunctionSignal resetStatus = new FunctionSignal("ResetStatus", typeof(Signals.Commands), null);

                private static FunctionSignal selectPrinter = new FunctionSignal("SelectPrinter", typeof(Signals.Commands), null);

                /// <summary>
                /// The property reads the field on each access, so assigning a new signal changes
                /// what later senders and receivers use. Sub-signals created from the old signal
                /// are not carried over.
                /// </summary>
                internal static SequenceSignal Initialize
                {
                    get { return Commands.initialize; }
                    set { Commands.initialize = value; }
                }

                internal static FunctionSignal Print
                {
                    get { return Commands.print; }
                    set { Commands.print = value; }
                }

                internal static FunctionSignal SavePDF
                {
                    get { return Commands.savePDF; }
                    set { Commands.savePDF = value; }
                }

                internal static FunctionSignal Close
                {
                    get { return Commands.close; }
                    set { Commands.close = value; }
                }

                internal static SequenceSignal OpenCatalog
                {
                    get { return Commands.openCatalog; }
                    set { Commands.openCatalog = value; }
                }

                internal static SequenceSignal CloseCatalog
                {
                    get { return Commands.closeCatalog; }
                    set { Commands.closeCatalog = value; }
                }

                internal static SequenceSignal Cancel
                {
                    get { return Commands.cancel; }
                    set { Commands.cancel = value; }
                }

                internal static FunctionSignal ApplyChanges
                {
                    get { return Commands.applyChanges; }
                    set { Commands.applyChanges = value; }
                }

                internal static FunctionSignal ResetStatus
                {
                    get { return Commands.resetStatus; }
                    set { Commands.resetStatus = value; }
                }

                internal static FunctionSignal SelectPrinter
                {
                    get { return Commands.selectPrinter; }
                    set { Commands.selectPrinter = value; }
                }
            }

            /// <summary>
            /// Module signals are SyncSignals, so each one is a single signal with no request,
            /// response or outcome sub-signals.
            /// </summary>
            internal abstract class Module
            {
                private static SyncSignal initialize = new SyncSignal("Initialize", typeof(Signals.Module), null);

                private static SyncSignal close = new SyncSignal("Close", typeof(Signals.Module), null);

                private static SyncSignal changeStatus = new SyncSignal("ChangeStatus", typeof(Signals.Module), null);

                /// <summary>
                /// A plain signal with no sub-signals, like the rest of this group.
                /// </summary>
                private static SyncSignal continueSequenceExecution = new SyncSignal("ContinueSequenceExecution", typeof(Signals.Module), null);

                private static SyncSignal totalProgress = new SyncSignal("TotalProgress", typeof(Signals.Module), null);

                private static SyncSignal progress = new SyncSignal("Progress", typeof(Signals.Module), null);

                internal static SyncSignal Initialize
                {
                    get { return Module.initialize; }
                    set { Module.initialize = value; }
                }

                internal static SyncSignal Close
                {
                    get { return Module.close; }
                    set { Module.close = value; }
                }

                internal static SyncSignal ChangeStatus
                {
                    get { return Module.changeStatus; }
                    set { Module.changeStatus = value; }
                }

                internal static SyncSignal ContinueSequenceExecution
                {
                    get { return Module.continueSequenceExecution; }
                    set { Module.continueSequenceExecution = value; }
                }

                internal static SyncSignal TotalProgress
                {
                    get { return Module.totalProgress; }
                    set { Module.totalProgress = value; }
                }

                internal static SyncSignal Progress
                {
                    get { return Module.progress; }
                    set { Module.progress = value; }
                }
            }

            /// <summary>
            /// Catalog operations are AsyncSignals with Request and Response pairs; the change
            /// notifications are single SyncSignals.
            /// </summary>
            internal abstract class OneClickPrintCatalog
            {
                /// <summary>
                /// Derived names are OpenCatalogRequest and OpenCatalogResponse.
                /// </summary>
                private static AsyncSignal openCatalog = new AsyncSignal("OpenCatalog", typeof(Signals.OneClickPrintCatalog), null);

                private static AsyncSignal closeCatalog = new AsyncSignal("CloseCatalog", typeof(Signals.OneClickPrintCatalog), null);

                private static AsyncSignal resetStatus = new AsyncSignal("ResetStatus", typeof(Signals.OneClickPrintCatalog), null);

                private static AsyncSignal applyConfiguration = new AsyncSignal("ApplyConfiguration", typeof(Signals.OneClickPrintCatalog), null);

                /// <summary>
                /// A single notification signal with no reply sub-signal.
                /// </summary>
                private static SyncSignal printCatalogChangedNotification = new SyncSignal("PrintCatalogChangedNotification", typeof(Signals.OneClickPrintCatalog), null);

                private static SyncSignal statusChangedNotification = new SyncSignal("StatusChangedNotification", typeof(Signals.OneClickPrintCatalog), null);

                private static SyncSignal configurationChangedNotification = new SyncSignal("ConfigurationChangedNotification", typeof(Signals.OneClickPrintCatalog), null);

                internal static AsyncSignal OpenCatalog
                {
                    get { return OneClickPrintCatalog.openCatalog; }
                    set { OneClickPrintCatalog.openCatalog = value; }
                }

                internal static AsyncSignal CloseCatalog
                {
                    get { return OneClickPrintCatalog.closeCatalog; }
                    set { OneClickPrintCatalog.closeCatalog = value; }
                }

                internal static AsyncSignal ResetStatus
                {
                    get { return OneClickPrintCatalog.resetStatus; }
                    set { OneClickPrintCatalog.resetStatus = value; }
                }

                internal static AsyncSignal ApplyConfiguration
                {
                    get { return OneClickPrintCatalog.applyConfiguration; }
                    set { OneClickPrintCatalog.applyConfiguration = value; }
                }

                internal static SyncSignal PrintCatalogChangedNotification
                {
                    get { return OneClickPrintCatalog.printCatalogChangedNotification; }
                    set { OneClickPrintCatalog.printCatalogChangedNotification = value; }
                }

                internal static SyncSignal StatusChangedNotification
                {
                    get { return OneClickPrintCatalog.statusChangedNotification; }
                    set { OneClickPrintCatalog.statusChangedNotification = value; }
                }

                internal static SyncSignal ConfigurationChangedNotification
                {
                    get { return OneClickPrintCatalog.configurationChangedNotification; }
                    set { OneClickPrintCatalog.configurationChangedNotification = value; }
                }
            }

            /// <summary>
            /// Declared directly on Signals, yet it passes OneClickPrintCatalog as its interface
            /// type.
            /// </summary>
            private static SequenceSignal initialization = new SequenceSignal("Initialization", typeof(Signals.OneClickPrintCatalog), null);

            internal static SequenceSignal Initialization
            {
                get { return Signals.initialization; }
                set { Signals.initialization = value; }
            }
        }
    }

    /// <summary>
    /// A sequence reports only its outcome. It has Succeeded and Failed, but no Request or
    /// Response, because it derives from SignalBase rather than AsyncSignal.
    /// </summary>
    internal class SequenceSignal : SignalBase
    {
        private readonly ExecutionSucceededSignal succeeded;
        private readonly ExecutionFailedSignal failed;

        internal SequenceSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes)
            : base(signalName, signalInterface, methodArgumentsTypes)
        {
            // Each sub-signal appends its name to the parent's. For example, "Cancel" yields
            // "CancelFailed" and "CancelSucceeded".
            failed = new ExecutionFailedSignal("Failed", this);
            succeeded = new ExecutionSucceededSignal("Succeeded", this);
        }

        public ExecutionSucceededSignal Succeeded
        {
            get { return this.succeeded; }
        }

        public ExecutionFailedSignal Failed
        {
            get { return this.failed; }
        }
    }

    /// <summary>
    /// Combines both patterns: Request and Response from AsyncSignal plus its own outcome
    /// sub-signals. For example, "SavePDF" yields SavePDFRequest, SavePDFResponse, SavePDFSucceeded
    /// and SavePDFFailed, all sharing the parent's interface and argument types.
    /// </summary>
    internal class FunctionSignal : AsyncSignal
    {
        private readonly ExecutionSucceededSignal succeeded;
        private readonly ExecutionFailedSignal failed;

        internal FunctionSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes)
            : base(signalName, signalInterface, methodArgumentsTypes)
        {
            // These are created after the base constructor has already created Request and
            // Response.
            failed = new ExecutionFailedSignal("Failed", this);
            succeeded = new ExecutionSucceededSignal("Succeeded", this);
        }

        public ExecutionSucceededSignal Succeeded
        {
            get { return this.succeeded; }
        }

        public ExecutionFailedSignal Failed
        {
            get { return this.failed; }
        }
    }

    /// <summary>
    /// Adds nothing to SignalBase: one named signal for a direct, single-step notification.
    /// </summary>
    internal class SyncSignal : SignalBase
    {

        internal SyncSignal(string signalName, Type signalInterface, Type[] methodArgumentsTypes)
            : base(signalName, signalInterface, methodArgumentsTypes)
        {
        }
    }

    /// <summary>
    /// Outcome sub-signal for a failed execution; its parent may be a SequenceSignal or a
    /// FunctionSignal.
    /// </summary>
    internal class ExecutionFailedSignal : SubSignal
    {
        internal ExecutionFailedSignal(string signalName, SignalBase parentSignal)
            : base(signalName, parentSignal)
        {
        }
    }
    /// <summary>
    /// abstract base-class for all sub signals
    /// </summary>
    internal abstract class SubSignal : SignalBase
    {
        /// <summary>
        /// the parent signal
        /// </summary>
        private readonly SignalBase parent;

        /// <summary>
        /// the constructor to create a subsignal
        /// </summary>
        /// <param name="signalName">
        /// name of the signal
        /// </param>
        /// <param name="parentSignal">
        /// the parent signal
        /// </param>
        protected SubSignal(string signalName, SignalBase parentSignal)
            : base(parentSignal.Name + signalName, parentSignal.GetInterfaceType(), parentSignal.GetMethodArgumentsTypes())
        {
            // By this point the base call has already built the name by concatenation, for example
            // "Print" + "Succeeded" gives "PrintSucceeded". It also copied the parent's interface
            // type and argument types, so a sub-signal belongs to the same interface as its
            // parent.
            DbC.RequireParameterNotNull(this, parentSignal);
            this.parent = parentSignal;
        }

        /// <summary>
        /// gets the parent signal
        /// </summary>
        public SignalBase Parent
        {
            // Untyped parent reference; RequestSignal and ResponseSignal hide it with an
            // AsyncSignal-typed property.
            get { return parent; }
        }
    }

    /// <summary>
    /// Outcome sub-signal for a successful execution, the counterpart of ExecutionFailedSignal.
    /// </summary>
    internal class ExecutionSucceededSignal : SubSignal
    {
        internal ExecutionSucceededSignal(string signalName, SignalBase parentSignal)
            : base(signalName, parentSignal)
        {
        }
    }
}
