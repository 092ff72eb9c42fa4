// Stand-in for the host's device model (component t_DeviceModel): a module that serves a device's EDD dataset – menus,
// variables and their fields, communication information, plain values (e.g. EnvironmentInformation.ModalDialogsAllowed,
// the PrintControl's button image) – from a device data file (DeviceModel/device.xml), through
// the ports the OneClickPrint modules require: PORT_ONLINEPRINT and PORT_DIRECTOFFLINEDATA (DataAccess and base
// subscription) and PORT_EXTENDEDCOMMUNICATION (transaction management and parameter block data transfer).
// Answers go to the clients the modules hand over, as a CoDIA module answers.
using global::System;
using global::System.Collections.Generic;
using global::System.Globalization;
using global::System.IO;
using global::System.Linq;
using global::System.Xml.Linq;
using CoDIA.BasicDataTypes;
using CoDIA.Extension.DataTypes;
using CoDIA.Extension.EDDDataTypes;
using CoDIA.Extension.EDDDataTypes.List;
using CoDIA.Extension.EDDDataTypes.ListItem;
using CoDIA.Extension.Services.Application.Communication.ParameterBlockDataTransferService;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Application.DataAccess.DataAccessService;

namespace CoDIA.DeviceModel
{
    /// <summary>The device model module: holds the device's objects read from the device data file.</summary>
    public class DeviceModelMainPort : MainPortBase
    {
        public const string CommunicationEnabledPath = "CommunicationInformation.CommunicationEnabled";
        public const string CommunicationEnabledItem = "CS.HI.1100.2023155/CommunicationInformation_CommunicationEnabled_T";
        public const string ConnectionStateItem = "CS.HI.230.2083812/CommunicationInformation_ConnectionState_T";

        private readonly Dictionary<string, XElement> objects = new Dictionary<string, XElement>();
        private readonly Dictionary<string, CoDIAValue> values = new Dictionary<string, CoDIAValue>();
        private readonly List<Tuple<int, IBaseSubscriptionClient, DataReference[]>> subscriptions = new List<Tuple<int, IBaseSubscriptionClient, DataReference[]>>();
        private readonly List<Action> heldReads = new List<Action>();
        private int readsBeforeHold = -1;
        private int lastId;

        public bool CommunicationEnabled { get; set; }
        public EConnectionState ConnectionState { get; private set; }
        public string LockedBy { get; private set; }

        /// <summary>The requests served, one line each (for the host's log and its tests).</summary>
        public List<string> Requests { get; } = new List<string>();

        protected override void Initialize()
        {
            string file = ModuleConfig["DeviceFile"] as string ?? Path.Combine("DeviceModel", "device.xml");
            if (!Path.IsPathRooted(file)) file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
            XElement device = XDocument.Load(file).Root;
            CommunicationEnabled = (bool?)device.Attribute("communicationEnabled") ?? true;
            ConnectionState = (EConnectionState)Enum.Parse(typeof(EConnectionState), (string)device.Attribute("connectionState") ?? "Online");
            foreach (XElement element in device.Descendants().Where(e => e.Attribute("path") != null && (e.Name == "Menu" || e.Name == "Variable")))
            {
                objects[(string)element.Attribute("path")] = element;
            }
            foreach (XElement value in device.Elements("Boolean")) values[(string)value.Attribute("path")] = new BooleanValue((bool)value.Attribute("value"));
            foreach (XElement value in device.Elements("Image")) values[(string)value.Attribute("path")] = new LocalizedImageValue(new LocalizedImage((string)value.Attribute("namespace"), (string)value.Attribute("id")));
        }

        protected override void InitializeServicesRequest(RequiredServices requiredServices) { InitializeServicesResponse(); }

        /// <summary>Answers the next reads only after the given number of them, when ReleaseReads is called.</summary>
        public void HoldReadsAfter(int count) { readsBeforeHold = count; }

        public void ReleaseReads()
        {
            CoDIAThread.Invoke(() =>
            {
                Action[] reads = heldReads.ToArray();
                heldReads.Clear();
                readsBeforeHold = -1;
                foreach (Action read in reads) read();
            });
        }

        /// <summary>The device's connection changes: subscribers of the connection state are told.</summary>
        public void SetConnectionState(EConnectionState state)
        {
            CoDIAThread.Invoke(() =>
            {
                ConnectionState = state;
                foreach (var subscription in subscriptions.ToArray()) Publish(subscription, true);
            });
        }

        /// <summary>A plain value changes: its subscribers are told.</summary>
        public void SetValue(string reference, CoDIAValue value)
        {
            CoDIAThread.Invoke(() =>
            {
                values[reference] = value;
                foreach (var subscription in subscriptions.Where(s => s.Item3.Any(r => r.DataObjectReference.ToString() == reference)).ToArray()) Publish(subscription, true);
            });
        }

        internal void Read(int requestId, DataReference[] references, IDataAccessClient client)
        {
            Requests.Add("Read " + string.Join(", ", references.Select(r => r.DataObjectReference.ToString())));
            Action answer = () =>
            {
                var results = references.Select(r => Read(r)).ToArray();
                CoDIAException code = results.Any(r => r == null) ? new CoDIAException("Cannot read " + string.Join(", ", references.Where((r, i) => results[i] == null).Select(r => r.DataObjectReference.ToString()))) : CoDIAException.Success;
                client.ReadDataObjectsResponse(requestId, code, results);
            };
            if (readsBeforeHold == 0) heldReads.Add(answer);
            else { if (readsBeforeHold > 0) readsBeforeHold--; answer(); }
        }

        private ReadResponseData Read(DataReference reference)
        {
            string path = reference.DataObjectReference.ToString();
            Tuple<CoDIAValue, DataObjectFlagsValue> value = Value(path);
            return value == null ? null : new ReadResponseData(value.Item1, reference.ClientReference, value.Item2);
        }

        /// <summary>The value of an object, of a field of an object, of a communication item or a plain value; null if there is none.</summary>
        private Tuple<CoDIAValue, DataObjectFlagsValue> Value(string path)
        {
            var flags = new DataObjectFlagsValue(true, false);
            if (path == CommunicationEnabledPath || path == CommunicationEnabledItem) return Tuple.Create<CoDIAValue, DataObjectFlagsValue>(new BooleanValue(CommunicationEnabled), flags);
            if (path == ConnectionStateItem) return Tuple.Create<CoDIAValue, DataObjectFlagsValue>(new ConnectionStateValue(ConnectionState), flags);
            if (values.ContainsKey(path)) return Tuple.Create(values[path], flags);

            XElement element;
            if (objects.TryGetValue(path, out element)) return Tuple.Create(Object(element, path), Flags(element));
            int dot = path.LastIndexOf('.');
            if (dot < 0 || !objects.TryGetValue(path.Substring(0, dot), out element)) return null;
            CoDIAValue field = Field(element, path.Substring(dot + 1));
            return field == null ? null : Tuple.Create(field, Flags(element));
        }

        private static DataObjectFlagsValue Flags(XElement element)
        {
            return new DataObjectFlagsValue((bool?)element.Attribute("printable") ?? true, (bool?)element.Attribute("notApplicable") ?? false);
        }

        private static CoDIAValue Object(XElement element, string path)
        {
            var reference = new DataObjectReferenceValue(path);
            if (element.Name == "Menu") return new EDDMenu(reference);
            switch ((string)element.Attribute("kind"))
            {
                case "arithmetic": return new ArithmeticEDDVariable(reference);
                case "enumeration":
                case "bitEnumeration": return new EnumerationEDDVariable(reference);
                case "password": return new StringPasswordEDDVariable(reference);
                case "time": return new TimeEDDVariable(reference);
                default: return new StringEDDVariable(reference);
            }
        }

        private CoDIAValue Field(XElement element, string field)
        {
            string kind = (string)element.Attribute("kind");
            switch (field)
            {
                case "Flags": return Flags(element);
                case "Label": return Text(element, "label", (string)element.Attribute("path"));
                case "Unit": return Text(element, "unit", string.Empty);
                case "#ParameterCount": return element.Name == "Menu" ? new ObjectValue(CountParameters(element, new HashSet<string>())) : null;
                case "Items": return element.Name == "Menu" ? Items(element) : null;
                case "DISPLAY_FORMAT": return kind == "arithmetic" ? new StringValue((string)element.Attribute("format") ?? string.Empty) : null;
                case "SCALING_FACTOR":
                    return kind == "arithmetic" ? new EDDScalingFactor(element.Attribute("scaling") != null, (double?)element.Attribute("scaling") ?? 1.0) : null;
                case "EnumList":
                    var items = element.Elements("Enum").Select(e => new EnumListItem((uint)e.Attribute("value"), new LocalizedString("Device", null, null, e.Value, null)));
                    if (kind == "enumeration") return new EnumItemsList(items);
                    if (kind == "bitEnumeration") return new BitEnumItemsList(items);
                    return null;
                case "Value": return element.Name == "Variable" ? VariableValue(element, kind) : null;
                default: return null;
            }
        }

        private static CoDIAValue VariableValue(XElement element, string kind)
        {
            string value = (string)element.Attribute("value") ?? string.Empty;
            switch (kind)
            {
                case "arithmetic":
                    if ((string)element.Attribute("type") == "double") return new DoubleValue(double.Parse(value, CultureInfo.InvariantCulture));
                    if ((string)element.Attribute("type") == "integer") return new IntegerValue(int.Parse(value, CultureInfo.InvariantCulture));
                    return new FloatValue(float.Parse(value, CultureInfo.InvariantCulture));
                case "enumeration":
                case "bitEnumeration": return new IntegerValue(int.Parse(value, CultureInfo.InvariantCulture));
                case "time": return new EDDTime(DateTime.Parse(value, CultureInfo.InvariantCulture));
                default: return new StringValue(value);
            }
        }

        private static LocalizedStringValue Text(XElement element, string attribute, string fallback)
        {
            return new LocalizedStringValue(new LocalizedString("Device", (string)element.Attribute("path") + "." + attribute, null, (string)element.Attribute(attribute) ?? fallback, null));
        }

        /// <summary>The menu's items: submenus and variables (given inline or by reference) and texts.</summary>
        private static MenuItemsList Items(XElement menu)
        {
            var items = new List<MenuListItem>();
            var printable = new List<bool>();
            var valid = new List<bool>();
            foreach (XElement item in menu.Elements())
            {
                var attributes = (bool?)item.Attribute("duplicate") == true ? MenuListItemAttribute.Duplicate : MenuListItemAttribute.None;
                if (item.Name == "Menu" || item.Name == "MenuRef") items.Add(new MenuMenuListItem(new DataObjectReferenceValue((string)item.Attribute("path")), attributes));
                else if (item.Name == "Variable" || item.Name == "VariableRef") items.Add(new ParameterMenuListItem(new DataObjectReferenceValue((string)item.Attribute("path")), attributes));
                else if (item.Name == "Text") items.Add(new StringMenuListItem(new LocalizedString("Device", null, null, item.Value, null), new DataObjectReferenceValue[0]));
                else continue;
                printable.Add((bool?)item.Attribute("itemPrintable") ?? true);
                valid.Add((bool?)item.Attribute("valid") ?? true);
            }
            return new MenuItemsList(items.ToArray(), printable.ToArray(), valid.ToArray());
        }

        private int CountParameters(XElement menu, HashSet<string> counted)
        {
            foreach (XElement item in menu.Elements())
            {
                XElement target;
                string path = (string)item.Attribute("path");
                if (path == null || !objects.TryGetValue(path, out target) || !counted.Add(path)) continue;
                if (target.Name == "Menu") CountParameters(target, counted);
            }
            return counted.Count(p => objects[p].Name == "Variable");
        }

        internal void Subscribe(int requestId, DataReference[] references, IBaseSubscriptionClient client)
        {
            Requests.Add("Subscribe " + string.Join(", ", references.Select(r => r.DataObjectReference.ToString())));
            var subscription = Tuple.Create(++lastId, client, references);
            subscriptions.Add(subscription);
            client.SubscribeResponse(requestId, CoDIAException.Success, subscription.Item1);
            Publish(subscription, true);
        }

        internal void Unsubscribe(int requestId, int subscriptionId, IBaseSubscriptionClient client)
        {
            Requests.Add("Unsubscribe " + subscriptionId);
            int removed = subscriptions.RemoveAll(s => s.Item1 == subscriptionId);
            client.UnsubscribeResponse(requestId, removed > 0 ? CoDIAException.Success : new CoDIAException("Unknown subscription " + subscriptionId));
        }

        private void Publish(Tuple<int, IBaseSubscriptionClient, DataReference[]> subscription, bool changed)
        {
            var data = subscription.Item3.Select(r => new { Reference = r, Value = Value(r.DataObjectReference.ToString()) })
                .Select(v => v.Value == null ? new SubscriptionData(v.Reference.ClientReference, null, new DataObjectFlagsValue(false, true), changed)
                                             : new SubscriptionData(v.Reference.ClientReference, v.Value.Item1, v.Value.Item2, changed)).ToArray();
            subscription.Item2.PublishNotification(subscription.Item1, data);
        }

        internal CoDIAException Transaction(string request, ConnectionHandle connection, string lockReference)
        {
            Requests.Add(request);
            if (request == "Lock")
            {
                if (LockedBy != null) return new CoDIAException("The connection is locked.");
                LockedBy = "lock-" + connection.Id;
            }
            if (request == "Unlock")
            {
                if (LockedBy != lockReference) return new CoDIAException("Unknown lock " + lockReference);
                LockedBy = null;
            }
            return CoDIAException.Success;
        }

        internal ConnectionHandle OpenConnection(string clientName)
        {
            Requests.Add("OpenConnection " + clientName);
            return new ConnectionHandle(++lastId);
        }

        /// <summary>Uploads the named parameter block over the locked connection, telling the progress on the way.</summary>
        internal void Upload(int requestId, ConnectionHandle connection, ParameterBlockDataTransferConfiguration configuration, IParameterBlockDataTransferClient client)
        {
            Requests.Add("Upload " + configuration.BlockName);
            if (connection == null || LockedBy != "lock-" + connection.Id)
            {
                client.UploadResponse(requestId, new CoDIAException("The block transfer needs the locked connection."), null);
                return;
            }
            var handle = new BlockDataTransferHandle(++lastId);
            for (uint progress = 25; progress <= 100; progress += 25) client.ProgressNotification(CoDIAException.Success, progress);
            client.UploadResponse(requestId, CoDIAException.Success, handle);
        }
    }

    /// <summary>Reads and subscribes the device's data.</summary>
    public abstract class DataPortBase : DynamicPortBase
    {
        protected DataPortBase() : base(false) { }
        internal DeviceModelMainPort Model { get { return (DeviceModelMainPort)MainPort; } }
        protected override void Initialize() { }
        protected override void InitializeServicesRequest(RequiredServices requiredServices) { InitializeServicesResponse(); }
        public IDataAccessServer GetService(IDataAccessClient client) { return new DataAccessServer(Model, client); }
        public IBaseSubscriptionServer GetService(IBaseSubscriptionClient client) { return new BaseSubscriptionServer(Model, client); }
    }

    [PortDefinition("PORT_ONLINEPRINT", "DataAccessPort")]
    [ProvidedService(typeof(IDataAccessServer), typeof(IDataAccessClient))]
    [ProvidedService(typeof(IBaseSubscriptionServer), typeof(IBaseSubscriptionClient))]
    public class OnlinePrintPort : DataPortBase { }

    [PortDefinition("PORT_DIRECTOFFLINEDATA", "GuiDataPort")]
    [ProvidedService(typeof(IDataAccessServer), typeof(IDataAccessClient))]
    [ProvidedService(typeof(IBaseSubscriptionServer), typeof(IBaseSubscriptionClient))]
    public class DirectOfflineDataPort : DataPortBase { }

    [PortDefinition("PORT_EXTENDEDCOMMUNICATION", "ParameterBlockDataTransferPort")]
    [ProvidedService(typeof(ITransactionManagementServer), typeof(ITransactionManagementClient))]
    [ProvidedService(typeof(IParameterBlockDataTransferServer), typeof(IParameterBlockDataTransferClient))]
    public class ExtendedCommunicationPort : DynamicPortBase
    {
        public ExtendedCommunicationPort() : base(false) { }
        protected override void Initialize() { }
        protected override void InitializeServicesRequest(RequiredServices requiredServices) { InitializeServicesResponse(); }
        public ITransactionManagementServer GetService(ITransactionManagementClient client) { return new TransactionManagementServer((DeviceModelMainPort)MainPort, client); }
        public IParameterBlockDataTransferServer GetService(IParameterBlockDataTransferClient client) { return new ParameterBlockDataTransferServer((DeviceModelMainPort)MainPort, client); }
    }

    internal class DataAccessServer : CoDIA.Services.Implementation.ServiceBase, IDataAccessServer
    {
        private readonly DeviceModelMainPort model;
        private readonly IDataAccessClient client;
        public DataAccessServer(DeviceModelMainPort model, IDataAccessClient client) { this.model = model; this.client = client; }
        public void ReadDataObjectsRequest(int requestId, DataReference[] dataReferences) { model.Read(requestId, dataReferences, client); }
        public void SetAccessModeRequest(int requestId, DataAccessMode mode) { model.Requests.Add("SetAccessMode " + mode); client.SetAccessModeResponse(requestId, CoDIAException.Success); }
    }

    internal class BaseSubscriptionServer : CoDIA.Services.Implementation.ServiceBase, IBaseSubscriptionServer
    {
        private readonly DeviceModelMainPort model;
        private readonly IBaseSubscriptionClient client;
        public BaseSubscriptionServer(DeviceModelMainPort model, IBaseSubscriptionClient client) { this.model = model; this.client = client; }
        public void SubscribeRequest(int requestId, DataReference[] dataReferences) { model.Subscribe(requestId, dataReferences, client); }
        public void UnsubscribeRequest(int requestId, int subscriptionId) { model.Unsubscribe(requestId, subscriptionId, client); }
    }

    internal class TransactionManagementServer : CoDIA.Services.Implementation.ServiceBase, ITransactionManagementServer
    {
        private readonly DeviceModelMainPort model;
        private readonly ITransactionManagementClient client;
        public TransactionManagementServer(DeviceModelMainPort model, ITransactionManagementClient client) { this.model = model; this.client = client; }
        public void RegisterRequest(int requestId) { client.RegisterResponse(requestId, model.Transaction("Register", null, null)); }
        public void OpenConnectionRequest(int requestId, int connectionIndex, string clientName, OpenRequestParameters parameters) { client.OpenConnectionResponse(requestId, CoDIAException.Success, model.OpenConnection(clientName)); }
        public void LockConnectionRequest(int requestId, ConnectionHandle connection)
        {
            CoDIAException result = model.Transaction("Lock", connection, null);
            client.LockConnectionResponse(requestId, result, result.IsSuccess() ? model.LockedBy : null);
        }
        public void UnlockConnectionRequest(int requestId, ConnectionHandle connection, string lockReference) { client.UnlockConnectionResponse(requestId, model.Transaction("Unlock", connection, lockReference)); }
        public void CloseConnectionRequest(int requestId, ConnectionHandle connection, CloseRequestParameters parameters) { client.CloseConnectionResponse(requestId, model.Transaction("CloseConnection", connection, null)); }
        public void UnregisterRequest(int requestId) { client.UnregisterResponse(requestId, model.Transaction("Unregister", null, null)); }
    }

    internal class ParameterBlockDataTransferServer : CoDIA.Services.Implementation.ServiceBase, IParameterBlockDataTransferServer
    {
        private readonly DeviceModelMainPort model;
        private readonly IParameterBlockDataTransferClient client;
        public ParameterBlockDataTransferServer(DeviceModelMainPort model, IParameterBlockDataTransferClient client) { this.model = model; this.client = client; }
        public void UploadRequest(int requestId, ConnectionHandle connection, ParameterBlockDataTransferConfiguration configuration) { model.Upload(requestId, connection, configuration, client); }
    }
}
