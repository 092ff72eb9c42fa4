// Stand-in for ZenbeFen GenericUI's DTM bridge data access, the part plug-ins use: the host's way to the device values
// through the device model's base subscription service, opened on the CoDIA runtime under the host's port alias.
using System.Collections.Generic;
using System.Linq;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.RequestIdentifiers;
using CoDIA.Runtime;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;

namespace ZenbeFen.Frameworks.GenericUI.GenericInterfaces.CustomControl
{
    public class DeviceModelValues : IDeviceValues, IBaseSubscriptionClient
    {
        /// <summary>The host's module name and port alias, connected to the device model in the host's configuration.</summary>
        public const string HostModuleName = "GenericUI", DataPortAlias = "GuiDataPort";

        private class Subscription
        {
            public int RequestId, SubscriptionId = -1;
            public SubscribedEventHandler Subscribed, Unsubscribed;
            public UpdateEventHandler Update;
        }

        private readonly Dictionary<int, Subscription> byRequest = new Dictionary<int, Subscription>();
        private readonly Dictionary<int, Subscription> bySubscription = new Dictionary<int, Subscription>();
        private readonly Dictionary<int, Subscription> unsubscribing = new Dictionary<int, Subscription>();
        private readonly RequestIdentifierFactory requestIds = new RequestIdentifierFactory();
        private IBaseSubscriptionServer server;

        /// <summary>Opens the host's data port on the device model.</summary>
        public static DeviceModelValues Open(ApplicationServer applicationServer)
        {
            var values = new DeviceModelValues();
            int port = applicationServer.OpenPort(HostModuleName, DataPortAlias);
            values.server = (IBaseSubscriptionServer)applicationServer.GetService(port, typeof(IBaseSubscriptionServer), values);
            return values;
        }

        public void Subscribe(int requestId, ClientSubscription[] subscriptions, SubscribedEventHandler subscribed, UpdateEventHandler update)
        {
            lock (byRequest) byRequest[requestId] = new Subscription { RequestId = requestId, Subscribed = subscribed, Update = update };
            server.SubscribeRequest(requestId, subscriptions.Select(s => new DataReference(s.ValueReference, s.ObjectId)).ToArray());
        }

        public void Unsubscribe(int requestId, SubscribedEventHandler unsubscribed)
        {
            Subscription subscription;
            int id = requestIds.Create();
            lock (byRequest)
            {
                if (!byRequest.TryGetValue(requestId, out subscription)) return;
                byRequest.Remove(requestId);
                bySubscription.Remove(subscription.SubscriptionId);
                subscription.Unsubscribed = unsubscribed;
                unsubscribing[id] = subscription;
            }
            server.UnsubscribeRequest(id, subscription.SubscriptionId);
        }

        public void SubscribeResponse(int requestId, CoDIAException result, int subscriptionId)
        {
            Subscription subscription;
            lock (byRequest)
            {
                if (!byRequest.TryGetValue(requestId, out subscription)) return;
                subscription.SubscriptionId = subscriptionId;
                if (result.IsSuccess()) bySubscription[subscriptionId] = subscription;
                else byRequest.Remove(requestId);
            }
            subscription.Subscribed(requestId, result.IsSuccess());
        }

        public void UnsubscribeResponse(int requestId, CoDIAException result)
        {
            Subscription subscription;
            lock (byRequest)
            {
                if (!unsubscribing.TryGetValue(requestId, out subscription)) return;
                unsubscribing.Remove(requestId);
            }
            subscription.Unsubscribed(subscription.RequestId, result.IsSuccess());
        }

        public void PublishNotification(int subscriptionId, SubscriptionData[] data)
        {
            Subscription subscription;
            lock (byRequest)
                if (!bySubscription.TryGetValue(subscriptionId, out subscription)) return;
            foreach (SubscriptionData item in data) subscription.Update(subscription.RequestId, item.ClientReference, item.Value);
        }
    }
}
