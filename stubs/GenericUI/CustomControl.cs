// Stand-in for ZenbeFen GenericUI's custom control interfaces (GenericInterfaces.CustomControl): what a plug-in
// control gets from its host (IPlugin) and what the host calls on it (IPluginConnector), written from the PrintControl's calls.
using System;
using System.Drawing;
using System.Threading;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
    public delegate void SubscribedEventHandler(int requestId, bool success);
    public delegate void UpdateEventHandler(int observerId, int objectId, object newValue);

    /// <summary>The host's side of one plug-in: its info, texts, images, messages and value subscriptions.</summary>
    public interface IPlugin
    {
        PluginInfo PluginInfo { get; }
        string LanguageId { get; }
        string DeviceTypeRootPath { get; }
        string GetTranslatedText(string resourceNamespace, string resourceId, string resourceUuid, string defaultText);
        Bitmap GetImage(string resourceNamespace, string resourceId);
        void ShowErrorMessage(string message);

        /// <summary>Subscribes the values; answers OnSubscribed with the returned id, then OnUpdate(id, objectId, value) for each value and each change.</summary>
        int Subscribe(ClientSubscription[] subscriptions);
        /// <summary>The plug-in has taken the id: answers for it may come now.</summary>
        void ConfirmID(int requestId);
        void Unsubscribe(int requestId);
        event SubscribedEventHandler OnSubscribed;
        event UpdateEventHandler OnUpdate;
        event SubscribedEventHandler OnUnsubscribed;
    }

    /// <summary>What the host calls on a plug-in control.</summary>
    public interface IPluginConnector
    {
        void Connect(IPlugin plugin, string initString, AutoResetEvent connected);
        void Disconnect();
        event EventHandler OnDisconnected;
    }

    /// <summary>The plug-in's description in the host's GUI; each change raises Update.</summary>
    public class PluginInfo
    {
        private string label, helptext;
        private bool visible = true, writable = true;

        public event EventHandler Update;

        public string Label { get { return label; } set { label = value; Changed(); } }
        public string Helptext { get { return helptext; } set { helptext = value; Changed(); } }
        public bool Visible { get { return visible; } set { visible = value; Changed(); } }
        public bool Writable { get { return writable; } set { writable = value; Changed(); } }
        /// <summary>The value references the plug-in is bound to in the GUI description.</summary>
        public object References { get; set; }

        private void Changed() { Update?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>One value to subscribe and the number the plug-in gets back with it.</summary>
    public class ClientSubscription
    {
        public ClientSubscription(string valueReference, int objectId) { ValueReference = valueReference; ObjectId = objectId; }
        public string ValueReference { get; private set; }
        public int ObjectId { get; private set; }
    }
}
