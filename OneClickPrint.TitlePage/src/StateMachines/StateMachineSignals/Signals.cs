/*
 * Catalogs the title-page signals as static fields in nested abstract classes. Module holds
 * synchronous lifecycle signals. OneClickPrintPort holds two groups of asynchronous port signals:
 * catalog service and print service. SequenceSignals holds signals whose sequences end in success
 * or failure. Each signal is created once by its field initializer. Each one, including the
 * Request, Response, Succeeded and Failed sub-signals its constructor makes, draws a SignalId from
 * the factory that SignalBase shares. Every class here is abstract with a protected constructor
 * and is used only through static members.
 */
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.BasicDataTypes;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals
{
    /// <summary>
    /// Being abstract with a protected constructor, this class cannot be instantiated directly and
    /// serves only to group the nested signal classes.
    /// </summary>
    internal abstract class Signals
    {
		#region Protected Constructor

        protected Signals()
        {
        }

		#endregion

        /// <summary>
        /// State machine of the module signals.
        /// </summary>
        internal abstract class Module
        {
            #region Private Static Fields

            /// <summary>
            /// Initialization synchronous signal.
            /// </summary>
            private static SyncSignal initialize = new SyncSignal("Initialize", typeof(Module), null);

            /// <summary>
            /// Close synchronous signal.
            /// </summary>
            private static SyncSignal close = new SyncSignal("Close", typeof(Module), null);

            /// <summary>
            /// Like Initialize and Close, this is a SyncSignal with interface type Module and no
            /// argument types. Its ToString therefore gives "Module.ChangeStatus".
            /// </summary>
            private static SyncSignal changeStatus = new SyncSignal("ChangeStatus", typeof(Module), null);

            /// <summary>
            /// Because null is passed for the argument types, GetMethodArgumentsTypes returns null
            /// for this signal.
            /// </summary>
            private static SyncSignal continueSequenceExecution = new SyncSignal("ContinueSequenceExecution", typeof(Module), null);

            #endregion

            #region Static Properties

            /// <summary>
            /// The setter replaces the shared instance for every later reader. A new SyncSignal
            /// gets its SignalId from a fresh Create call, so its identifier is not the one the old
            /// instance had.
            /// </summary>
            internal static SyncSignal Initialize
            {
                get { return initialize; }
                set { initialize = value; }
            }

            internal static SyncSignal Close
            {
                get { return close; }
                set { close = value; }
            }

            internal static SyncSignal ChangeStatus
            {
                get { return changeStatus; }
                set { changeStatus = value; }
            }

            internal static SyncSignal ContinueSequenceExecution
            {
                get { return continueSequenceExecution; }
                set { continueSequenceExecution = value; }
            }

            #endregion

			#region Protected Constructor

            protected Module()
            {
            }

			#endregion

        }

        /// <summary>
        /// State machine of the OneClickPrintService port signals.
        /// </summary>
        internal abstract class OneClickPrintPort
        {
			#region Protected Constructor

            /// <summary>
            /// The constructor is protected because this class exists only to hold its nested
            /// catalog and print service groups.
            /// </summary>
            protected OneClickPrintPort()
            {
            }

			#endregion

            /// <summary>
            /// Port signals use typeof(OneClickPrintPort) as their interface type rather than their
            /// own nested class. OpenCatalog therefore prints as "OneClickPrintPort.OpenCatalog",
            /// and its request sub-signal prints as "OneClickPrintPort.OpenCatalogRequest".
            /// </summary>
            internal abstract class OneClickPrintCatalogService
            {
                #region Private Static Fields

                /// <summary>
                /// Reset Status asynchronous signal.
                /// </summary>
                private static AsyncSignal resetStatus = new AsyncSignal("ResetStatus", typeof(OneClickPrintPort), null);

                /// <summary>
                /// Stop Catalog asynchronous signal.
                /// </summary>
                private static AsyncSignal closeCatalog = new AsyncSignal("CloseCatalog", typeof(OneClickPrintPort), null);

                /// <summary>
                /// Start Catalog asynchronous signal.
                /// </summary>
                private static AsyncSignal openCatalog = new AsyncSignal("OpenCatalog", typeof(OneClickPrintPort), null);

                /// <summary>
                /// Apply Configuration asynchronous signal.
                /// </summary>
                private static AsyncSignal applyConfiguration = new AsyncSignal("ApplyConfiguration", typeof(OneClickPrintPort), null);

                /// <summary>
                /// The two notification signals are AsyncSignals too, so each also has its own
                /// Request and Response sub-signals.
                /// </summary>
                private static AsyncSignal printCatalogChangedNotification = new AsyncSignal("PrintCatalogChangedNotification", typeof(OneClickPrintPort), null);

                private static AsyncSignal statusChangedNotification = new AsyncSignal("StatusChangedNotification", typeof(OneClickPrintPort), null);

                #endregion

                #region Static Properties

                /// <summary>
                /// The getter returns the field initialized above. An assignment changes the signal
                /// for all code that reads this property afterwards.
                /// </summary>
                internal static AsyncSignal ResetStatus
                {
                    get { return resetStatus; }
                    set { resetStatus = value; }
                }

                internal static AsyncSignal CloseCatalog
                {
                    get { return closeCatalog; }
                    set { closeCatalog = value; }
                }

                internal static AsyncSignal OpenCatalog
                {
                    get { return openCatalog; }
                    set { openCatalog = value; }
                }

                internal static AsyncSignal ApplyConfiguration
                {
                    get { return applyConfiguration; }
                    set { applyConfiguration = value; }
                }

                internal static AsyncSignal PrintCatalogChangedNotification
                {
                    get { return printCatalogChangedNotification; }
                    set { printCatalogChangedNotification = value; }
                }

                internal static AsyncSignal StatusChangedNotification
                {
                    get { return statusChangedNotification; }
                    set { statusChangedNotification = value; }
                }

                #endregion

				#region Protected Constructor

                protected OneClickPrintCatalogService()
                {
                }

				#endregion

            }

            /// <summary>
            /// The print service group shares the OneClickPrintPort interface type with the catalog
            /// group. A name repeated across the two groups would produce the same ToString text.
            /// As things stand, Cancel prints as "OneClickPrintPort.Cancel".
            /// </summary>
            internal abstract class OneClickPrintService
            {
                #region Private Static Fields

                /// <summary>
                /// Cancel asynchronous signal.
                /// </summary>
                private static AsyncSignal cancel = new AsyncSignal("Cancel", typeof(OneClickPrintPort), null);

                /// <summary>
                /// PreparePrint, PrintNextPage and the notification signals are all AsyncSignals
                /// with null argument types.
                /// </summary>
                private static AsyncSignal preparePrint = new AsyncSignal("PreparePrint", typeof(OneClickPrintPort), null);

                private static AsyncSignal printNextPage = new AsyncSignal("PrintNextPage", typeof(OneClickPrintPort), null);

                private static AsyncSignal printFinishedNotification = new AsyncSignal("PrintFinishedNotification", typeof(OneClickPrintPort), null);

                private static AsyncSignal printPreparingFinishedNotification = new AsyncSignal("PrintPreparingFinishedNotification", typeof(OneClickPrintPort), null);

                private static AsyncSignal pagePrintedNotification = new AsyncSignal("PagePrintedNotification", typeof(OneClickPrintPort), null);

                private static AsyncSignal progressNotification = new AsyncSignal("ProgressNotification", typeof(OneClickPrintPort), null);

                #endregion

                #region Static Properties

                /// <summary>
                /// As in the other groups, the setter swaps the shared instance, and later readers
                /// get the replacement.
                /// </summary>
                internal static AsyncSignal Cancel
                {
                    get { return cancel; }
                    set { cancel = value; }
                }

                internal static AsyncSignal PreparePrint
                {
                    get { return preparePrint; }
                    set { preparePrint = value; }
                }

                internal static AsyncSignal PrintNextPage
                {
                    get { return printNextPage; }
                    set { printNextPage = value; }
                }

                internal static AsyncSignal PrintFinishedNotification
                {
                    get { return printFinishedNotification; }
                    set { printFinishedNotification = value; }
                }

                internal static AsyncSignal PrintPreparingFinishedNotification
                {
                    get { return printPreparingFinishedNotification; }
                    set { printPreparingFinishedNotification = value; }
                }

                internal static AsyncSignal PagePrintedNotification
                {
                    get { return pagePrintedNotification; }
                    set { pagePrintedNotification = value; }
                }

                internal static AsyncSignal ProgressNotification
                {
                    get { return progressNotification; }
                    set { progressNotification = value; }
                }

                #endregion

				#region Protected Constructor

                protected OneClickPrintService()
                {
                }

				#endregion

            }
        }

        /// <summary>
        /// State machine sequences signals.
        /// </summary>
        internal abstract class SequenceSignals
        {
            #region Private Static Fields

            /// <summary>
            /// Status Initialization sequence signal.
            /// </summary>
            private static SequenceSignal statusInitialization = new SequenceSignal("StatusInitialization", typeof(SequenceSignals), null);

            /// <summary>
            /// Reset Status sequence signal.
            /// </summary>
            private static SequenceSignal resetStatus = new SequenceSignal("ResetStatus", typeof(SequenceSignals), null);

            /// <summary>
            /// Close Catalog sequence signal.
            /// </summary>
            private static SequenceSignal closeCatalog = new SequenceSignal("CloseCatalog", typeof(SequenceSignals), null);

            /// <summary>
            /// Read Print Parameters signal.
            /// </summary>
            private static SequenceSignal readParameters = new SequenceSignal("ReadParameters", typeof(SequenceSignals), null);

            #endregion

            #region Static Properties

            /// <summary>
            /// These are SequenceSignals, so each has Succeeded and Failed sub-signals, for example
            /// "StatusInitializationSucceeded". ResetStatus and CloseCatalog reuse port signal
            /// names but are separate instances with their own identifiers. Their interface type is
            /// SequenceSignals, so ResetStatus prints as "SequenceSignals.ResetStatus".
            /// </summary>
            internal static SequenceSignal StatusInitialization
            {
                get { return statusInitialization; }
                set { statusInitialization = value; }
            }

            internal static SequenceSignal ResetStatus
            {
                get { return resetStatus; }
                set { resetStatus = value; }
            }

            internal static SequenceSignal CloseCatalog
            {
                get { return closeCatalog; }
                set { closeCatalog = value; }
            }

            /// <summary>
            /// Each nested class runs its own field initializers, so the identifiers depend on the
            /// order in which the classes are initialized, not on their order in this file.
            /// </summary>
            internal static SequenceSignal ReadParameters
            {
                get { return readParameters; }
                set { readParameters = value; }
            }

            #endregion

			#region Protected Constructor

            /// <summary>
            /// The constructor is protected so that this group, like the others, is used only
            /// through its static properties.
            /// </summary>
            protected SequenceSignals()
            {
            }

			#endregion

        }
    }
}
