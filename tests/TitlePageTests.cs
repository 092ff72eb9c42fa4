/*
 * Exercises the title page module on its own, with a ModuleClient acting as the Manager in each
 * test. The tests cover opening the catalog, applying and keeping cover data, resetting status,
 * printing pages onto bitmaps that are read back by OCR, and the errors for wrong order, unknown
 * items, cancel and a repeated close. PrintPage is the shared print path: a prepare request, then
 * one next-page request with the handle from the prepare response. Combined with PageText.Read, it
 * yields the printed page's text.
 */
using System.Drawing;
using System.Linq;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using CoDIA.Infrastructure.Exceptions;
using Xunit;
using static OneClickPrint.Tests.RecordingClient;

namespace OneClickPrint.Tests
{
    /// <summary>The TitlePage module through its port, as the Manager uses it.</summary>
    public class TitlePageTests
    {
        [Fact]
        public void OpenCatalogGivesTitlePageWithCoverAndSignatureSheet()
        {
            var manager = ModuleClient.Connect("TitlePagePort");
            OneClickPrintCatalogHandle handle = manager.OpenCatalog();

            Assert.True(Result(manager.Last("OpenCatalogResponse")).IsSuccess());
            // Single: the module's catalog must have exactly one root item.
            OneClickPrintItem root = manager.CurrentCatalog.RootPrintItem.Single();
            Assert.Equal("Title page", root.Name.DefaultText);
            Assert.Equal(new[] { "Cover sheet", "Signature sheet" }, root.Children.Select(c => c.Name.DefaultText));
            Assert.IsType<CoverPageConfiguration>(root.Children[0].Configuration);
            // All three items start out Ready after opening.
            foreach (OneClickPrintItem item in new[] { root, root.Children[0], root.Children[1] })
                Assert.Equal(PrintStatus.Ready, manager.StatusOf(item.PrintItemId));

            // A second open on the same port is answered with CatalogAlreadyOpenedException
            // instead of a new handle.
            manager.Send(id => manager.Catalog.OpenCatalogRequest(id));
            Assert.IsType<CatalogAlreadyOpenedException>(Result(manager.Last("OpenCatalogResponse")));
        }

        [Fact]
        public void AppliedCoverConfigurationIsKeptForTheNextOpen()
        {
            var manager = ModuleClient.Connect("TitlePagePort");
            OneClickPrintCatalogHandle handle = manager.OpenCatalog();
            OneClickPrintItem cover = manager.CurrentCatalog.RootPrintItem[0].Children[0];
            var configuration = (CoverPageConfiguration)cover.Configuration.Clone();
            configuration.User = "Ada Tester";
            configuration.Company = "Test Works";

            manager.Send(id => manager.Catalog.ApplyConfigurationRequest(id, handle, cover.PrintItemId, configuration));
            Assert.True(Result(manager.Last("ApplyConfigurationResponse")).IsSuccess());
            // The changed configuration is element 2 of the notification, after the handle and the
            // item id.
            Assert.Equal("Ada Tester", ((CoverPageConfiguration)manager.Last("ConfigurationChangedNotification")[2]).User);

            // An item built with null parts has an identifier the catalog does not know, so the
            // configuration is refused.
            manager.Send(id => manager.Catalog.ApplyConfigurationRequest(id, handle, new OneClickPrintItem(null, null, configuration).PrintItemId, configuration));
            Assert.IsType<InvalidConfigurationException>(Result(manager.Last("ApplyConfigurationResponse")));

            // A new runtime and port still see the applied cover data, so it outlives the first
            // connection.
            var next = ModuleClient.Connect("TitlePagePort");
            next.OpenCatalog();
            var kept = (CoverPageConfiguration)next.CurrentCatalog.RootPrintItem[0].Children[0].Configuration;
            Assert.Equal("Ada Tester", kept.User);
            Assert.Equal("Test Works", kept.Company);
        }

        [Fact]
        public void ResetStatusSetsTheInitialStatusAgain()
        {
            var manager = ModuleClient.Connect("TitlePagePort");
            OneClickPrintCatalogHandle handle = manager.OpenCatalog();
            PrintItemIdentifier cover = manager.CurrentCatalog.RootPrintItem[0].Children[0].PrintItemId;
            // The bitmap is only a drawing target here; the test checks the status after printing,
            // not the page.
            using (var page = new Bitmap(827, 1169))
            using (Graphics graphics = Graphics.FromImage(page)) PrintPage(manager, cover, graphics);
            Assert.Equal(PrintStatus.Printed, manager.StatusOf(cover));

            // Resetting takes the cover from Printed back to Ready.
            manager.Send(id => manager.Catalog.ResetStatusRequest(id, handle, cover));
            Assert.True(Result(manager.Last("ResetStatusResponse")).IsSuccess());
            Assert.Equal(PrintStatus.Ready, manager.StatusOf(cover));
        }

        [Fact]
        public void PrintCoverPageWithTheCoverDataAndSignaturePageOnOnePageEach()
        {
            var manager = ModuleClient.Connect("TitlePagePort");
            OneClickPrintCatalogHandle handle = manager.OpenCatalog();
            OneClickPrintItem cover = manager.CurrentCatalog.RootPrintItem[0].Children[0];
            var configuration = (CoverPageConfiguration)cover.Configuration.Clone();
            configuration.User = "Grace Printer";
            configuration.Company = "Cover Company";
            manager.Send(id => manager.Catalog.ApplyConfigurationRequest(id, handle, cover.PrintItemId, configuration));

            // The printed page is drawn on a white bitmap and passed through OCR, so the check
            // also needs the text to be legible.
            string text = PageText.Read(graphics => PrintPage(manager, cover.PrintItemId, graphics));
            Assert.Contains("Grace Printer", text);
            Assert.Contains("Cover Company", text);
            // The cover fits on one page: the sequence information reports no next page.
            Assert.False(((OneClickPrintSequenceInformation)manager.Last("PagePrintedNotification")[2]).HasNextPage);
            Assert.True(Result(manager.Last("PrintFinishedNotification")).IsSuccess());

            text = PageText.Read(graphics => PrintPage(manager, manager.CurrentCatalog.RootPrintItem[0].Children[1].PrintItemId, graphics));
            Assert.Contains("Name, Date, Signature", text);
            Assert.True(Result(manager.Last("PrintFinishedNotification")).IsSuccess());
        }

        [Fact]
        public void PrintRefusesAnUnknownItemAPageBeforePrepareAndASecondPrepare()
        {
            var manager = ModuleClient.Connect("TitlePagePort");
            manager.OpenCatalog();
            PrintItemIdentifier signature = manager.CurrentCatalog.RootPrintItem[0].Children[1].PrintItemId;

            // A next-page request without a prepared print is refused with
            // PrintNotStartedException.
            manager.Send(id => manager.Print.PrintNextPageRequest(id, null, null));
            Assert.IsType<PrintNotStartedException>(Result(manager.Last("PrintNextPageResponse")));

            // Preparing an unknown item fails both in the response and in the finished
            // notification.
            manager.Send(id => manager.Print.PreparePrintRequest(id, new OneClickPrintItem(null, null, null).PrintItemId));
            Assert.IsType<PrintInitializationFailedException>(Result(manager.Last("PreparePrintResponse")));
            Assert.IsType<PrintInitializationFailedException>(manager.Last("PrintFinishedNotification")[1]);

            // The first prepare of the signature sheet keeps the print busy, so the second one is
            // answered with PrintingBusyException.
            manager.Send(id => manager.Print.PreparePrintRequest(id, signature));
            manager.Send(id => manager.Print.PreparePrintRequest(id, signature));
            Assert.IsType<PrintingBusyException>(Result(manager.Last("PreparePrintResponse")));
        }

        [Fact]
        public void CancelIsRefused()
        {
            var manager = ModuleClient.Connect("TitlePagePort");
            manager.OpenCatalog();
            manager.Send(id => manager.Print.PreparePrintRequest(id, manager.CurrentCatalog.RootPrintItem[0].Children[1].PrintItemId));
            var handle = (OneClickPrintHandle)manager.Last("PreparePrintResponse")[2];

            manager.Send(id => manager.Print.CancelRequest(id, handle));
            // The module does not cancel a prepared print; its cancel response carries a result
            // that is not a success.
            Assert.False(Result(manager.Last("CancelResponse")).IsSuccess());
        }

        [Fact]
        public void CloseCatalogEndsInClosedAndRefusesASecondClose()
        {
            var manager = ModuleClient.Connect("TitlePagePort");
            OneClickPrintCatalogHandle handle = manager.OpenCatalog();
            PrintItemIdentifier root = manager.CurrentCatalog.RootPrintItem[0].PrintItemId;

            // Closing succeeds and leaves the root ReadyToBeClosed. The handle is then invalid, so
            // the second close gets InvalidHandleException.
            manager.Send(id => manager.Catalog.CloseCatalogRequest(id, handle));
            Assert.True(Result(manager.Last("CloseCatalogResponse")).IsSuccess());
            Assert.Equal(PrintStatus.ReadyToBeClosed, manager.StatusOf(root));

            manager.Send(id => manager.Catalog.CloseCatalogRequest(id, handle));
            Assert.IsType<InvalidHandleException>(Result(manager.Last("CloseCatalogResponse")));
        }

        /// <summary>Prepares the item and prints its page onto the graphics, as the Manager's print engine does.</summary>
        internal static void PrintPage(ModuleClient manager, PrintItemIdentifier item, Graphics graphics)
        {
            // Send waits for idle, so the prepare response is already recorded when its handle is
            // read.
            manager.Send(id => manager.Print.PreparePrintRequest(id, item));
            var handle = (OneClickPrintHandle)manager.Last("PreparePrintResponse")[2];
            // One next-page request prints one page; an item with more pages would need further
            // requests.
            manager.Send(id => manager.Print.PrintNextPageRequest(id, handle, new OneClickPrintPage(new OneClickPrintContext(graphics))));
        }
    }
}
