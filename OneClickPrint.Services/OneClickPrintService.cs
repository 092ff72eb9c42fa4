// Shared OneClickPrint contracts: the print service. The Manager prepares an item of a module, then asks it
// page by page to draw on the Manager's page, until the module reports that no page follows.
using System;
using System.Drawing;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.AbstractService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService
{
    #region Service interfaces

    /// <summary>
    /// Server that prints the items of one catalog. Each request is answered by the matching response of
    /// <see cref="IOneClickPrintClient"/>; the notifications follow.
    /// </summary>
    public interface IOneClickPrintServer : IAbstractServer
    {
        /// <summary>Answered with the print handle; PrintPreparingFinishedNotification follows.</summary>
        void PreparePrintRequest(int requestId, PrintItemIdentifier printItemId);

        /// <summary>Draws the next page; PagePrintedNotification follows, PrintFinishedNotification after the last.</summary>
        void PrintNextPageRequest(int requestId, OneClickPrintHandle handle, OneClickPrintPage nextPage);

        void CancelRequest(int requestId, OneClickPrintHandle handle);
    }

    /// <summary>Client of the print service: responses and notifications.</summary>
    public interface IOneClickPrintClient : IAbstractClient
    {
        void PreparePrintResponse(int requestId, CoDIAException result, OneClickPrintHandle handle);

        void PrintNextPageResponse(int requestId, CoDIAException result);

        void CancelResponse(int requestId, CoDIAException result);

        void PrintPreparingFinishedNotification(OneClickPrintHandle handle, CoDIAException result);

        void PagePrintedNotification(OneClickPrintHandle handle, CoDIAException result,
                                     OneClickPrintSequenceInformation printSequenceInfo);

        void PrintFinishedNotification(OneClickPrintHandle handle, CoDIAException result);
    }

    #endregion

    #region Data types

    /// <summary>Handle of one print run. Each server derives its own handle; equal by value.</summary>
    [Serializable]
    public abstract class OneClickPrintHandle : ServiceParameterBase
    {
        private readonly Guid id;

        protected OneClickPrintHandle()
        {
            id = Guid.NewGuid();
        }

        public override bool Equals(object obj)
        {
            return obj is OneClickPrintHandle other && other.id == id;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }

    /// <summary>
    /// The drawing surface of one page. It holds a live Graphics object, so it is passed only within
    /// one process and is not serializable.
    /// </summary>
    public class OneClickPrintContext : ServiceParameterBase
    {
        public OneClickPrintContext(Graphics printContext)
        {
            PrintContext = printContext;
        }

        public Graphics PrintContext { get; private set; }
    }

    /// <summary>The page a module draws on.</summary>
    public class OneClickPrintPage : ServiceParameterBase
    {
        public OneClickPrintPage(OneClickPrintContext page)
        {
            Page = page;
        }

        public OneClickPrintContext Page { get; private set; }
    }

    /// <summary>Whether another page follows the printed one.</summary>
    [Serializable]
    public class OneClickPrintSequenceInformation : ServiceParameterBase
    {
        public OneClickPrintSequenceInformation(bool hasNextPage)
        {
            HasNextPage = hasNextPage;
        }

        public bool HasNextPage { get; private set; }
    }

    /// <summary>Progress of a module's work on a catalog.</summary>
    [Serializable]
    public class OneClickPrintProgressInformation : ServiceParameterBase
    {
        /// <param name="progressMessage">Text to show; null keeps the text shown before.</param>
        /// <param name="progressValue">Percent, 0 to 100.</param>
        public OneClickPrintProgressInformation(LocalizedString progressMessage, uint progressValue)
        {
            ProgressMessage = progressMessage;
            ProgressValue = progressValue;
        }

        public LocalizedString ProgressMessage { get; private set; }

        public uint ProgressValue { get; private set; }
    }

    #endregion

    #region Exceptions

    /// <summary>The print was canceled.</summary>
    [Serializable]
    public class PrintCanceledException : CoDIAException
    {
        public PrintCanceledException() : this("The print was canceled.") { }

        public PrintCanceledException(string message) : base(ExceptionClassification.Expected, message) { }
    }

    /// <summary>A print is already running.</summary>
    [Serializable]
    public class PrintingBusyException : CoDIAException
    {
        public PrintingBusyException() : base("A print is already running.") { }
    }

    /// <summary>No print has been started (or the handle belongs to none).</summary>
    [Serializable]
    public class PrintNotStartedException : CoDIAException
    {
        public PrintNotStartedException() : base("The print has not been started.") { }

        public PrintNotStartedException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>The print could not be prepared.</summary>
    [Serializable]
    public class PrintInitializationFailedException : CoDIAException
    {
        public PrintInitializationFailedException(string message) : base(message) { }

        public PrintInitializationFailedException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>A page could not be printed.</summary>
    [Serializable]
    public class CannotPrintPageException : CoDIAException
    {
        public CannotPrintPageException(string message) : base(message) { }

        public CannotPrintPageException(string message, Exception innerException) : base(message, innerException) { }
    }

    #endregion
}
