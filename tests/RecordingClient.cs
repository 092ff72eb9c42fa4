/*
 * Records every catalog response and notification as a name plus its arguments in one list. The
 * list is guarded by a lock because callbacks can come from the runtime's thread while a test is
 * reading. Send gives each request a new id and waits up to 60 seconds for the runtime to go idle,
 * so the answers that request set off are recorded by the time it returns. Tests then read the
 * newest call of a name with Last, all calls of a name with All, the current catalog, or an item's
 * last notified status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using Xunit;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;

namespace OneClickPrint.Tests
{
    /// <summary>A catalog client that records every answer and notification it gets, for the tests that act as a part's caller.</summary>
    public abstract class RecordingClient : IOneClickPrintCatalogClient
    {
        /// <summary>
        /// Each entry holds the callback name and its arguments in parameter order.
        /// </summary>
        public readonly List<Tuple<string, object[]>> Calls = new List<Tuple<string, object[]>>();
        /// <summary>
        /// Ids start at 1 and grow with each Send. Responses are not matched by id, so Last returns
        /// the newest answer of a name whatever its id.
        /// </summary>
        private int lastRequest;

        /// <summary>Sends a request with a new id and waits until all it set off has run; returns the id.</summary>
        public int Send(Action<int> request)
        {
            int id = ++lastRequest;
            request(id);
            // The test fails here if the runtime has not gone idle within 60 seconds.
            Assert.True(CoDIAThread.WaitIdle(60000));
            return id;
        }

        /// <summary>The result code of a recorded answer.</summary>
        public static CoDIAException Result(object[] call) { return (CoDIAException)call[1]; }

        /// <summary>
        /// Last throws InvalidOperationException when no call of that name was recorded.
        /// </summary>
        public object[] Last(string name) { lock (Calls) return Calls.Last(c => c.Item1 == name).Item2; }
        /// <summary>
        /// ToList copies the matches inside the lock, so later callbacks cannot change the sequence
        /// the caller enumerates.
        /// </summary>
        public IEnumerable<object[]> All(string name) { lock (Calls) return Calls.Where(c => c.Item1 == name).Select(c => c.Item2).ToList(); }

        /// <summary>
        /// The catalog is argument 1 of the newest catalog-changed notification.
        /// </summary>
        public OneClickPrintCatalog CurrentCatalog { get { return (OneClickPrintCatalog)Last("PrintCatalogChangedNotification")[1]; } }

        /// <summary>The last status notified for the item.</summary>
        public PrintStatus StatusOf(PrintItemIdentifier id)
        {
            // Only the newest status notified for the item counts; Last throws if the item never
            // had a status notified.
            return All("StatusChangedNotification").Select(a => (OneClickPrintStatus)a[1]).Last(s => s.PrintItemIdentifier == id).Status;
        }

        protected void Record(string name, params object[] args) { lock (Calls) Calls.Add(Tuple.Create(name, args)); }

        public void OpenCatalogResponse(int requestId, CoDIAException result, OneClickPrintCatalogHandle handle) { Record("OpenCatalogResponse", requestId, result, handle); }
        public void CloseCatalogResponse(int requestId, CoDIAException result) { Record("CloseCatalogResponse", requestId, result); }
        public void ResetStatusResponse(int requestId, CoDIAException result) { Record("ResetStatusResponse", requestId, result); }
        public void ApplyConfigurationResponse(int requestId, CoDIAException result) { Record("ApplyConfigurationResponse", requestId, result); }
        public void PrintCatalogChangedNotification(OneClickPrintCatalogHandle handle, OneClickPrintCatalog catalog) { Record("PrintCatalogChangedNotification", handle, catalog); }
        public void StatusChangedNotification(OneClickPrintCatalogHandle handle, OneClickPrintStatus status) { Record("StatusChangedNotification", handle, status); }
        public void ConfigurationChangedNotification(OneClickPrintCatalogHandle handle, PrintItemIdentifier id, OneClickPrintConfiguration configuration) { Record("ConfigurationChangedNotification", handle, id, configuration); }
        public void ProgressNotification(OneClickPrintCatalogHandle handle, OneClickPrintProgressInformation progress) { Record("ProgressNotification", handle, progress); }
    }
}
