/*
 * Runs the real GUI in a form on its own STA thread, over a runtime started with
 * ApplicationServerConf.xml, and works it as a user would. Every read of a control and every
 * action goes to the window's thread through Ui. The presentation area's parts are reached by
 * reflection: public properties by name, and fields such as _guiLogic and _currentState. Mouse
 * presses are made by calling the protected OnMouseDown with points worked out from each row's
 * position and depth. Until polls a condition and fails at once if an exception reached the
 * window's thread or time runs out. xUnit builds a new instance for each test, so every test gets
 * a fresh server and window, and Dispose closes the window, which stops the server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Runtime;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using OneClickPrint.Example;
using Xunit;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.GuiControls;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Gui;
using static OneClickPrint.Tests.PageText;

namespace OneClickPrint.Tests
{
    /// <summary>The GUI in a window as the start builds it: its presentation area over the runtime's modules.</summary>
    public class GuiTests : IDisposable
    {
        /// <summary>
        /// Started for each test, because xUnit creates one instance per test method.
        /// </summary>
        private readonly ApplicationServer server = Host.Start("ApplicationServerConf.xml");
        /// <summary>
        /// Filled on the window's thread and read by Until on the test thread, so every access
        /// locks the list.
        /// </summary>
        private readonly List<Exception> errors = new List<Exception>();
        private Form window;
        private Control area;

        public GuiTests()
        {
            // Set from the Shown handler; the test thread must not use window.Invoke before the
            // window's handle exists.
            var shown = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                // The handler is attached before Application.Run, so an exception thrown in an
                // event handler on this thread is collected for Until to report.
                Application.ThreadException += (s, e) => { lock (errors) errors.Add(e.Exception); };
                window = new Form { Width = 900, Height = 700 };
                area = GuiHost.AddPresentationArea(window, server);
                // Closing the window stops the server, so both Dispose and the closing test also
                // end the runtime.
                window.FormClosed += (s, e) => server.Stop();
                window.Shown += (s, e) => shown.Set();
                Application.Run(window);
            });
            // Windows Forms needs a single-threaded apartment, and the apartment can only be set
            // before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            shown.WaitOne();
            // No test begins until the tree is filled, the GUI logic is Ready and every row reads
            // Initialized.
            Until(() => Tree.Nodes.Count > 0 && State == GuiState.Ready && Rows().All(r => r.EndsWith("|Initialized")));
        }

        public void Dispose()
        {
            // The closing test has already closed the window, and Invoke on a disposed form would
            // throw.
            if (!window.IsDisposed) Ui(() => window.Close());
        }

        #region the window's parts

        /// <summary>
        /// Reads a public property of the presentation area by name, on its runtime type.
        /// </summary>
        private object Area(string property) { return area.GetType().GetProperty(property).GetValue(area); }
        private CatalogTreeControl Tree { get { return (CatalogTreeControl)Area("TreeControl"); } }
        /// <summary>
        /// Until _guiLogic has been assigned, the GUI counts as Initializing.
        /// </summary>
        private GuiState State { get { object logic = Field(area, "_guiLogic"); return logic == null ? GuiState.Initializing : (GuiState)Field(logic, "_currentState"); } }
        /// <summary>
        /// GetField searches the runtime type only, so a private field declared in a base class
        /// would not be found.
        /// </summary>
        private static object Field(object owner, string name) { return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner); }

        /// <summary>The tree's rows as "name|status", indented by two spaces a level.</summary>
        private string[] Rows()
        {
            // For Cover sheet at depth 2, the row is four spaces, its name, a bar and the status
            // text from column 1.
            return Ui(() => Nodes(Tree.Nodes).Select(n => new string(' ', Level(n) * 2) + n.GetValue(Tree.Columns[0]) + "|" + n.GetValue(Tree.Columns[1])).ToArray());
        }

        /// <summary>
        /// Pre-order walk, each parent before its children. With every node expanded, the index of
        /// a node here is its row on screen.
        /// </summary>
        private static IEnumerable<TreeListNode> Nodes(TreeListNodes nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                yield return node;
                foreach (TreeListNode child in Nodes(node.Nodes)) yield return child;
            }
        }

        /// <summary>
        /// Root nodes have level 0; each parent adds one.
        /// </summary>
        private static int Level(TreeListNode node) { return node.ParentNode == null ? 0 : Level(node.ParentNode) + 1; }

        /// <summary>
        /// Single requires the name to be unique across the whole tree.
        /// </summary>
        private PrintItemNode Node(string name) { return Ui(() => (PrintItemNode)Nodes(Tree.Nodes).Single(n => (string)n.GetValue(Tree.Columns[0]) == name)); }

        /// <summary>A mouse press on the node's state image: rows of 18 pixels below the header row, the image after the +/- box.</summary>
        private void ClickStateImage(TreeListNode node)
        {
            Ui(() =>
            {
                // The row index counts every node above this one in display order, children
                // included.
                int row = Nodes(Tree.Nodes).ToList().IndexOf(node);
                // Example: Cover sheet is row 2 at level 2, so x = 2·16+24 = 56 and y = 18+2·18+9
                // = 63, the middle of its row.
                MouseDown(Tree, new MouseEventArgs(MouseButtons.Left, 1, Level(node) * 16 + 24, 18 + row * 18 + 9, 0));
            });
        }

        /// <summary>A mouse press on the node's text focuses it.</summary>
        private void Focus(TreeListNode node)
        {
            // Pressing 50 pixels past the indent lands on the text rather than the state image;
            // the assert checks that focus moved.
            Ui(() => MouseDown(Tree, new MouseEventArgs(MouseButtons.Left, 1, Level(node) * 16 + 50, 18 + Nodes(Tree.Nodes).ToList().IndexOf(node) * 18 + 9, 0)));
            Assert.Same(node, Ui(() => Tree.FocusedNode));
        }

        private static void MouseDown(Control control, MouseEventArgs e)
        {
            // OnMouseDown is protected, so it is invoked by reflection and the control runs its
            // own hit test on the given point.
            control.GetType().GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// The check box is a field of the common settings' configuration control, looked up by its
        /// field name.
        /// </summary>
        private CheckBox Check(string name) { return (CheckBox)Field(((DocumentSettings)Area("DocumentSettingsCommon")).ConfigurationControl, name); }

        /// <summary>Clicks an enabled check box of the common settings.</summary>
        private void ClickCheck(string name) { Assert.True(Ui(() => Check(name).Enabled)); Ui(() => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Check(name), new object[] { EventArgs.Empty })); }

        #endregion

        #region helpers

        /// <summary>
        /// Control.Invoke blocks until the delegate has run on the window's thread and rethrows its
        /// exception on the caller.
        /// </summary>
        private T Ui<T>(Func<T> read) { return (T)window.Invoke(read); }
        private void Ui(Action action) { window.Invoke(action); }

        /// <summary>Waits until the condition holds (read on the window's thread); no exception may have reached the window.</summary>
        private void Until(Func<bool> condition, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            // The condition is read on the window's thread every 50 ms, 60 seconds at most by
            // default.
            while (!Ui(condition))
            {
                // Errors are checked on each pass before the timeout, so an exception fails the
                // test rather than waiting out the time.
                lock (errors) Assert.Empty(errors);
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out; tree: " + string.Join("; ", Rows()));
                Thread.Sleep(50);
            }
            // Also checked after success, so an exception thrown during the last pass still fails
            // the test.
            lock (errors) Assert.Empty(errors);
        }

        #endregion

        [Fact]
        public void TreeShowsTheCatalogWithStatuses()
        {
            Assert.Equal(new[] { "Documentation|Initialized", "  Title page|Initialized", "    Cover sheet|Initialized", "    Signature sheet|Initialized", "  Device parameters|Initialized" }, Rows());
            // Only Device parameters starts deselected; the other four rows start selected.
            Assert.Equal(new[] { 1, 1, 1, 1, 0 }, Ui(() => Nodes(Tree.Nodes).Select(n => n.StateImageIndex).ToArray()));   // selected, not selected
        }

        [Fact]
        public void ClickingAStateImageDeselectsAndSelectsTheItemThroughTheManager()
        {
            PrintItemNode cover = Node("Cover sheet");
            ClickStateImage(cover);
            Until(() => cover.StateImageIndex == 0);   // shown once the Manager has answered with the module's configuration
            Assert.False(cover.Configuration.IsSelected);

            // A second press selects the item again, once more through the Manager.
            ClickStateImage(cover);
            Until(() => cover.StateImageIndex == 1);
            Assert.True(cover.Configuration.IsSelected);

        }

        [Fact]
        public void ColourAndLandscapeApplyToTheFocusedItemAndItsChildren()
        {
            PrintItemNode titlePage = Node("Title page"), cover = Node("Cover sheet"), signature = Node("Signature sheet");
            // Orientation is clicked with Title page focused, so it must reach its two children as
            // well.
            Focus(titlePage);
            ClickCheck("_orientation");
            Until(() => cover.Configuration.PrintPageOrientation == PrintPageOrientation.Landscape && signature.Configuration.PrintPageOrientation == PrintPageOrientation.Landscape);
            Assert.Equal(PrintPageOrientation.Landscape, titlePage.Configuration.PrintPageOrientation);

            Focus(cover);
            // The colour is read before the click so the wait can see it change. Its sibling must
            // keep that old value, because the change reaches only the focused item.
            bool colour = cover.Configuration.HasColors;
            ClickCheck("_color");
            Until(() => cover.Configuration.HasColors != colour);
            Assert.Equal(colour, signature.Configuration.HasColors);
            Focus(titlePage);   // the children differ now
            // With the children now differing in colour, the parent's box shows Indeterminate,
            // while orientation is still Landscape for all three and stays Checked.
            Assert.Equal(CheckState.Indeterminate, Ui(() => Check("_color").CheckState));
            Assert.Equal(CheckState.Checked, Ui(() => Check("_orientation").CheckState));
        }

        [Fact]
        public void CoverSheetDataIsKeptAndAnInvalidLogoIsRefused()
        {
            PrintItemNode cover = Node("Cover sheet");
            Focus(cover);
            TitlePageConfigControl editor = CoverSheetEditor();
            // The text boxes are set directly on the window's thread, without key presses.
            Ui(() => { Text(editor, "_user").Text = "Ada Gui"; Text(editor, "_company").Text = "Window Works"; });
            // The object is kept so the wait below can tell when the Manager's answer has replaced
            // it with a new one.
            OneClickPrintConfiguration edited = Ui(() => cover.Configuration);
            Focus(Node("Title page"));   // leaving the item hands the data to the Manager
            Until(() => !ReferenceEquals(cover.Configuration, edited));   // the Manager's answer
            Assert.Equal("Ada Gui", ((CoverPageConfiguration)cover.Configuration).User);
            Focus(cover);
            // The editor is fetched again after refocusing, and it must show the data the Manager
            // kept.
            editor = CoverSheetEditor();
            Assert.Equal(new[] { "Ada Gui", "Window Works" }, Ui(() => new[] { Text(editor, "_user").Text, Text(editor, "_company").Text }));

            string notAnImage = Path.GetTempFileName();
            File.WriteAllText(notAnImage, "no picture");
            var messages = new List<string>();
            Ui(() =>
            {
                // Swapping the editor's message field for InvalidMessages collects the message
                // instead of passing it to the editor's own handler.
                editor.GetType().GetField("titlePageInvalidMessage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(editor, new InvalidMessages(messages));
                // The file holds only text, so SelectImage must refuse it; the second argument is
                // passed as true.
                editor.GetType().GetMethod("SelectImage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(editor, new object[] { notAnImage, true });
            });
            File.Delete(notAnImage);
            Assert.Equal(new[] { "Invalid image file selected." }, messages);
            // After the refusal the logo path stays empty.
            Assert.Equal("", Ui(() => Text(editor, "_logopath").Text));
        }

        [Fact]
        public void SavePdfWritesTheSelectedItemsIntoOneFileWithStatusesAndProgress()
        {
            // Each press toggles one item: Signature sheet becomes deselected and Device
            // parameters, which starts deselected, becomes selected.
            ClickStateImage(Node("Signature sheet"));
            ClickStateImage(Node("Device parameters"));
            Until(() => Node("Signature sheet").StateImageIndex == 0 && Node("Device parameters").StateImageIndex == 1);
            string pdf = TempFile(".pdf");

            SavePdf(pdf);
            Until(() => State == GuiState.Ready);
            // pdftotext writes the text to standard output when "-" is given as the output file,
            // so the tool must be installed for this test.
            string text = Run("pdftotext", "\"" + pdf + "\" -");
            File.Delete(pdf);
            Assert.Contains("Device parameters", text);
            Assert.Contains("FT-4711-A", text);   // read from the device
            Assert.DoesNotContain("Name, Date, Signature", text);   // the signature sheet is not selected
            // The unselected signature sheet stays Initialized while every printed item and its
            // parents finish.
            Assert.Equal(new[] { "Documentation|Printing finished", "  Title page|Printing finished", "    Cover sheet|Printing finished", "    Signature sheet|Initialized", "  Device parameters|Printing finished" }, Rows());
            // The main progress bar must reach 100 once the save is done.
            Assert.Equal(100, Ui(() => ((DevExpress.XtraEditors.ProgressBarControl)Field(Field(area, "_printerAndProgressArea"), "_mainProgressBar")).Position));
        }

        [Fact]
        public void CancelDuringASaveEndsItWithoutAFile()
        {
            ClickStateImage(Node("Device parameters"));
            Until(() => Node("Device parameters").StateImageIndex == 1);
            var device = (CoDIA.DeviceModel.DeviceModelMainPort)server.Modules.Single(m => m.ComponentType == "t_DeviceModel").MainPort;
            // With reads held from the start, the save stays in Printing long enough for the
            // cancel button to be pressed.
            device.HoldReadsAfter(0);   // the device does not answer yet
            string pdf = TempFile(".pdf");
            // The function handle before the save, so the wait can tell that the save's own
            // function has started.
            object before = Field(Logic, "_functionHandle");

            SavePdf(pdf);
            Until(() => State == GuiState.Printing && Field(Logic, "_functionHandle") != before && Button("CancelBtn").Enabled);
            Ui(() => Button("CancelBtn").PerformClick());
            // The held reads are released on the CoDIA thread only after the cancel, so the module
            // sees the cancel before the device answers.
            CoDIAThread.Invoke(device.ReleaseReads);
            Until(() => State == GuiState.Ready);
            Assert.Contains("Documentation|Printing canceled", Rows());
            // A canceled save must leave no file behind.
            Assert.False(File.Exists(pdf));
        }

        [Fact]
        public void ClosingTheWindowClosesTheManager()
        {
            var finished = new List<bool>();
            // The GUI's port is reached through the bridge's control port to hook its
            // FunctionFinished event.
            var port = (ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Gui.UserInterface.DtmUserInterfacePort)((ZenbeFen.Frameworks.GenericUI.DtmBridge.CoDIA.CodiaDtmBridge)Area("DtmBridge")).ControlPort;
            // Records the success of each function that finishes from here on; the only one
            // expected is Close.
            port.FunctionExecutionClient.FunctionFinished += (error, handle, result) => { lock (finished) finished.Add(error.IsSuccess()); };
            // Ports 1 to 200 are scanned for those open and holding the catalog service, which are
            // the Manager's connections to its modules.
            int[] modulePorts = Enumerable.Range(1, 200).Where(server.IsPortOpen).Where(p => server.IsServiceHeld(p, typeof(IOneClickPrintCatalogServer))).ToArray();
            Assert.NotEmpty(modulePorts);   // the Manager's ports to its modules

            object logic = Logic;
            // Close runs inside Invoke, and the asserts that follow expect closing to be complete
            // by the time Invoke returns.
            Ui(() => window.Close());
            Assert.Equal(GuiState.Closed, Field(logic, "_currentState"));
            Assert.True((bool)Field(logic, "_disposed"));   // the host disposed the GUI's port
            lock (finished) Assert.Equal(new[] { true }, finished);   // "Close" finished
            // Every one of those module ports must be closed afterwards.
            Assert.DoesNotContain(modulePorts, server.IsPortOpen);
        }

        #region helpers for saving

        private object Logic { get { return Field(area, "_guiLogic"); } }

        private Button Button(string name) { return (Button)Field(Area("ActionArea"), name); }

        /// <summary>Saves as the Save button does with the file chosen in its dialog.</summary>
        private void SavePdf(string file) { Ui(() => Logic.GetType().GetMethod("SavePdf", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Logic, new object[] { file })); }

        #endregion

        #region cover sheet helpers

        /// <summary>
        /// With Cover sheet focused, the extended settings' configuration control is expected to be
        /// its TitlePageConfigControl.
        /// </summary>
        private TitlePageConfigControl CoverSheetEditor() { return Ui(() => (TitlePageConfigControl)((DocumentSettings)Area("DocumentSettingsExtended")).ConfigurationControl); }

        private static TextBox Text(Control editor, string name) { return (TextBox)Field(editor, name); }

        private class InvalidMessages : ITitlePageInvalidMessage
        {
            private readonly List<string> messages;
            public InvalidMessages(List<string> messages) { this.messages = messages; }
            /// <summary>
            /// Records each message whatever showMessage is.
            /// </summary>
            public void ShowInvalidImageMessage(string invalidMessage, bool showMessage = true) { messages.Add(invalidMessage); }
        }

        #endregion

    }
}
