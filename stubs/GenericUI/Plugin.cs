// Stand-in for ZenbeFen GenericUI's plug-in runtime: the IPlugin the host hands to each plug-in control. Texts come
// from the host's resource manager, images from the device type's Resources folder, error messages are recorded
// and handed to the host's window, and subscriptions go to the device values (IDeviceValues).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using CoDIA.Infrastructure.Localization;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
    /// <summary>The host's way to the device values: subscribes references and reports values and changes through the callbacks.</summary>
    public interface IDeviceValues
    {
        void Subscribe(int requestId, ClientSubscription[] subscriptions, SubscribedEventHandler subscribed, UpdateEventHandler update);
        void Unsubscribe(int requestId, SubscribedEventHandler unsubscribed);
    }

    public class Plugin : IPlugin
    {
        private readonly IResourceManager resources;
        private readonly IDeviceValues values;
        private readonly Dictionary<int, List<Action>> unconfirmed = new Dictionary<int, List<Action>>();
        private readonly List<string> errorMessages = new List<string>();
        private int lastRequestId;

        public Plugin(PluginInfo pluginInfo, string languageId, string deviceTypeRootPath, IResourceManager resources, IDeviceValues values)
        {
            PluginInfo = pluginInfo;
            LanguageId = languageId;
            DeviceTypeRootPath = deviceTypeRootPath;
            this.resources = resources;
            this.values = values;
        }

        public PluginInfo PluginInfo { get; private set; }
        public string LanguageId { get; private set; }
        public string DeviceTypeRootPath { get; private set; }

        public event SubscribedEventHandler OnSubscribed;
        public event UpdateEventHandler OnUpdate;
        public event SubscribedEventHandler OnUnsubscribed;
        /// <summary>Raised for each error message, for the host's window to show.</summary>
        public event EventHandler<string> ErrorMessageShown;

        /// <summary>The error messages shown so far.</summary>
        public string[] ErrorMessages { get { lock (errorMessages) return errorMessages.ToArray(); } }

        public void ShowErrorMessage(string message)
        {
            lock (errorMessages) errorMessages.Add(message);
            ErrorMessageShown?.Invoke(this, message);
        }

        public string GetTranslatedText(string resourceNamespace, string resourceId, string resourceUuid, string defaultText)
        {
            return resources.GetString(resourceNamespace, resourceId, resourceUuid, defaultText, null);
        }

        /// <summary>The image Resources/&lt;namespace&gt;/&lt;id&gt;.png of the device type; null if there is none.</summary>
        public Bitmap GetImage(string resourceNamespace, string resourceId)
        {
            string file = Path.Combine(Path.Combine(Path.Combine(DeviceTypeRootPath, "Resources"), resourceNamespace ?? ""), resourceId + ".png");
            if (!File.Exists(file)) return null;
            using (var image = Image.FromFile(file)) return new Bitmap(image);
        }

        public int Subscribe(ClientSubscription[] subscriptions)
        {
            int requestId;
            lock (unconfirmed)
            {
                requestId = ++lastRequestId;
                unconfirmed[requestId] = new List<Action>();
            }
            values.Subscribe(requestId,
                subscriptions,
                (id, success) => Deliver(id, () => OnSubscribed?.Invoke(id, success)),
                (id, objectId, value) => Deliver(id, () => OnUpdate?.Invoke(id, objectId, value)));
            return requestId;
        }

        /// <summary>Answers for the request are held until the plug-in has taken its id.</summary>
        public void ConfirmID(int requestId)
        {
            List<Action> held;
            lock (unconfirmed)
            {
                if (!unconfirmed.TryGetValue(requestId, out held)) return;
                unconfirmed.Remove(requestId);
            }
            held.ForEach(a => a());
        }

        public void Unsubscribe(int requestId)
        {
            lock (unconfirmed) unconfirmed.Remove(requestId);
            values.Unsubscribe(requestId, (id, success) => OnUnsubscribed?.Invoke(id, success));
        }

        private void Deliver(int requestId, Action answer)
        {
            lock (unconfirmed)
            {
                List<Action> held;
                if (unconfirmed.TryGetValue(requestId, out held))
                {
                    held.Add(answer);
                    return;
                }
            }
            answer();
        }
    }
}
