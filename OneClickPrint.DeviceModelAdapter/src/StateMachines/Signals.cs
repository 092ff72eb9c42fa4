/*
 * Defines the module's fixed catalog of signal objects as static properties, grouped by abstract
 * nested classes that are never instantiated and serve only as scopes. Each group's static
 * constructor creates all of its signals the first time any member of that group is touched, and
 * the private setters leave that constructor as the only writer. Port operations are AsyncSignal,
 * module operations SyncSignal and sequences SequenceSignal, so each port signal also carries
 * Request and Response parts and each sequence carries Failed and Succeeded parts. Every signal
 * here is built with null argument types.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    namespace StateMachineSignals
    {
        /// <summary>
        /// Class containing signals of a module assosiated with ports and with sequences.
        /// </summary>
        internal abstract class Signals
        {
            #region Member functions

            /// <summary>
            /// Class containing signals of a port.
            /// </summary>
            internal abstract class OneClickPrintPort
            {
                #region Member functions

                /// <summary>
                /// Class containing signals of OneClickPrintCatalogService interface
                /// </summary>
                internal abstract class OneClickPrintCatalogService
                {
                    #region Member functions

                    /// <summary>
                    /// Like every signal in this group it is an AsyncSignal, so callers reach its
                    /// halves as ResetStatus.Request and ResetStatus.Response.
                    /// </summary>
                    internal static AsyncSignal ResetStatus { get; private set; }

                    internal static AsyncSignal CloseCatalog { get; private set; }

                    /// <summary>
                    /// Its string form is "OneClickPrintPort.OpenCatalog", and its request half's
                    /// is "OneClickPrintPort.OpenCatalogRequest".
                    /// </summary>
                    internal static AsyncSignal OpenCatalog { get; private set; }

                    internal static AsyncSignal ApplyConfiguration { get; private set; }


                    // Signals used only for Notifications
                    internal static AsyncSignal PrintCatalogChangedNotification { get; private set; }
                    /// <summary>
                    /// The notification signals are built the same way as the operation signals
                    /// above, so they too carry Request and Response parts.
                    /// </summary>
                    internal static AsyncSignal StatusChangedNotification { get; private set; }

                    #endregion


                    #region Constructors/Destructors

                    /// <summary>
                    /// Static constructor that assigns values to static properties
                    /// </summary>
                    static OneClickPrintCatalogService()
                    {
                        // Both port groups pass typeof(OneClickPrintPort) rather than their own
                        // class, so catalog and print signals share one prefix; ResetStatus
                        // becomes "OneClickPrintPort.ResetStatus".
                        ResetStatus = new AsyncSignal("ResetStatus",
                                                  typeof (OneClickPrintPort),
                                                  null);

                        // It has the same name as SequenceSignals.CloseCatalog, but the different
                        // interface type gives "OneClickPrintPort.CloseCatalog" versus
                        // "SequenceSignals.CloseCatalog", and each is a separate object with its
                        // own id.
                        CloseCatalog = new AsyncSignal("CloseCatalog",
                                                   typeof (OneClickPrintPort),
                                                   null);

                        OpenCatalog = new AsyncSignal("OpenCatalog",
                                                  typeof (OneClickPrintPort),
                                                  null);
                        // Each AsyncSignal also constructs two sub-signals, so this constructor
                        // makes eighteen signal objects for its six properties.
                        ApplyConfiguration = new AsyncSignal("ApplyConfiguration",
                                                  typeof (OneClickPrintPort),
                                                  null);

                        // Signals used only for Notifications
                        PrintCatalogChangedNotification = new AsyncSignal("PrintCatalogChangedNotification",
                                                                        typeof(OneClickPrintPort),
                                                                        null);
                        
                        // Created last; reading any property of this class first runs the whole
                        // constructor, so all six signals exist together.
                        StatusChangedNotification = new AsyncSignal("StatusChangedNotification",
                                                                        typeof (OneClickPrintPort),
                                                                        null);
                    }

                    #endregion
                }

                /// <summary>
                /// Class containing signals of OneClickPrintService interface
                /// </summary>
                internal abstract class OneClickPrintService
                {
                    #region Member functions

                    /// <summary>
                    /// Cancel.Request is named "CancelRequest" and prints as
                    /// "OneClickPrintPort.CancelRequest".
                    /// </summary>
                    internal static AsyncSignal Cancel { get; private set; }

                    internal static AsyncSignal PreparePrint { get; private set; }

                    internal static AsyncSignal PrintNextPage { get; private set; }

                    // Signals used only for Notifications

                    internal static AsyncSignal PrintFinishedNotification { get; private set; }
                    internal static AsyncSignal PrintPreparingFinishedNotification { get; private set; }
                    internal static AsyncSignal PagePrintedNotification { get; private set; }
                    internal static AsyncSignal ProgressNotification { get; private set; }

                    #endregion

                    #region Constructors/Destructors

                    /// <summary>
                    /// Static constructor that assigns values to static properties
                    /// </summary>
                    static OneClickPrintService()
                    {

                        // Initialized in a static constructor separate from
                        // OneClickPrintCatalogService's, so touching one group does not create the
                        // other's signals.
                        Cancel = new AsyncSignal("Cancel",
                                                    typeof(OneClickPrintPort),
                                                    null);

                        PreparePrint = new AsyncSignal("PreparePrint",
                                                    typeof(OneClickPrintPort),
                                                    null);

                        // Its response half is named "PrintNextPageResponse";
                        // AsyncSignal.IsResponse returns true for that half but not for
                        // PrintNextPage itself.
                        PrintNextPage = new AsyncSignal("PrintNextPage",
                                                    typeof(OneClickPrintPort),
                                                    null);

                        // Signals used only for Notifications
                        PrintFinishedNotification = new AsyncSignal("PrintFinishedNotification",
                                                        typeof(OneClickPrintPort),
                                                        null);

                        PrintPreparingFinishedNotification = new AsyncSignal("PrintPreparingFinishedNotification",
                                                        typeof(OneClickPrintPort),
                                                        null);                                                        

                        PagePrintedNotification = new AsyncSignal("PagePrintedNotification",
                                                    typeof(OneClickPrintPort),
                                                    null);

                        // Seven AsyncSignals are created here in total, giving twenty-one signal
                        // objects.
                        ProgressNotification = new AsyncSignal("ProgressNotification",
                                            typeof(OneClickPrintPort),
                                            null);
                    }

                    #endregion
                }

                #endregion
            }

            /// <summary>
            /// Class containing signals of a Module interface.
            /// </summary>
            internal abstract class Module
            {
                #region Member functions

                /// <summary>
                /// Module signals are SyncSignal, which adds nothing to SignalBase, so unlike port
                /// signals they have no Request or Response parts.
                /// </summary>
                internal static SyncSignal Initialize { get; private set; }

                internal static SyncSignal Close { get; private set; }

                internal static SyncSignal ChangeStatus { get; private set; }

                internal static SyncSignal ContinueSequenceExecution { get; private set; }

                #endregion

                #region Constructors/Destructors

                /// <summary>
                /// Static constructor that assigns values to static properties
                /// </summary>
                static Module()
                {
                    // Module passes its own type as the interface, so this signal's string form is
                    // "Module.Initialize".
                    Initialize = new SyncSignal("Initialize",
                                                typeof(Module),
                                                null);

                    Close = new SyncSignal("Close",
                                            typeof(Module),
                                            null);

                    ChangeStatus = new SyncSignal("ChangeStatus",
                                                typeof(Module),
                                                null);

                    // Because SyncSignal builds no sub-signals, each of the four Module signals is
                    // exactly one object.
                    ContinueSequenceExecution = new SyncSignal("ContinueSequenceExecution",
                                                typeof(Module),
                                                null);
                }

                #endregion
            }

            /// <summary>
            /// Class containing signals of sequences.
            /// </summary>
            internal abstract class SequenceSignals
            {

                #region Member functions

                /// <summary>
                /// StatusInitialization sequence signals
                /// </summary>
                internal static SequenceSignal StatusInitialization { get; private set; }


                /// <summary>
                /// ResetStatus sequence signals
                /// </summary>
                internal static SequenceSignal ResetStatus { get; private set; }

                /// <summary>
                /// CloseCatalog sequence signals
                /// </summary>
                internal static SequenceSignal CloseCatalog { get; private set; }

                /// <summary>
                /// ReadParameters sequence signal
                /// </summary>
                internal static SequenceSignal ReadParameters { get; private set; }

                #endregion

                #region Constructors/Destructors

                /// <summary>
                /// Static constructor that assigns values to static members.
                /// </summary>
                static SequenceSignals()
                {

                    // Sequences use typeof(SequenceSignals) as the interface, so this prints as
                    // "SequenceSignals.StatusInitialization" and its outcome parts as
                    // "SequenceSignals.StatusInitializationFailed" and
                    // "SequenceSignals.StatusInitializationSucceeded".
                    StatusInitialization = new SequenceSignal("StatusInitialization",
                                            typeof(SequenceSignals),
                                            null);

                    // This is distinct from OneClickPrintCatalogService.ResetStatus: same name,
                    // but a different interface type and a different object, so the two differ in
                    // string form and id.
                    ResetStatus = new SequenceSignal("ResetStatus",
                                            typeof(SequenceSignals),
                                            null);

                    CloseCatalog = new SequenceSignal("CloseCatalog",
                                            typeof(SequenceSignals),
                                            null);

                    // Created last; its Failed and Succeeded parts are named
                    // "ReadParametersFailed" and "ReadParametersSucceeded".
                    ReadParameters = new SequenceSignal("ReadParameters",
                                            typeof(SequenceSignals),
                                            null);
                }

                #endregion
            }

            #endregion
        }
    }
}
