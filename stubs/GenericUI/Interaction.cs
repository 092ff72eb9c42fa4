// Stand-in for ZenbeFen GenericUI's interaction between a DTM's GUI controls, written from how the OneClickPrint GUI
// calls it: the interaction manager with which each control registers (it hands a new control the DTM bridge in
// an initialize-data-control message and passes messages on to the other controls), the messages, the control
// interface, and the host's IDisposedProperty.
using System;
using System.Collections.Generic;
using ZenbeFen.Frameworks.GenericUI.Core;
using ZenbeFen.Frameworks.GenericUI.Presentation.Messages;

namespace ZenbeFen.Frameworks.GenericUI.Presentation.Messages
{
    public interface IGuiMessage
    {
        object Source { get; }
    }

    /// <summary>Hands a control the DTM bridge over which it reaches its module.</summary>
    public interface IGuiInitializeDataControlMessage : IGuiMessage
    {
        object DtmBridge { get; }
    }

    public class GuiInitializeDataControlMessage : IGuiInitializeDataControlMessage
    {
        public GuiInitializeDataControlMessage(object source, object dtmBridge) { Source = source; DtmBridge = dtmBridge; }
        public object Source { get; private set; }
        public object DtmBridge { get; private set; }
    }
}

namespace ZenbeFen.Frameworks.GenericUI.Core
{
    public interface IGuiInteractionClient
    {
        void SendMessage(IGuiMessage message);
        void ReceiveMessage(IGuiMessage message);
        void Initialize(IGuiInteractionManager manager);
    }

    public interface IGuiInteractionManager
    {
        void SendMessage(IGuiMessage message);
        void RegisterClient(IGuiInteractionClient client);
    }
}

namespace ZenbeFen.Frameworks.GenericUI.Logic.CoDIABased.Basic
{
    /// <summary>The interaction manager of one DTM's GUI.</summary>
    public class GuiInteractionManager : IGuiInteractionManager
    {
        private readonly List<IGuiInteractionClient> clients = new List<IGuiInteractionClient>();
        private readonly object dtmBridge;

        public GuiInteractionManager(object dtmBridge) { this.dtmBridge = dtmBridge; }

        /// <summary>Registers the control and hands it the DTM bridge.</summary>
        public void RegisterClient(IGuiInteractionClient client)
        {
            clients.Add(client);
            client.ReceiveMessage(new GuiInitializeDataControlMessage(this, dtmBridge));
        }

        /// <summary>Passes the message on to every registered control (a control ignores its own).</summary>
        public void SendMessage(IGuiMessage message)
        {
            foreach (IGuiInteractionClient client in clients.ToArray()) client.ReceiveMessage(message);
        }
    }
}

namespace ZenbeFen.Frameworks.GenericUI.Presentation.Controls
{
    public interface IGuiControl
    {
        string Name { get; set; }
        event EventHandler Click;
        bool Enabled { get; set; }
        event EventHandler EnabledChanged;
        bool Visible { get; set; }
        event EventHandler VisibleChanged;
    }
}

namespace ZenbeFen.Components.CoDIABased.Basic.Interfaces
{
    /// <summary>Stand-in for the host's basic interfaces: an object that tells whether it is disposed.</summary>
    public interface IDisposedProperty
    {
        bool IsDisposed { get; }
    }
}
