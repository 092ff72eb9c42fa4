// Stand-in for the host's DTM business object (component t_DtmBusinessObject) with its messaging port PORT_MESSAGING:
// the OneClickPrint GUI requires its messaging service but calls none of its members, so the service has none.
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.UserInteraction.MessagingService;

namespace CoDIA.Services.Application.UserInteraction.MessagingService
{
    public interface IMessagingServer : IAbstractServer { }

    public interface IMessagingClient : IAbstractClient { }
}

namespace CoDIA.DtmBusinessObject
{
    public class DtmBusinessObjectMainPort : MainPortBase
    {
        protected override void Initialize() { }
        protected override void InitializeServicesRequest(RequiredServices requiredServices) { InitializeServicesResponse(); }
    }

    [PortDefinition("PORT_MESSAGING", "MessagingPort")]
    [ProvidedService(typeof(IMessagingServer), typeof(IMessagingClient))]
    public class MessagingPort : DynamicPortBase
    {
        public MessagingPort() : base(false) { }
        protected override void Initialize() { }
        protected override void InitializeServicesRequest(RequiredServices requiredServices) { InitializeServicesResponse(); }
        public IMessagingServer GetService(IMessagingClient client) { return new MessagingServer(); }
    }

    internal class MessagingServer : CoDIA.Services.Implementation.ServiceBase, IMessagingServer { }
}
