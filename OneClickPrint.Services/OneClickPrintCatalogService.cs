// Shared OneClickPrint contracts: the catalog service. A client opens the catalog of a server, receives it
// and every status, configuration and progress change as notifications, and changes configurations.
using System;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.AbstractService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService
{
    #region Service interfaces

    /// <summary>
    /// Server of a print catalog. Each request is answered by the matching response of
    /// <see cref="IOneClickPrintCatalogClient"/> with the same request id.
    /// </summary>
    public interface IOneClickPrintCatalogServer : IAbstractServer
    {
        /// <summary>Opens the catalog; then the catalog and the statuses are notified.</summary>
        void OpenCatalogRequest(int requestId);

        /// <summary>Closes the catalog after a running print has ended.</summary>
        void CloseCatalogRequest(int requestId, OneClickPrintCatalogHandle handle);

        /// <summary>Sets the status of the item back to its status after initialization.</summary>
        void ResetStatusRequest(int requestId, OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId);

        /// <summary>Applies a new configuration to the item.</summary>
        void ApplyConfigurationRequest(int requestId, OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId,
                                       OneClickPrintConfiguration configuration);
    }

    /// <summary>Client of a print catalog: responses and notifications.</summary>
    public interface IOneClickPrintCatalogClient : IAbstractClient
    {
        void OpenCatalogResponse(int requestId, CoDIAException result, OneClickPrintCatalogHandle handle);

        void CloseCatalogResponse(int requestId, CoDIAException result);

        void ResetStatusResponse(int requestId, CoDIAException result);

        void ApplyConfigurationResponse(int requestId, CoDIAException result);

        void PrintCatalogChangedNotification(OneClickPrintCatalogHandle handle, OneClickPrintCatalog catalog);

        void StatusChangedNotification(OneClickPrintCatalogHandle handle, OneClickPrintStatus status);

        void ConfigurationChangedNotification(OneClickPrintCatalogHandle handle, PrintItemIdentifier printItemId,
                                              OneClickPrintConfiguration configuration);

        void ProgressNotification(OneClickPrintCatalogHandle handle, OneClickPrintProgressInformation progressInformation);
    }

    #endregion

    #region Data types

    /// <summary>
    /// Handle of an opened catalog. Each server derives its own handle; equal by value.
    /// </summary>
    [Serializable]
    public abstract class OneClickPrintCatalogHandle : ServiceParameterBase
    {
        private readonly Guid id;

        protected OneClickPrintCatalogHandle()
        {
            id = Guid.NewGuid();
        }

        public override bool Equals(object obj)
        {
            return obj is OneClickPrintCatalogHandle other && other.id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }

    /// <summary>A catalog: a tree of print items below its root items.</summary>
    [Serializable]
    public class OneClickPrintCatalog : ServiceParameterBase, ICloneable
    {
        public OneClickPrintCatalog(OneClickPrintItem[] rootPrintItem)
        {
            RootPrintItem = rootPrintItem ?? new OneClickPrintItem[0];
        }

        /// <summary>The root items (the array itself may be changed by the owner).</summary>
        public OneClickPrintItem[] RootPrintItem { get; private set; }

        /// <summary>A deep copy: same identifiers, copies of the items and their configurations.</summary>
        public object Clone()
        {
            return new OneClickPrintCatalog(OneClickPrintItem.CopyAll(RootPrintItem));
        }
    }

    /// <summary>One item of a catalog. Leaves have an empty <see cref="Children"/> array.</summary>
    [Serializable]
    public class OneClickPrintItem : ServiceParameterBase
    {
        private readonly LocalizedString description;

        public OneClickPrintItem(LocalizedString name, LocalizedString description, OneClickPrintConfiguration configuration)
            : this(name, description, configuration, null)
        {
        }

        /// <param name="children">The child items; null for none.</param>
        public OneClickPrintItem(LocalizedString name, LocalizedString description, OneClickPrintConfiguration configuration,
                                 OneClickPrintItem[] children)
            : this(new PrintItemIdentifier(), name, description, configuration, children)
        {
        }

        private OneClickPrintItem(PrintItemIdentifier printItemId, LocalizedString name, LocalizedString description,
                                  OneClickPrintConfiguration configuration, OneClickPrintItem[] children)
        {
            PrintItemId = printItemId;
            Name = name;
            this.description = description;
            Configuration = configuration;
            Children = children ?? new OneClickPrintItem[0];
        }

        public PrintItemIdentifier PrintItemId { get; private set; }

        public LocalizedString Name { get; private set; }

        public OneClickPrintConfiguration Configuration { get; set; }

        public OneClickPrintItem[] Children { get; private set; }

        /// <summary>The same item (identifier, name, configuration) with other children.</summary>
        public OneClickPrintItem UpdateChildren(OneClickPrintItem[] children)
        {
            return new OneClickPrintItem(PrintItemId, Name, description, Configuration, children);
        }

        /// <summary>Deep copies of the items, with the same identifiers.</summary>
        internal static OneClickPrintItem[] CopyAll(OneClickPrintItem[] items)
        {
            OneClickPrintItem[] copies = new OneClickPrintItem[items.Length];
            for (int i = 0; i < items.Length; i++)
            {
                OneClickPrintItem item = items[i];
                copies[i] = item == null ? null : new OneClickPrintItem(item.PrintItemId, item.Name, item.description,
                    item.Configuration == null ? null : (OneClickPrintConfiguration)item.Configuration.Clone(),
                    CopyAll(item.Children));
            }
            return copies;
        }
    }

    /// <summary>The status of one print item.</summary>
    [Serializable]
    public class OneClickPrintStatus : ServiceParameterBase
    {
        public OneClickPrintStatus(PrintItemIdentifier printItemIdentifier, PrintStatus status)
        {
            PrintItemIdentifier = printItemIdentifier;
            Status = status;
        }

        public PrintItemIdentifier PrintItemIdentifier { get; private set; }

        public PrintStatus Status { get; private set; }
    }

    /// <summary>
    /// Status of a print item. The GUI shows only its eleven names (first block) and fails on any other,
    /// and the Manager passes the modules' statuses on unchanged; so each name a module or the Manager
    /// sets is an alias (same value) of the GUI name that means the same state. The four names of the
    /// second block are only tested, never set, and must stay apart from every state that is set.
    /// </summary>
    public enum PrintStatus
    {
        // The GUI's names.
        Unknown = 0,
        Initialization,
        Initialized,
        NotAvailable,
        PreparePrinting,
        Printing,
        PrintingCanceled,
        /// <summary>Shown as "Initialization failed"; Manager and TitlePage also set it when printing fails.</summary>
        Error,
        ErrorPrinting,
        PrintingSuccessful,
        Closed,

        // Tested only: DeviceModelAdapter waits to close while Canceling*, Manager skips items in Wait or Deleting.
        Canceling,
        CancelingWithError,
        Wait,
        Deleting,

        // Aliases.
        /// <summary>TitlePage before its items are initialized.</summary>
        Undefined = Unknown,
        /// <summary>Manager before a module is initialized (must differ from the modules' final statuses, Manager waits on it).</summary>
        NotInitialized = Initialization,
        /// <summary>Manager while a module is initialized (same rule as NotInitialized).</summary>
        AsksFatherForEnorcedStatus = Initialization,
        /// <summary>DeviceModelAdapter item available.</summary>
        Available = Initialized,
        /// <summary>TitlePage initialization result; ResetStatus returns to it.</summary>
        Ready = Initialized,
        /// <summary>Manager root item after initialization and reset.</summary>
        Printable = Initialized,
        /// <summary>DeviceModelAdapter initialization result.</summary>
        Unavailable = NotAvailable,
        /// <summary>Manager before PreparePrintRequest.</summary>
        Loading = PreparePrinting,
        /// <summary>TitlePage while preparing.</summary>
        InProgress = PreparePrinting,
        /// <summary>TitlePage close waits while Preparing or Printing.</summary>
        Preparing = PreparePrinting,
        /// <summary>DeviceModelAdapter while preparing and printing pages.</summary>
        PrintingInProgress = Printing,
        /// <summary>DeviceModelAdapter and Manager after a cancel.</summary>
        Canceled = PrintingCanceled,
        /// <summary>DeviceModelAdapter (must differ from Canceled and Failure, DeviceModelAdapter switches on them).</summary>
        CanceledWithError = ErrorPrinting,
        /// <summary>DeviceModelAdapter after a failed print.</summary>
        PrintingError = ErrorPrinting,
        /// <summary>DeviceModelAdapter and TitlePage close end states; TitlePage itself sets Error when printing fails.</summary>
        Failure = Error,
        /// <summary>DeviceModelAdapter and TitlePage after a successful print.</summary>
        Printed = PrintingSuccessful,
        /// <summary>Manager after a successful print.</summary>
        Done = PrintingSuccessful,
        /// <summary>TitlePage close resumes on it; TitlePage itself sets Printed.</summary>
        SuccessfullyPrinted = PrintingSuccessful,
        /// <summary>TitlePage after closing an item.</summary>
        ReadyToBeClosed = Closed,
        /// <summary>TitlePage close resumes on it.</summary>
        SuccessfullyClosed = Closed
    }

    #endregion

    #region GUI configuration controls

    /// <summary>Reports a changed configuration of a print item.</summary>
    public delegate void ConfigurationChangedHandler(OneClickPrintConfiguration configuration, PrintItemIdentifier printItemId);

    /// <summary>A GUI control that edits the configuration of one print item.</summary>
    public interface IOneClickPrintItemControlAccess
    {
        event ConfigurationChangedHandler ConfigurationChanged;

        /// <summary>Raises <see cref="ConfigurationChanged"/> with the edited configuration.</summary>
        void OnConfigurationChanged();

        void Initialize(OneClickPrintConfiguration configuration, PrintItemIdentifier printItemId);

        void UpdateConfiguration(OneClickPrintConfiguration configuration);

        /// <summary>Called before the control is removed; reports pending changes.</summary>
        void Shutdown();
    }

    #endregion

    #region Exceptions

    /// <summary>The catalog handle is not the one of the opened catalog.</summary>
    [Serializable]
    public class InvalidHandleException : CoDIAException
    {
        public InvalidHandleException() : base("Invalid catalog handle.") { }
    }

    /// <summary>The catalog is already open.</summary>
    [Serializable]
    public class CatalogAlreadyOpenedException : CoDIAException
    {
        public CatalogAlreadyOpenedException() : base("The catalog is already opened.") { }
    }

    /// <summary>The configuration cannot be applied (e.g. unknown item).</summary>
    [Serializable]
    public class InvalidConfigurationException : CoDIAException
    {
        public InvalidConfigurationException(string message) : base(message) { }

        public InvalidConfigurationException(string message, Exception innerException) : base(message, innerException) { }
    }

    #endregion
}
