/*
 * Implements a plugin-connected button that asks for a target file when clicked, fills an XML data
 * template from the plugin asynchronously, transforms it with an XSL file and writes the result
 * either as text or converted to PDF. Connect loads the configuration, resolves the resource
 * files, and starts observers for the button image and for whether modal dialogs are allowed.
 * Disconnect stops those observers and raises OnDisconnected once the last one has reported
 * stopping. The button is enabled only while five volatile flags agree, and ApplyHandling
 * recomputes that state and the caption after every flag change. Callbacks that may arrive off the
 * UI thread are passed through BeginInvoke before they touch the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl;
using ZenbeFen.PrintUtility.DataAquisition;
using ZenbeFen.PrintUtility.Transformation;
using ZenbeFen.PrintUtility.Transformation.Converter;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using DevExpress.Utils;


namespace ZenbeFen.Components.CoDIAbased.PrintControl
{
    /// <summary>
    /// The control is the button itself, so Click, Text, Image, Enabled and Size all refer to that
    /// one button.
    /// </summary>
    public class PrintControl : Frameworks.GenericUI.Presentation.DxControls.Controls.GuiButton, IPluginConnector
    {

        /// <summary>
        /// Reference path observed after a successful configuration load; a boolean under it feeds
        /// _handling_PrivateDialogsAllowed, so a false value disables the button.
        /// </summary>
        public const string PrivateDialogsAllowedReference = "EnvironmentInformation.ModalDialogsAllowed";

        /// <summary>
        /// Set by the three-argument Connect, then signalled and cleared once the UI-thread pass of
        /// Connect finishes. A caller on another thread can therefore wait for the connection to
        /// complete even though Connect was passed on with BeginInvoke.
        /// </summary>
        private AutoResetEvent _Connected = null;

        /// <summary>
        /// Designer container, disposed in Dispose only when it is not null.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region [ instance variables ]

        /// <summary>
        /// Plugin supplying labels, translations, paths and error display; set in Connect.
        /// GetFullFileName, SavingFailed, Disconnect and the click path use it without a null
        /// check, so they rely on Connect having run.
        /// </summary>
        private IPlugin _plugin;
        /// <summary>
        /// Loaded from the init string in Connect; it stays null when loading failed, and the
        /// button then remains disconnected.
        /// </summary>
        private Configuration.PrintControlConfiguration _configuration;
        /// <summary>
        /// Non-null only while an acquisition started by a click is running. It is cleared when
        /// that acquisition reports completion or fails to start.
        /// </summary>
        private DataAquisition _data;
        /// <summary>
        /// Path from the save dialog or a TestClick. ConvertHTML2PDF and the writing step read it,
        /// and it is reset to null after every completed save attempt.
        /// </summary>
        private string _targetFile;

        /// <summary>
        /// Enabling conditions combined in ApplyHandling. Writable mirrors PluginInfo.Writable,
        /// Idle is false while a save runs, Connected reflects the outcome of Connect and
        /// Disconnect, ChoosingFile is true while the file dialog is open, and
        /// PrivateDialogsAllowed follows the observed reference.
        /// </summary>
        private volatile bool _handling_Writable;
        /// <summary>
        /// Also selects between the idle caption and the saving caption in UpdateText.
        /// </summary>
        private volatile bool _handling_Idle;
        private volatile bool _handling_Connected;
        private volatile bool _handling_ChoosingFile;
        private volatile bool _handling_PrivateDialogsAllowed;

        /// <summary>
        /// Exists only when the configuration names a ButtonImage; every image it reports replaces
        /// the button image.
        /// </summary>
        private ImageObserver _ImageObserver;
        /// <summary>
        /// Started whenever the configuration loaded, independent of whether the resource files
        /// were found.
        /// </summary>
        private Observer _PrivateDialogObserver;
        /// <summary>
        /// Count of observers started in Connect that have not yet reported stopping.
        /// OnDisconnected is raised when it reaches zero.
        /// </summary>
        private int _ObserverNumbers;
        /// <summary>
        /// Guards _ObserverNumbers, because the stop handlers that change it are not passed to the
        /// UI thread.
        /// </summary>
        private object _ObserverLock;

        /// <summary>
        /// Resolved full paths of the configured input files, built on the first read of
        /// XmlInputFileFiles. An entry is null when that file was found in neither search location.
        /// </summary>
        private string[] _XmlInputFileFilesCached;
        #endregion

        #region [ instance properties ]

        /// <summary>
        /// Null when there is no configuration, no configured name, or the file exists in neither
        /// location searched by GetFullFileName; resolved again on every read.
        /// </summary>
        public string XmlDataTemplateFile
        {
            get
            {
                string ret = null;
                if (_configuration != null && _configuration.XmlDataTemplateFile != null)
                {
                    ret = GetFullFileName(_configuration.XmlDataTemplateFile);
                }
                return ret;
            }
        }
        /// <summary>
        /// Computed once and cached. Returns null when there is no configuration or no input files
        /// are configured; Connect clears the cache to force a new lookup.
        /// </summary>
        public string[] XmlInputFileFiles
        {
            get
            {
                if (_XmlInputFileFilesCached == null && _configuration != null && _configuration.XmlInputFileFile != null)
                {
                    _XmlInputFileFilesCached = new string[_configuration.XmlInputFileFile.Length];
                    for (int i = 0; i < _configuration.XmlInputFileFile.Length; i++)
                    {
                        _XmlInputFileFilesCached[i] = GetFullFileName(_configuration.XmlInputFileFile[i]);
                    }
                }
                return _XmlInputFileFilesCached;
            }
        }
        /// <summary>
        /// Same resolution as XmlDataTemplateFile, applied to the XSL file and repeated on every
        /// read.
        /// </summary>
        public string XslTransformationFile
        {
            get
            {
                string ret = null;
                if (_configuration != null && _configuration.XslTransformationFile != null)
                {
                    ret = GetFullFileName(_configuration.XslTransformationFile);
                }
                return ret;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the PrintControl class.
        /// </summary>
        public PrintControl()
            : base()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            _configuration = null;
            _plugin = null;
            _data = null;
            _targetFile = null;
            _ImageObserver = null;

            // Initial state: idle but disabled, since the button is neither writable nor connected
            // yet.
            _handling_Writable = false;
            _handling_Idle = true;
            _handling_Connected = false;
            _handling_ChoosingFile = false;
            _handling_PrivateDialogsAllowed = true;

            _ObserverNumbers = 0;
            _ObserverLock = new object();

            _XmlInputFileFilesCached = null;
            _IsDisposed = false;
        }
        /// <summary>
        /// Set in Dispose regardless of the disposing argument. A save that completes later checks
        /// it so ApplyHandling is not run on a disposed control.
        /// </summary>
        private volatile bool _IsDisposed = false;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Log.Debug(this, "Dispose");
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            _IsDisposed = true;
            base.Dispose(disposing);
        }
        public delegate void ClickButtonDelegate(TestClick click);
        /// <summary>
        /// Drives a save without user interaction and does not check Enabled. Off the UI thread it
        /// queues itself with BeginInvoke and returns before the click is handled. The TestClick is
        /// passed as sender, so buttonSaveAs_Click takes its result and file name instead of
        /// showing the dialog.
        /// </summary>
        public void ClickButton(TestClick click) 
        {
            if (InvokeRequired) 
            {
                BeginInvoke(new ClickButtonDelegate(ClickButton), new object[] { click });
            }
            else 
            {
                buttonSaveAs_Click(click, EventArgs.Empty);
            }
        }

        #region [ Component Designer generated code ]
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private SaveFileDialog saveFileDialog;
        /// <summary>
        /// InitializeComponent runs before the constructor body, so the flags are set here before
        /// ApplyHandling. With _plugin still null, UpdateText keeps the designer text and the
        /// button starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // buttonSaveAs
            // 
            this.AutoSize = false;
            this.Dock = System.Windows.Forms.DockStyle.None;
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "buttonSaveAs";
            this.Size = new System.Drawing.Size(150, 150);
            this.TabIndex = 0;
            this.Text = "button1";
            _handling_Writable = false;
            _handling_Idle = true;
            _handling_Connected = false;
            _handling_ChoosingFile = false;
            _handling_PrivateDialogsAllowed = true;
            ApplyHandling();
            this.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // PrintControl
            // 
            this.Name = "PrintControl";
            this.ResumeLayout(false);
        }
        #endregion

        #region [ IPluginConnector Member ]

        /// <summary>
        /// Variant for callers that wait on connected; see _Connected for when it is signalled.
        /// </summary>
        public void Connect(IPlugin plugin, string initString, AutoResetEvent connected)
        {
            _Connected = connected;
            Connect(plugin, initString);
        }

        private delegate void ConnectDelegate(IPlugin plugin, string initString);
        /// <summary>
        /// On the UI thread, loads the configuration, subscribes to plugin info updates, checks
        /// that every configured resource file resolves, and starts the observers. Each missing
        /// file shows its own error and leaves the button disconnected, but the observers still
        /// start whenever the configuration loaded.
        /// </summary>
        public void Connect(IPlugin plugin, string initString)
        {
            Log.Debug(this, "Enter Connect");
            if (InvokeRequired)
            {
                Log.Debug(this, "InvokeRequired for Connect");
                BeginInvoke(new ConnectDelegate(Connect), new object[] { plugin, initString });
            }
            else
            {
                bool success = true;
                ArrangedElementImpl.SuspendLayout();
                _plugin = plugin;
                // A null result is handled in the else branch, which reports the init string and
                // leaves the button disconnected.
                _configuration = ConfigurationManager.InitializeConfiguration(initString, plugin);
                _plugin.PluginInfo.Update += new EventHandler(PluginInfo_Update);
                // Applies the current label, tooltip, writability and visibility at once rather
                // than waiting for the next Update event.
                PluginInfo_Update(this, null);
                SetBestSize();
                if (_configuration != null)
                {
                    PluginInfo_Update(this, EventArgs.Empty);
                    // Null here means the name is missing from the configuration or the file was
                    // found in neither search location.
                    if (XmlDataTemplateFile == null)
                    {
                        _plugin.ShowErrorMessage("XmlDataTemplateFile not found: " + _configuration.XmlDataTemplateFile);
                        success = false;
                    }
                    if (XslTransformationFile == null)
                    {
                        _plugin.ShowErrorMessage("XslTransformationFile not found: " + _configuration.XslTransformationFile);
                        success = false;
                    }
                    // Maybe the installation was broken and the ConfigurationManager
                    // has changed the XmlInputFileFile files
                    // To ensure that, we evaluate the values again
                    _XmlInputFileFilesCached = null;
                    if (XmlInputFileFiles != null)
                    {
                        for (int i = 0; i < XmlInputFileFiles.Length; i++)
                        {
                            // An entry is null when its file could not be resolved; the configured
                            // name at the same index is reported.
                            if (XmlInputFileFiles[i] == null)
                            {
                                _plugin.ShowErrorMessage("XmlInputFileFile not found: " + _configuration.XmlInputFileFile[i]);
                                success = false;
                            }
                        }
                    }
                    if (_configuration.ButtonImage != null)
                    {
                        // Counted before StartObserving so that the decrement in its stop handler
                        // balances it.
                        _ObserverNumbers++;
                        _ImageObserver = new ImageObserver(_plugin);
                        _ImageObserver.OnImageChanged += new ImageObserver.ImageChangedDelegate(_ImageObserver_OnImageChanged);
                        // The observed reference is the configured image name with .Path appended,
                        // for example Logo becomes Logo.Path.
                        _ImageObserver.StartObserving(_configuration.ButtonImage + ".Path");
                        // Alignment values other than the three listed leave ImageAlignment
                        // unchanged.
                        switch (_configuration.ButtonImageAlignment)
                        {
                            case Configuration.PrintControlConfiguration.Alignment.Center:
                                ImageAlignment = HorzAlignment.Center;
                                break;
                            case Configuration.PrintControlConfiguration.Alignment.Left:
                                ImageAlignment = HorzAlignment.Near;
                                break;
                            case Configuration.PrintControlConfiguration.Alignment.Right:
                                ImageAlignment = HorzAlignment.Far;
                                break;
                        }
                    }
                    // The dialog observer is always counted here, so after a loaded configuration
                    // the count is 1 without a button image and 2 with one.
                    _ObserverNumbers++;
                    _PrivateDialogObserver = new Observer(_plugin);
                    _PrivateDialogObserver.OnValueChanged += new Observer.ValueChangedDelegate(_PrivateDialogObserver_OnValueChanged);
                    _PrivateDialogObserver.StartObserving(PrivateDialogsAllowedReference);
                }
                else
                {
                    _plugin.ShowErrorMessage("Cannot load configuration: " + initString);
                    success = false;
                }
                // True only when the configuration loaded and every file resolved; otherwise the
                // button stays disabled.
                _handling_Connected = success;
                ApplyHandling();
                ArrangedElementImpl.ResumeLayout();
                Log.Debug(this, "Exit Connect");
                // Signalled once and then cleared, so a later two-argument Connect does not signal
                // it again.
                if (_Connected != null)
                {
                    _Connected.Set();
                    _Connected = null;
                }
            }
        }
        /// <summary>
        /// Runs when the image observer reports stopping after Disconnect called StopObserving. It
        /// detaches itself, drops the observer and decrements the count.
        /// </summary>
        private void _ImageObserver_OnObservingStopped(object sender, EventArgs e)
        {
            _ImageObserver.OnObservingStopped -= new EventHandler(_ImageObserver_OnObservingStopped);
            _ImageObserver = null;
            Log.Debug(this, "Image observing stopped");
            ObserverRemoved_DisconnectIfItWasTheLastObserver(-1);
        }
        /// <summary>
        /// Same role as the image stop handler, for the private-dialog observer.
        /// </summary>
        private void _PrivateDialogObserver_OnObservingStopped(object sender, EventArgs e)
        {
            _PrivateDialogObserver.OnObservingStopped -= new EventHandler(_PrivateDialogObserver_OnObservingStopped);
            _PrivateDialogObserver = null;
            Log.Debug(this, "PrivateDialogs observing stopped");
            ObserverRemoved_DisconnectIfItWasTheLastObserver(-1);
        }
        /// <summary>
        /// Only if all observer were removed by themselves (not by our command) then we disconnect from plugin.
        /// </summary>
        /// <param name="change"></param>
        private void ObserverRemoved_DisconnectIfItWasTheLastObserver(int change)
        {
            lock (_ObserverLock)
            {
                // change is -1 from a stop handler and 0 from Disconnect. With two observers that
                // stop inside StopObserving, the count goes 2→1→0, the event is raised, and the
                // count becomes -1; Disconnect's own call then sees -1 and does nothing. If they
                // stop later, Disconnect sees 2 or 1 and the last handler raises the event. With
                // no observers, Disconnect's call sees 0 and raises it.
                _ObserverNumbers += change;
                if (OnDisconnected != null && _ObserverNumbers == 0)
                {
                    Log.Debug(this, "Disconnect");
                    _ObserverNumbers--; // raised once: the check Disconnect makes after the observers have stopped must not raise it again
                    OnDisconnected(this, null);
                }
                else
                {
                    Log.Debug(this, "Not yet disconnected because there are still observers: " + _ObserverNumbers);
                }

            }
        }

        /// <summary>
        /// Disables the button first, then unsubscribes from plugin info. For each running observer
        /// it swaps the change handler for a stop handler before calling StopObserving, so even a
        /// stop reported during that call is counted. The final call with change 0 covers the case
        /// where nothing remains to stop.
        /// </summary>
        public void Disconnect()
        {
            if (InvokeRequired)
            {
                BeginInvoke((System.Action)delegate()
                {
                    Disconnect();
                });
            }
            else
            {
                Log.Debug(this, "Enter Disconnect");
                _handling_Connected = false;
                ApplyHandling();
                _plugin.PluginInfo.Update -= new EventHandler(PluginInfo_Update);
                if (_ImageObserver != null)
                {
                    _ImageObserver.OnImageChanged -= new ImageObserver.ImageChangedDelegate(_ImageObserver_OnImageChanged);
                    _ImageObserver.OnObservingStopped += new EventHandler(_ImageObserver_OnObservingStopped);
                    _ImageObserver.StopObserving();
                }
                if (_PrivateDialogObserver != null)
                {
                    _PrivateDialogObserver.OnValueChanged -= new Observer.ValueChangedDelegate(_PrivateDialogObserver_OnValueChanged);
                    _PrivateDialogObserver.OnObservingStopped += new EventHandler(_PrivateDialogObserver_OnObservingStopped);
                    _PrivateDialogObserver.StopObserving();
                }
                ObserverRemoved_DisconnectIfItWasTheLastObserver(0);
                Log.Debug(this, "Exit Disconnect");
            }
        }
        /// <summary>
        /// Raised from ObserverRemoved_DisconnectIfItWasTheLastObserver with null EventArgs, on
        /// whichever thread reported the last stop, or on the UI thread from Disconnect.
        /// </summary>
        public event EventHandler OnDisconnected;

        /// <summary>
        /// ShowPlugin and HidePlugin are raised by PluginInfo_Update with null EventArgs, after
        /// Visible has been set from PluginInfo.Visible.
        /// </summary>
        public event EventHandler ShowPlugin;

        public event EventHandler HidePlugin;
        #endregion

        #region [ Info (Text, Helptext, Writeable, Visible) ]

        /// <summary>
        /// Mirrors the plugin info onto the button on the UI thread: caption via UpdateText,
        /// tooltip from Helptext, Writable into the enabling flags, then visibility and ShowPlugin
        /// or HidePlugin. Connect subscribes it and Disconnect removes it.
        /// </summary>
        private void PluginInfo_Update(object sender, EventArgs args)
        {
            Log.Debug(this, "Enter PluginInfo_Update");
            if (InvokeRequired)
            {
                Log.Debug(this, "InvokeRequired for PluginInfo_Update");
                BeginInvoke(new EventHandler(PluginInfo_Update), new object[] { sender, args });
            }
            else
            {
                // The diagnostic text is built only when debug logging is enabled.
                if (Log.IsEnabledFor.Debug(this))
                {
                    StringBuilder builder = new StringBuilder();
                    builder.Append("PluginInfo:");
                    builder.Append(Environment.NewLine);
                    builder.Append("Helptext=");
                    builder.Append(_plugin.PluginInfo.Helptext);
                    builder.Append(Environment.NewLine);
                    builder.Append("Label=");
                    builder.Append(_plugin.PluginInfo.Label);
                    builder.Append(Environment.NewLine);
                    builder.Append("References=");
                    // The cast selects the Append(object) overload, which appends the value's
                    // ToString result.
                    builder.Append((object)_plugin.PluginInfo.References);
                    builder.Append(Environment.NewLine);
                    builder.Append("Visible=");
                    builder.Append(_plugin.PluginInfo.Visible);
                    builder.Append(Environment.NewLine);
                    builder.Append("Writable=");
                    builder.Append(_plugin.PluginInfo.Writable);
                    Log.Debug(this, builder.ToString());
                }
                ArrangedElementImpl.SuspendLayout();
                UpdateText();
                ToolTip = _plugin.PluginInfo.Helptext;
                _handling_Writable = _plugin.PluginInfo.Writable;
                ApplyHandling();
                Visible = _plugin.PluginInfo.Visible;
                if (_plugin.PluginInfo.Visible)
                {
                    if (ShowPlugin != null)
                    {
                        ShowPlugin(this, null);
                    }
                }
                else
                {
                    if (HidePlugin != null)
                    {
                        HidePlugin(this, null);
                    }
                }
                ArrangedElementImpl.ResumeLayout();
            }
            Log.Debug(this, "Exit PluginInfo_Update");
        }

        #endregion

        #region [ ApplyChanges ]

        /// <summary>
        /// Example: a connected, writable button becomes disabled as soon as a save starts, because
        /// Idle turns false. While the file dialog is open the caption is not refreshed.
        /// </summary>
        private void ApplyHandling()
        {
            ArrangedElementImpl.SuspendLayout();
            bool enabled = _handling_Writable
                && _handling_Idle
                && _handling_Connected
                && !_handling_ChoosingFile
                && _handling_PrivateDialogsAllowed;
            if (Enabled != enabled)
            {
                Enabled = enabled;
                Log.Debug(this, "Enabled=" + enabled);
            }
            if (!_handling_ChoosingFile)
            {
                UpdateText();
            }
            ArrangedElementImpl.ResumeLayout();
        }

        /// <summary>
        /// Chooses the caption: the plugin label when idle, or the localized saving text otherwise.
        /// A configured Idle or Saving LocalizedText then replaces the matching default through
        /// GetTranslatedText. Without a plugin the text is left as it was.
        /// </summary>
        void UpdateText()
        {
            string oldText = Text;
            string text = Text;
            if (_plugin != null)
            {
                // Default text
                if (_handling_Idle)
                {
                    text = _plugin.PluginInfo.Label;
                }
                else
                {
                    // Resources.Saving falls back to English for language ids it does not list.
                    text = Resources.Saving(_plugin.LanguageId);
                }
                // Overwrite with configured texts
                if (_configuration != null && _configuration.ButtonText != null)
                {
                    if (_handling_Idle)
                    {
                        if (_configuration.ButtonText.Idle != null)
                        {
                            text = _plugin.GetTranslatedText(
                                _configuration.ButtonText.Idle.ResourceNamespace,
                                _configuration.ButtonText.Idle.ResourceId,
                                _configuration.ButtonText.Idle.ResourceUuid,
                                _configuration.ButtonText.Idle.DefaultText);
                        }
                    }
                    else
                    {
                        if (_configuration.ButtonText.Saving != null)
                        {
                            text = _plugin.GetTranslatedText(
                            _configuration.ButtonText.Saving.ResourceNamespace,
                            _configuration.ButtonText.Saving.ResourceId,
                            _configuration.ButtonText.Saving.ResourceUuid,
                            _configuration.ButtonText.Saving.DefaultText);
                        }
                    }
                }
            }
            else
            {
                Log.Info(this, "Cannot set text for button: plugin is NULL");
            }
            if (Text != text)
            {
                Text = text;
                Log.Debug(this, "Text=" + text);
            }
            // Set the size only if the text has really changed.
            if (oldText != text)
            {
                SetBestSize();
            }
        }
        /// <summary>
        /// Runs on the UI thread and replaces the button image only when a different bitmap
        /// arrives. The previous image is disposed only after the new one is assigned, so the
        /// button no longer references it, and the size is then recalculated.
        /// </summary>
        void _ImageObserver_OnImageChanged(Bitmap image)
        {
            if (InvokeRequired)
            {
                Log.Debug(this, "InvokeRequired for PluginInfo_Update");
                BeginInvoke(new ImageObserver.ImageChangedDelegate(_ImageObserver_OnImageChanged), new object[] { image });
            }
            else
            {
                if (image != Image)
                {
                    ArrangedElementImpl.SuspendLayout();
                    Log.Debug(this, "Set new image");
                    Image oldImage = Image;
                    Image = image;
                    if (oldImage != null)
                    {
                        oldImage.Dispose();
                    }
                    SetBestSize();
                    ArrangedElementImpl.ResumeLayout();
                }
            }
        }
        /// <summary>
        /// Sizes the button to its measured best fit. When the configuration turns AutoSize off,
        /// the configured MinimumSize is a lower bound in each dimension. Example: best fit 90×40
        /// with minimum 120×30 gives 120×40. The same size also becomes the layout minimum.
        /// </summary>
        private void SetBestSize()
        {
            Size texturesize = new Size(0,0);

            Graphics objGraphics = CreateGraphics();

            Size buttonsize = CalcBestFit(objGraphics); //Get text size, to set the according Width 

            objGraphics.Dispose();

            // With no configuration or AutoSize on, the lower bound stays 0×0 and the measured
            // size is used unchanged.
            if ((_configuration != null) && (!_configuration.AutoSize))
            {
                texturesize = _configuration.MinimumSize;
            }
            Size size = new Size(texturesize.Width > buttonsize.Width ? texturesize.Width : buttonsize.Width,
                texturesize.Height > buttonsize.Height ? texturesize.Height : buttonsize.Height);
            Size = size;
            ArrangedElementImpl.MinimumSize = size;
            Log.Debug(this, "Set size: " + size);
        }
        #endregion

        #region [ PrivateDialog observation ]

        /// <summary>
        /// Accepts only a BooleanValue. Any other value is logged and leaves the flag, and
        /// therefore the button's enabled state, unchanged.
        /// </summary>
        private void _PrivateDialogObserver_OnValueChanged(CoDIAValue value)
        {
            if (InvokeRequired)
            {
                Log.Debug(this, "InvokeRequired for _PrivateDialogObserver_OnValueChanged");
                BeginInvoke(new Observer.ValueChangedDelegate(_PrivateDialogObserver_OnValueChanged), new object[] { value });
            }
            else
            {
                Log.Debug(this, "PrivateDialogs=" + value);
                BooleanValue bv = value as BooleanValue;
                if (bv != null)
                {
                    _handling_PrivateDialogsAllowed = bv.Value;
                    ApplyHandling();
                } 
                else 
                {
                    Log.Error(this, "_PrivateDialogObserver_OnValueChanged: Boolean value expected: " + value);
                }
            }
        }
        #endregion

        #region [ Transformation ]

        /// <summary>
        /// Disables the button while choosing, takes the result and target from the TestClick or
        /// the save dialog, and switches to the saving state. On OK it starts the asynchronous data
        /// read, whose completion continues in data_OnFillDataTemplateFinished. Cancel, or a
        /// failure to start, returns to idle.
        /// </summary>
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            _handling_ChoosingFile = true;
            ApplyHandling();
            // This default filter remains only when there is no configuration; otherwise the
            // configured filter and start directory replace it.
            saveFileDialog.Filter = "HTML File|*.html";
            if (_configuration != null)
            {
                saveFileDialog.Filter = _configuration.OutputFileFilter;
                saveFileDialog.InitialDirectory = ConfigurationManager.DefaultDirectory;
            }

            DialogResult result;
            TestClick testClick = sender as TestClick;
            if (testClick != null)
            {
                result = testClick.DialogResult;
                _targetFile = testClick.FileName;
            }
            else
            {
                result = saveFileDialog.ShowDialog();
                _targetFile = saveFileDialog.FileName;
            }

            // Idle is cleared in the same ApplyHandling call that resets ChoosingFile. The button
            // therefore goes straight from the dialog state to the saving state and stays
            // disabled.
            _handling_Idle = false;
            _handling_ChoosingFile = false;
            ApplyHandling();
            if (result == DialogResult.OK)
            {
                try
                {
                    // A running acquisition is only reported; execution continues and _data is
                    // replaced by the new acquisition.
                    if (_data != null)
                    {
                        _plugin.ShowErrorMessage("Data reading is already in progress.");
                    }
                    // Resolved again at click time, so the template is looked up anew rather than
                    // taken from Connect.
                    string fullFileName = GetFullFileName(_configuration.XmlDataTemplateFile);
                    _data = DataAquisition.CreateDataAquisitionFromFile(fullFileName, _plugin.LanguageId);
                    // Subscribed before BeginFillDataTemplate so a completion raised early is not
                    // missed.
                    _data.OnFillDataTemplateFinished += new ReadingFinishedDelegate(data_OnFillDataTemplateFinished);
                    _data.BeginFillDataTemplate(_plugin);
                }
                catch (Exception err)
                {
                    _data = null;
                    Log.Error(this, err.ToString());
                    _handling_Idle = true;
                    ApplyHandling();
                    SavingFailed();
                }
            }
            else
            {
                _handling_Idle = true;
                ApplyHandling();
            }
        }
        private delegate void data_OnFillDataTemplateFinishedDelegate(string resultXML, CoDIAException success);
        /// <summary>
        /// Completion of the data read, run on the UI thread. On success the filled XML is
        /// transformed with the XSL file and the resolved input files, then either converted to PDF
        /// or written as text to the target. Every failure shows the saving-failed message, and in
        /// all cases the target is cleared and the button returns to idle.
        /// </summary>
        private void data_OnFillDataTemplateFinished(string resultXML, CoDIAException success)
        {
            if (InvokeRequired)
            {
                Log.Debug(this, "InvokeRequired for data_OnFillDataTemplateFinished");
                BeginInvoke(new data_OnFillDataTemplateFinishedDelegate(data_OnFillDataTemplateFinished), new object[] { resultXML, success });
            }
            else
            {
                if (success.IsSuccess())
                {
                    if (Log.IsEnabledFor.Debug(this))
                    {
                        Log.Debug(this, "data_OnFillDataTemplateFinished called with success: " + resultXML);
                    }
                }
                else
                {
                    if (Log.IsEnabledFor.Error(this))
                    {
                        Log.Error(this, "data_OnFillDataTemplateFinished called with fail: " + resultXML);
                    }
                }
                // Unsubscribed and cleared before the transformation, so _data stops indicating a
                // running read even if a later step throws.
                _data.OnFillDataTemplateFinished -= new ReadingFinishedDelegate(data_OnFillDataTemplateFinished);
                _data = null;

                if (success.IsSuccess())
                {
                    try
                    {
                        string xslFileName = GetFullFileName(_configuration.XslTransformationFile);
                        FileInfo[] xmlInputFileFiles = null;
                        if (XmlInputFileFiles != null)
                        {
                            xmlInputFileFiles = new FileInfo[XmlInputFileFiles.Length];
                            for (int i = 0; i < XmlInputFileFiles.Length; i++)
                            {
                                xmlInputFileFiles[i] = new FileInfo(XmlInputFileFiles[i]);
                            }
                        }
                        // With the debug option on, the name passed is derived from the target,
                        // e.g. report.html gives report.html.Input.xml; otherwise it is null.
                        string debugOutputFileName = _configuration.DebugOptions.SaveInputXMLAfterTransformation ? _targetFile + ".Input.xml" : null;
                        string transformationResult = XSLTransformation.Transform(resultXML, new FileInfo(xslFileName), debugOutputFileName, xmlInputFileFiles);
                        // Must be read before _targetFile is cleared below, because Auto mode
                        // inspects the target's extension.
                        if (ConvertHTML2PDF)
                        {
                            // The page format is passed as the enum member name, e.g. A4, and a
                            // false return is reported like any other saving failure.
                            bool convertingSucceeded = HTMLConverter.ConvertToPDF(
                                transformationResult,
                                new FileInfo(_targetFile),
                                _configuration.PDFOptions.Margins.Top, 
                                _configuration.PDFOptions.Margins.Bottom, 
                                _configuration.PDFOptions.Margins.Left, 
                                _configuration.PDFOptions.Margins.Right,
                                _configuration.PDFOptions.Format.ToString(),
                                _configuration.PDFOptions.IsOrientationLandscape,
                                _configuration.PDFOptions.HTMLWidth);
                            // show error if converting failed
                            if (!convertingSucceeded)
                            {
                                Log.Error(this, "Method ConvertToPDF returned with FALSE");
                                SavingFailed();
                            }
                        }
                        else
                        {
                            // StreamWriter with a path creates or overwrites the file and writes
                            // UTF-8.
                            using (StreamWriter writer = new StreamWriter(_targetFile))
                            {
                                writer.Write(transformationResult);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        Log.Error(this, err.ToString());
                        SavingFailed();
                    }
                }
                else
                {
                    Log.Error(this, "Reading the data failed.");
                    SavingFailed();
                }
                // Runs for success and failure alike, so the next click starts without a leftover
                // target.
                _targetFile = null;
                _handling_Idle = true;
                // The read can finish after the control has been disposed; in that case the
                // enabled state and caption are left alone.
                if (!_IsDisposed)
                {
                    ApplyHandling();
                }
            }
        }
        /// <summary>
        /// Looks first in the Resources folder under the plugin's DeviceTypeRootPath, then directly
        /// in the application base directory, and returns null when neither path exists. Example:
        /// root R and name t.xsl gives R\Resources\t.xsl, falling back to base\t.xsl. An absolute
        /// name is kept as is by Path.Combine.
        /// </summary>
        private string GetFullFileName(string shortFileName)
        {
            string ret = Path.Combine(_plugin.DeviceTypeRootPath, "Resources");
            ret = Path.Combine(ret, shortFileName);
            if (!File.Exists(ret))
            {
                string fallback = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, shortFileName);
                if (File.Exists(fallback))
                {
                    Log.Warn(this, "Use fallback directory: " + fallback);
                    ret = fallback;
                }
                else
                {
                    Log.Error(this, "Cannot find file " + shortFileName);
                    ret = null;
                }
            }
            return ret;
        }
        /// <summary>
        /// Shows the plugin label followed by the localized failure text, e.g. "Label: Saving
        /// failed." for English.
        /// </summary>
        private void SavingFailed()
        {
            Log.Error(this, "Saving failed");
            _plugin.ShowErrorMessage(_plugin.PluginInfo.Label + ": " + Resources.SavingFailed(_plugin.LanguageId));
        }
        /// <summary>
        /// HTML2PDF always converts. Auto converts only when the target ends in .pdf, compared
        /// after lowercasing, so Report.PDF also converts. Any other conversion type, or no
        /// configuration, writes the transformation result as is.
        /// </summary>
        private bool ConvertHTML2PDF
        {
            get
            {
                bool convertToPdf = false;
                if (_configuration != null)
                {
                    switch (_configuration.Conversion)
                    {
                        case Configuration.PrintControlConfiguration.ConversionType.HTML2PDF:
                            convertToPdf = true;
                            break;
                        case Configuration.PrintControlConfiguration.ConversionType.Auto:
                            if (_targetFile != null && _targetFile.ToLower().EndsWith(".pdf"))
                            {
                                convertToPdf = true;
                            }
                            break;
                    }
                }
                Log.Debug(this, "ConvertHTML2PDF=" + convertToPdf);
                return convertToPdf;
            }
        }
        #endregion
    }
    /// <summary>
    /// Carries a dialog result and file name into ClickButton; buttonSaveAs_Click reads them
    /// instead of showing the save dialog.
    /// </summary>
    public class TestClick
    {
        public readonly DialogResult DialogResult;
        public readonly string FileName;

        public TestClick(DialogResult dialogResult, string fileName)
        {
            DialogResult = dialogResult;
            FileName = fileName;
        }
    }
}
