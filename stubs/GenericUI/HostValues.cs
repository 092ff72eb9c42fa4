// Stand-in for ZenbeFen GenericUI's own values (its environment information and the GUI description's elements,
// such as "EnvironmentInformation.ModalDialogsAllowed" or an image element's "Path"): the host answers subscriptions
// of these itself and tells their changes; every other subscription goes on to the device values.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CoDIA.BasicDataTypes;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
    public class HostValues : IDeviceValues
    {
        private readonly IDeviceValues device;
        private readonly Dictionary<string, CoDIAValue> values = new Dictionary<string, CoDIAValue>();
        private readonly Dictionary<int, KeyValuePair<ClientSubscription[], UpdateEventHandler>> subscriptions = new Dictionary<int, KeyValuePair<ClientSubscription[], UpdateEventHandler>>();

        private Task last = Task.FromResult(0);

        public HostValues(IDeviceValues device) { this.device = device; }

        /// <summary>Sets a host value and tells its subscribers.</summary>
        public void Set(string reference, CoDIAValue value)
        {
            lock (values)
            {
                values[reference] = value;
                foreach (var subscription in subscriptions.ToArray())
                    foreach (ClientSubscription item in subscription.Value.Key.Where(c => c.ValueReference == reference))
                        Post(() => subscription.Value.Value(subscription.Key, item.ObjectId, value));
            }
        }

        /// <summary>A subscription of host values only is answered here (on another thread, as the host does); any other goes on to the device.</summary>
        public void Subscribe(int requestId, ClientSubscription[] subscriptions, SubscribedEventHandler subscribed, UpdateEventHandler update)
        {
            CoDIAValue[] current;
            lock (values)
            {
                if (!subscriptions.All(s => values.ContainsKey(s.ValueReference)))
                {
                    device.Subscribe(requestId, subscriptions, subscribed, update);
                    return;
                }
                this.subscriptions[requestId] = new KeyValuePair<ClientSubscription[], UpdateEventHandler>(subscriptions, update);
                current = subscriptions.Select(s => values[s.ValueReference]).ToArray();
                Post(() =>
                {
                    subscribed(requestId, true);
                    for (int i = 0; i < subscriptions.Length; i++) update(requestId, subscriptions[i].ObjectId, current[i]);
                });
            }
        }

        public void Unsubscribe(int requestId, SubscribedEventHandler unsubscribed)
        {
            lock (values)
            {
                if (!subscriptions.Remove(requestId))
                {
                    device.Unsubscribe(requestId, unsubscribed);
                    return;
                }
                Post(() => unsubscribed(requestId, true));
            }
        }

        /// <summary>Answers go out one after the other on a thread of their own, in the order given.</summary>
        private void Post(System.Action answer) { last = last.ContinueWith(_ => answer()); }
    }
}
