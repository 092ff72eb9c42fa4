/*
 * Drives the Manager end to end the way the GUI does. Each test connects a client to a runtime
 * started from the Manager configuration. It calls functions by name through Invoke or sends
 * catalog requests through Send, then checks the recorded responses and the last status notified
 * for each item. The tests cover catalog content, how configuration spreads, status resets, PDF
 * saving, printing to a queue or a file, cancel and shutdown, reading real output back with
 * pdftotext, pdfinfo and Ghostscript. Tests that start from Connect run Initialize and open the
 * catalog themselves, while tests that start from Open use the catalog at once.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Runtime;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using Xunit;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.FunctionExecutionService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using static OneClickPrint.Tests.PageText;
using static OneClickPrint.Tests.RecordingClient;

namespace OneClickPrint.Tests
{
    /// <summary>The Manager through its UserInterfacePort, as the GUI uses it, over the modules the runtime starts.</summary>
    public class ManagerTests
    {
        /// <summary>
        /// The runtime configuration that every test in this class starts from.
        /// </summary>
        private const string Configuration = "ManagerConf.xml";
        /// <summary>
        /// The printer name passed to SelectPrinter; the Print test reads its jobs from the folder
        /// a cups-pdf queue writes to.
        /// </summary>
        private const string PdfPrinter = "PDF";

        [Fact]
        public void InitializeAndOpenCatalogGivesTheCatalogOfAllModules()
        {
            // Connect instead of Open, so that Initialize and opening the catalog are themselves
            // part of what is checked.
            GuiClient gui = GuiClient.Connect(Configuration);
            Assert.Null(gui.Invoke("Initialize", null, false));   // finishes once the catalog is open
            // The Manager's catalog port is opened like a module's, and Last then reads the
            // response recorded for this request.
            gui.Send(id => gui.Catalog.OpenCatalogRequest(id));

            Assert.True(Result(gui.Last("OpenCatalogResponse")).IsSuccess());
            // WaitFinished must report success before the catalog tree is read.
            Assert.True(gui.WaitFinished(1).IsSuccess());
            Assert.Equal("Documentation", gui.Root.Name.DefaultText);
            // The root lists the module roots in this order, and Equal compares the sequences in
            // order, so the title page must come before the device parameters.
            Assert.Equal(new[] { "Title page", "Device parameters" }, gui.Root.Children.Select(c => c.Name.DefaultText));
            Assert.Equal(new[] { "Cover sheet", "Signature sheet" }, gui.Item("Title page").Children.Select(c => c.Name.DefaultText));
            // The root is Printable while its cover leaf is Ready; the device parameters are only
            // required to have left NotInitialized.
            Assert.Equal(PrintStatus.Printable, gui.StatusOf(gui.Root));
            Assert.Equal(PrintStatus.Ready, gui.StatusOf(gui.Item("Cover sheet")));
            Assert.NotEqual(PrintStatus.NotInitialized, gui.StatusOf(gui.Item("Device parameters")));
        }

        [Fact]
        public void ApplyConfigurationSpreadsARootChangeAndSelectsTheRootForASelectedChild()
        {
            GuiClient gui = GuiClient.Open(Configuration);
            // The configuration is cloned so the catalog's own object stays untouched, and the
            // change reaches the items only through Apply.
            var root = (OneClickPrintConfiguration)gui.Root.Configuration.Clone();
            root.IsSelected = false;
            root.PrintPageOrientation = PrintPageOrientation.Landscape;
            // Unselecting the root and switching it to landscape must reach every item below the
            // title page, which the loop checks.
            Assert.True(gui.Apply(gui.Root, root).IsSuccess());
            foreach (string item in new[] { "Title page", "Cover sheet", "Signature sheet" })
            {
                Assert.False(gui.ConfigurationOf(gui.Item(item)).IsSelected, item);
                Assert.Equal(PrintPageOrientation.Landscape, gui.ConfigurationOf(gui.Item(item)).PrintPageOrientation);
            }

            // Selecting one child afterwards must select the root again, the opposite direction of
            // the spread above.
            var signature = (OneClickPrintConfiguration)gui.ConfigurationOf(gui.Item("Signature sheet")).Clone();
            signature.IsSelected = true;
            Assert.True(gui.Apply(gui.Item("Signature sheet"), signature).IsSuccess());
            Assert.True(gui.ConfigurationOf(gui.Root).IsSelected);

            // An item built with null parts is unknown to the catalog, so Apply yields
            // InvalidConfigurationException instead of a success code.
            Assert.IsType<InvalidConfigurationException>(gui.Apply(new OneClickPrintItem(null, null, signature), signature));
        }

        [Fact]
        public void ResetStatusSetsTheItemsBackAfterSaving()
        {
            GuiClient gui = GuiClient.Open(Configuration);
            string pdf = TempFile(".pdf");
            // Saving sets the root to Done and the printed leaf to Printed, the states the resets
            // below must undo.
            Assert.True(gui.Invoke("SavePDF", new SavePDFParameters(pdf)).IsSuccess());
            Assert.Equal(PrintStatus.Done, gui.StatusOf(gui.Root));
            Assert.Equal(PrintStatus.Printed, gui.StatusOf(gui.Item("Cover sheet")));

            // The root first, then the leaf: each reset is a request of its own, and its response
            // is checked.
            foreach (OneClickPrintItem item in new[] { gui.Root, gui.Item("Cover sheet") })
            {
                gui.Send(id => gui.Catalog.ResetStatusRequest(id, gui.Handle, item.PrintItemId));
                Assert.True(Result(gui.Last("ResetStatusResponse")).IsSuccess());
            }
            // After the resets the statuses are the ones seen right after opening: Printable for
            // the root and Ready for the leaf.
            Assert.Equal(PrintStatus.Printable, gui.StatusOf(gui.Root));
            Assert.Equal(PrintStatus.Ready, gui.StatusOf(gui.Item("Cover sheet")));
            File.Delete(pdf);
        }

        [Fact]
        public void SavePDFWritesTheSelectedItemsIntoOnePdfAndRefusesAReadOnlyFile()
        {
            GuiClient gui = GuiClient.Open(Configuration);
            // Cover data is applied before saving so that the written page can be matched against
            // it.
            var cover = (CoverPageConfiguration)gui.Item("Cover sheet").Configuration.Clone();
            cover.User = "Lin Manager";
            cover.Company = "Manager Works";
            Assert.True(gui.Apply(gui.Item("Cover sheet"), cover).IsSuccess());
            // Selecting the device parameters adds their pages after the two title pages.
            var parameters = (OneClickPrintConfiguration)gui.Item("Device parameters").Configuration.Clone();
            parameters.IsSelected = true;
            Assert.True(gui.Apply(gui.Item("Device parameters"), parameters).IsSuccess());
            string pdf = TempFile(".pdf");

            Assert.True(gui.Invoke("SavePDF", new SavePDFParameters(pdf)).IsSuccess());
            // pdftotext reads one page range at a time: page 1 is the cover, page 2 the signature
            // sheet, and page 3 onward the device parameters. The items therefore have to be
            // written in catalog order.
            string coverPage = Run("pdftotext", "-f 1 -l 1 \"" + pdf + "\" -");
            string signaturePage = Run("pdftotext", "-f 2 -l 2 \"" + pdf + "\" -");
            string parametersPages = Run("pdftotext", "-f 3 \"" + pdf + "\" -");
            Assert.Contains("Lin Manager", coverPage);
            Assert.Contains("Manager Works", coverPage);
            Assert.DoesNotContain("Page 1", coverPage);   // no header and footer on the cover page
            Assert.Contains("Name, Date, Signature", signaturePage);
            // Page numbering counts the cover, so the signature sheet shows Page 2 even though the
            // cover carries no number.
            Assert.Contains("Page 2", signaturePage);
            Assert.Contains("Device parameters", parametersPages);
            Assert.Contains("FT-4711-A", parametersPages);   // the device tag read from the device
            Assert.Contains("Page 3", parametersPages);
            Assert.Equal(PrintStatus.Done, gui.StatusOf(gui.Root));

            // A read-only target makes the second save fail with CannotExecuteFunctionException.
            // The attribute is set back to Normal before the file is deleted.
            File.SetAttributes(pdf, FileAttributes.ReadOnly);
            Assert.IsType<CannotExecuteFunctionException>(gui.Invoke("SavePDF", new SavePDFParameters(pdf)));
            File.SetAttributes(pdf, FileAttributes.Normal);
            File.Delete(pdf);
        }

        [Fact]
        public void PrintSendsThePagesToTheSelectedPrinter()
        {
            GuiClient gui = GuiClient.Open(Configuration);
            var cover = (CoverPageConfiguration)gui.Item("Cover sheet").Configuration.Clone();
            // A random suffix makes the user name unique, so the polling below can pick this run's
            // job out of older files in the output folder.
            cover.User = "Printer " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Assert.True(gui.Apply(gui.Item("Cover sheet"), cover).IsSuccess());
            string output = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");   // where the cups-pdf queue writes
            // Set one second back so that a job written within the same second still passes the
            // write-time filter.
            DateTime start = DateTime.Now.AddSeconds(-1);
            // No file name is given, so the output goes to the queue, unlike the file test below.
            Assert.True(gui.Invoke("SelectPrinter", new PrinterSettingsParameters(new PrinterSettings { PrinterName = PdfPrinter }, null)).IsSuccess());

            Assert.True(gui.Invoke("Print").IsSuccess());
            Assert.Equal(PrintStatus.Done, gui.StatusOf(gui.Root));
            string coverJob = null;
            // Up to 240 tries with 500 ms pauses, about two minutes, because the queue writes its
            // files after Print has returned.
            for (int i = 0; i < 240 && coverJob == null; i++, Thread.Sleep(500))   // the queue converts one job after another
            {
                // Only PDFs written since start are read, and the one whose text contains the
                // unique user name is taken as the cover job.
                coverJob = Directory.Exists(output) ? Directory.GetFiles(output, "*.pdf").Where(f => File.GetLastWriteTime(f) >= start)
                    .FirstOrDefault(f => Run("pdftotext", "\"" + f + "\" -").Contains(cover.User)) : null;
            }
            Assert.NotNull(coverJob);
            // pdfinfo must report exactly one page for the cover job; a job that combined several
            // items would report more.
            Assert.Matches(@"Pages:\s+1\s", Run("pdfinfo", "\"" + coverJob + "\""));   // each item is a job of its own
        }

        [Fact]
        public void SelectPrinterWithAFileNamePrintsIntoThatFile()
        {
            GuiClient gui = GuiClient.Open(Configuration);
            string file = TempFile(".ps");
            // With a file name the pages are written into that file, which Ghostscript's txtwrite
            // device then turns back into text.
            Assert.True(gui.Invoke("SelectPrinter", new PrinterSettingsParameters(new PrinterSettings { PrinterName = PdfPrinter }, file)).IsSuccess());

            Assert.True(gui.Invoke("Print").IsSuccess());
            string text = Run("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=txtwrite -sOutputFile=- \"" + file + "\"");
            // Finding Signature and Page 2 shows that the title pages reached the file together
            // with their footer numbering.
            Assert.Contains("Signature", text);
            Assert.Contains("Page 2", text);
            File.Delete(file);
        }

        [Fact]
        public void CancelDuringSavePDFEndsItAsCanceledWithoutAFile()
        {
            GuiClient gui = GuiClient.Open(Configuration);
            string pdf = TempFile(".pdf");
            // Once SavePDF has been invoked, the cancel is sent with its handle under request id
            // 1000, so it reaches a function that is still running.
            gui.OnInvoked = handle => gui.Functions.CancelRequest(1000, handle);

            // The canceled function returns FunctionExecutionCanceledException, leaves the root
            // Canceled and leaves no PDF behind.
            Assert.IsType<FunctionExecutionCanceledException>(gui.Invoke("SavePDF", new SavePDFParameters(pdf)));
            Assert.True(Result(gui.Last("CancelResponse")).IsSuccess());
            Assert.Equal(PrintStatus.Canceled, gui.StatusOf(gui.Root));
            Assert.False(File.Exists(pdf));
        }

        [Fact]
        public void CloseClosesTheModuleCatalogsReleasesTheServicesAndClosesThePorts()
        {
            GuiClient gui = GuiClient.Connect(Configuration);
            // Ports already open before Initialize are excluded, so the difference taken
            // afterwards is only the ports opened for the modules.
            int[] before = OpenPorts(gui.Server);
            gui.Invoke("Initialize", null, false);
            gui.Send(id => gui.Catalog.OpenCatalogRequest(id));
            gui.WaitFinished(1);
            int[] modulePorts = OpenPorts(gui.Server).Except(before).ToArray();
            Assert.NotEmpty(modulePorts);
            // While the catalog is open, every module port must hold a catalog server; this is the
            // baseline for the checks after closing.
            Assert.All(modulePorts, port => Assert.True(gui.Server.IsServiceHeld(port, typeof(IOneClickPrintCatalogServer))));

            Assert.Null(gui.Invoke("Close", null, false));   // finishes once the catalog is closed
            // The handle is element 2 of the recorded open response, whose elements are request
            // id, result and handle.
            gui.Send(id => gui.Catalog.CloseCatalogRequest(id, (OneClickPrintCatalogHandle)gui.Last("OpenCatalogResponse")[2]));
            Assert.True(Result(gui.Last("CloseCatalogResponse")).IsSuccess());
            // The first argument of the finished notification is the result of Close.
            Assert.True(((CoDIAException)gui.Last("FunctionFinishedNotification")[0]).IsSuccess());
            // Closing must both close each module port and release its print and catalog servers.
            foreach (int port in modulePorts)
            {
                Assert.False(gui.Server.IsPortOpen(port));
                Assert.False(gui.Server.IsServiceHeld(port, typeof(IOneClickPrintServer)));
                Assert.False(gui.Server.IsServiceHeld(port, typeof(IOneClickPrintCatalogServer)));
            }
        }

        private static int[] OpenPorts(ApplicationServer server)
        {
            // Probes only port numbers 1 to 100, so a port above 100 would never count as opened
            // or closed in these tests.
            return Enumerable.Range(1, 100).Where(server.IsPortOpen).ToArray();
        }
    }
}
