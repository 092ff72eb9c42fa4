/*
 * Drives the device-parameters module through its catalog and print ports as the Manager would,
 * recording every response and notification it sends back, and checks statuses, notified
 * configurations and the printed text. Each test connects anew and opens the catalog first. Print
 * tests then start preparing, poll until preparing has finished, and print pages one at a time,
 * reading each page back by OCR. The device model's main port, taken from the server's modules,
 * steers the reading: it turns communication off, holds reads and later releases them, or goes
 * offline. Its Requests list shows which calls reached the device and in what order.
 */
using System.Collections.Generic;
using System.Linq;
using CoDIA.DeviceModel;
using CoDIA.Extension.DataTypes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using Xunit;
using static OneClickPrint.Tests.RecordingClient;

namespace OneClickPrint.Tests
{
    /// <summary>The DeviceModelAdapter module through its port, as the Manager uses it, reading the device model.</summary>
    public class DeviceModelAdapterTests
    {
        /// <summary>
        /// A catalog handle the module never issued, so requests made with it must fail with
        /// InvalidHandleException.
        /// </summary>
        private class ForeignHandle : OneClickPrintCatalogHandle { }

        private static DeviceModelMainPort DeviceModel(ModuleClient manager)
        {
            // Single throws unless exactly one module has component type t_DeviceModel, and the
            // cast expects its main port to be a DeviceModelMainPort.
            return (DeviceModelMainPort)manager.Server.Modules.Single(m => m.ComponentType == "t_DeviceModel").MainPort;
        }

        /// <summary>
        /// The first root item of the current catalog, so it only has a value after OpenCatalog has
        /// been answered.
        /// </summary>
        private static PrintItemIdentifier Item(ModuleClient manager) { return manager.CurrentCatalog.RootPrintItem[0].PrintItemId; }

        /// <summary>Sends the prepare request; the reading runs on (its simulated progress rest waits on the host's timer).</summary>
        private static OneClickPrintHandle StartPrepare(ModuleClient manager)
        {
            // PreparePrintResponse is answered before the reading finishes, so callers still have
            // to wait with PreparingFinished before printing.
            manager.Send(id => manager.Print.PreparePrintRequest(id, Item(manager)));
            // Element 2 of the last recorded PreparePrintResponse is the print handle that later
            // page, cancel and finish calls refer to.
            return (OneClickPrintHandle)manager.Last("PreparePrintResponse")[2];
        }

        /// <summary>Waits until preparing has finished; returns its result.</summary>
        private static CoDIAException PreparingFinished(ModuleClient manager)
        {
            // Polls up to 300 times at 50 ms, about 15 seconds, and stops early once the
            // notification has been recorded.
            for (int i = 0; i < 300; i++)
            {
                // Calls is locked because notifications are recorded on the CoDIA thread while
                // this loop reads from the test thread.
                lock (manager.Calls) if (manager.All("PrintPreparingFinishedNotification").Any()) break;
                System.Threading.Thread.Sleep(50);
            }
            // Waiting for the CoDIA thread to go idle lets work queued after the notification run
            // before its result is read.
            Assert.True(CoDIAThread.WaitIdle());
            return Result(manager.Last("PrintPreparingFinishedNotification"));
        }

        /// <summary>Prints the next page on the OCR bitmap, scaled to an A4 page in 1/100 inch as a printer's graphics is.</summary>
        private static void PrintPage(ModuleClient manager, OneClickPrintHandle handle, System.Drawing.Graphics graphics)
        {
            // The transform doubles both axes before the page is drawn, so the page's 1/100 inch
            // units cover the OCR bitmap.
            graphics.ScaleTransform(2f, 2f);
            manager.Send(id => manager.Print.PrintNextPageRequest(id, handle, new OneClickPrintPage(new OneClickPrintContext(graphics))));
        }

        /// <summary>Prints the pages of the prepared item; returns their text, read by OCR.</summary>
        private static List<string> PrintPages(ModuleClient manager, OneClickPrintHandle handle)
        {
            var pages = new List<string>();
            bool hasNext = true;
            // At most five pages are read, so a module that keeps reporting HasNextPage cannot
            // make the loop run forever.
            while (hasNext && pages.Count < 5)
            {
                // PageText.Read supplies the graphics, PrintPage sends the next-page request on
                // it, and the drawn page comes back as OCR text.
                pages.Add(PageText.Read(graphics => PrintPage(manager, handle, graphics)));
                // The answer to whether another page follows comes from the last
                // PagePrintedNotification, element 2.
                hasNext = ((OneClickPrintSequenceInformation)manager.Last("PagePrintedNotification")[2]).HasNextPage;
            }
            return pages;
        }

        [Fact]
        public void OpenCatalogGivesTheAvailableDeviceParametersItem()
        {
            var manager = ModuleClient.Connect("DeviceParametersPort");
            manager.OpenCatalog();

            Assert.True(Result(manager.Last("OpenCatalogResponse")).IsSuccess());
            OneClickPrintItem item = manager.CurrentCatalog.RootPrintItem.Single();
            Assert.Equal("Device parameters", item.Name.DefaultText);
            Assert.Equal(PrintStatus.Available, manager.StatusOf(item.PrintItemId));

            // A second open through the same client, while the catalog is still open, must be
            // refused with CatalogAlreadyOpenedException.
            manager.Send(id => manager.Catalog.OpenCatalogRequest(id));
            Assert.IsType<CatalogAlreadyOpenedException>(Result(manager.Last("OpenCatalogResponse")));
        }

        [Fact]
        public void ApplyConfigurationIsNotifiedAndNeedsTheCatalogHandle()
        {
            var manager = ModuleClient.Connect("DeviceParametersPort");
            OneClickPrintCatalogHandle handle = manager.OpenCatalog();
            OneClickPrintItem item = manager.CurrentCatalog.RootPrintItem[0];
            var configuration = (OneClickPrintConfiguration)item.Configuration.Clone();
            configuration.PrintPageOrientation = PrintPageOrientation.Landscape;
            // The request asks for a non-printable item, yet the notified configuration below
            // stays printable.
            configuration.IsPrintable = false;

            manager.Send(id => manager.Catalog.ApplyConfigurationRequest(id, handle, item.PrintItemId, configuration));
            Assert.True(Result(manager.Last("ApplyConfigurationResponse")).IsSuccess());
            var notified = (OneClickPrintConfiguration)manager.Last("ConfigurationChangedNotification")[2];
            Assert.Equal(PrintPageOrientation.Landscape, notified.PrintPageOrientation);
            Assert.True(notified.IsPrintable);

            manager.Send(id => manager.Catalog.ApplyConfigurationRequest(id, new ForeignHandle(), item.PrintItemId, configuration));
            Assert.IsType<InvalidHandleException>(Result(manager.Last("ApplyConfigurationResponse")));
        }

        [Fact]
        public void ResetStatusAfterPrintingGivesTheInitializationResult()
        {
            var manager = ModuleClient.Connect("DeviceParametersPort");
            OneClickPrintCatalogHandle handle = manager.OpenCatalog();
            OneClickPrintHandle print = StartPrepare(manager);
            Assert.True(PreparingFinished(manager).IsSuccess());
            // Cancelling after preparing has succeeded leaves the item in PrintingError, not in a
            // canceled status.
            manager.Send(id => manager.Print.CancelRequest(id, print));
            Assert.Equal(PrintStatus.PrintingError, manager.StatusOf(Item(manager)));

            // ResetStatus takes the item from PrintingError back to Available, the status it had
            // after opening.
            manager.Send(id => manager.Catalog.ResetStatusRequest(id, handle, Item(manager)));
            Assert.True(Result(manager.Last("ResetStatusResponse")).IsSuccess());
            Assert.Equal(PrintStatus.Available, manager.StatusOf(Item(manager)));
        }

        [Fact]
        public void CloseCatalogEndsInClosedAndRefusesASecondClose()
        {
            var manager = ModuleClient.Connect("DeviceParametersPort");
            OneClickPrintCatalogHandle handle = manager.OpenCatalog();
            PrintItemIdentifier item = Item(manager);

            manager.Send(id => manager.Catalog.CloseCatalogRequest(id, handle));
            Assert.True(Result(manager.Last("CloseCatalogResponse")).IsSuccess());
            Assert.Equal(PrintStatus.Closed, manager.StatusOf(item));

            // The handle is no longer accepted after the first close, so the second close fails as
            // an invalid handle.
            manager.Send(id => manager.Catalog.CloseCatalogRequest(id, handle));
            Assert.IsType<InvalidHandleException>(Result(manager.Last("CloseCatalogResponse")));
        }

        [Fact]
        public void PrintDrawsTheOnlineMenusWithTheirPrintableParametersOnTwoPages()
        {
            var manager = ModuleClient.Connect("DeviceParametersPort");
            manager.OpenCatalog();
            OneClickPrintHandle handle = StartPrepare(manager);
            Assert.True(Result(manager.Last("PreparePrintResponse")).IsSuccess());
            Assert.True(PreparingFinished(manager).IsSuccess());

            List<string> pages = PrintPages(manager, handle);
            // The online menus must fit on exactly two pages, and Diagnostics must land on the
            // second.
            Assert.Equal(2, pages.Count);
            string text = string.Join("\n", pages);
            // Menu titles, values with their units, and formatted enumerations and dates must all
            // appear somewhere in the joined text of both pages.
            foreach (string expected in new[] { "Device parameters", "Identification", "Basic setup / Advanced setup", "Values as read from the device",
                                                "FT-4711-A", "Process temperature", "23.46", "1013.2", "mbar", "5' 6 3/8\"", "Extended",
                                                "Overflow", "Low batt", "2024-03-15 10:30:00", "Low flow cut off", "16.00" })
            {
                Assert.Contains(expected, text);
            }
            Assert.Contains("Diagnostics", pages[1]);
            // None of these texts may appear on any page.
            foreach (string notPrinted in new[] { "Service code", "opensesame", "Spare output", "Factory key", "offline" }) Assert.DoesNotContain(notPrinted, text);
            Assert.True(Result(manager.Last("PrintFinishedNotification")).IsSuccess());
            Assert.Equal(PrintStatus.Printed, manager.StatusOf(Item(manager)));
        }

        [Fact]
        public void PrintReadsTheOfflineMenuWhenTheDeviceDoesNotCommunicate()
        {
            var manager = ModuleClient.Connect("DeviceParametersPort");
            manager.OpenCatalog();
            // Communication is switched off before preparing starts, so the module reads the
            // offline menu, which has no Channel entries.
            DeviceModel(manager).CommunicationEnabled = false;
            OneClickPrintHandle handle = StartPrepare(manager);
            Assert.True(PreparingFinished(manager).IsSuccess());

            string text = string.Join("\n", PrintPages(manager, handle));
            Assert.Contains("Device parameters (offline)", text);
            Assert.Contains("Offline setup", text);
            Assert.Contains("display units", text);
            Assert.Contains("Metric", text);
            Assert.Contains("23.46", text);
            Assert.DoesNotContain("Channel", text);
        }

        [Fact]
        public void CancelWhileReadingEndsThePrintCanceled()
        {
            var manager = ModuleClient.Connect("DeviceParametersPort");
            manager.OpenCatalog();
            DeviceModel(manager).HoldReadsAfter(4);
            OneClickPrintHandle handle = StartPrepare(manager);
            Assert.False(manager.All("PrintPreparingFinishedNotification").Any());

            manager.Send(id => manager.Print.CancelRequest(id, handle));
            Assert.True(Result(manager.Last("CancelResponse")).IsSuccess());
            // The held reads are released only after the cancel has been accepted, so the module
            // sees the cancel before it reads further.
            DeviceModel(manager).ReleaseReads();

            // Both the preparing result and element 1 of PrintFinishedNotification must be
            // PrintCanceledException.
            Assert.IsType<PrintCanceledException>(PreparingFinished(manager));
            Assert.IsType<PrintCanceledException>(manager.Last("PrintFinishedNotification")[1]);
            // No channel variable was requested, so reading stopped at the cancel.
            Assert.DoesNotContain(DeviceModel(manager).Requests, r => r.Contains("Var_Channel"));
        }

        [Fact]
        public void DeviceGoingOfflineWhileReadingAbortsIt()
        {
            var manager = ModuleClient.Connect("DeviceParametersPort");
            manager.OpenCatalog();
            DeviceModel(manager).HoldReadsAfter(4);
            StartPrepare(manager);

            // The connection goes offline while reads are held. Once released, preparing fails
            // with PrintInitializationFailedException, whose inner message says the reading was
            // aborted.
            DeviceModel(manager).SetConnectionState(EConnectionState.Offline);
            DeviceModel(manager).ReleaseReads();

            CoDIAException result = PreparingFinished(manager);
            Assert.IsType<PrintInitializationFailedException>(result);
            Assert.Contains("aborted", result.InnerException.Message);
            Assert.IsType<PrintInitializationFailedException>(manager.Last("PrintFinishedNotification")[1]);
            Assert.Equal(PrintStatus.PrintingError, manager.StatusOf(Item(manager)));
        }

        [Fact]
        public void BlockTransferReadsTheVariablesOverTheLockedConnection()
        {
            // The second argument names the configuration file that makes the module read by block
            // transfer.
            var manager = ModuleClient.Connect("DeviceParametersPort", "DeviceModelAdapterBlockTransferConf.xml");
            manager.OpenCatalog();
            OneClickPrintHandle handle = StartPrepare(manager);
            Assert.True(PreparingFinished(manager).IsSuccess());

            List<string> requests = DeviceModel(manager).Requests;
            int at = -1;
            foreach (string step in new[] { "Register", "OpenConnection OCP-Parameter-Print", "Lock", "Upload OnlineParameterBlock", "Read Var_", "Unlock", "CloseConnection", "Unregister" })
            {
                // Each step is searched only after the index where the previous one was found. The
                // steps must therefore come in this order, though other requests may lie between
                // them.
                at = requests.FindIndex(at + 1, r => r.StartsWith(step));
                Assert.True(at >= 0, step + " missing or out of order");
            }
            int upload = requests.FindIndex(r => r.StartsWith("Upload"));
            // No request before the upload may ask for the temperature value, but it still prints
            // below as 23.46.
            Assert.DoesNotContain(requests.Take(upload), r => r.Contains("Var_Temperature.Value"));

            // Only the first page is read here; it must hold the values that came over the block
            // transfer.
            string text = PageText.Read(graphics => PrintPage(manager, handle, graphics));
            foreach (string expected in new[] { "23.46", "1013.2", "Extended", "2024-03-15 10:30:00" }) Assert.Contains(expected, text);
        }
    }
}
