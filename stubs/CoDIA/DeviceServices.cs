// Part of the CoDIA stand-in: the device services a device model provides besides DataAccess – base subscription,
// transaction management and parameter block data transfer – with their CoDIA clients, written from how the
// DeviceModelAdapter calls them: called members only. Clients turn answers into sequence continuations and
// notifications into events.
using global::System;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.Communication;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Implementation;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService.BaseSubscriptionClientData;
using CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService.TransactionManagementClientData;
using CoDIA.Extension.Services.Application.Communication.ParameterBlockDataTransferService;

namespace CoDIA.Services.Application.DataAccess.BaseSubscriptionService
{
    public interface IBaseSubscriptionServer : IAbstractServer
    {
        void SubscribeRequest(int requestId, DataReference[] dataReferences);
        void UnsubscribeRequest(int requestId, int subscriptionId);
    }

    public interface IBaseSubscriptionClient : IAbstractClient
    {
        void SubscribeResponse(int requestId, CoDIAException result, int subscriptionId);
        void UnsubscribeResponse(int requestId, CoDIAException result);
        void PublishNotification(int subscriptionId, SubscriptionData[] data);
    }

    /// <summary>A subscribed value as published.</summary>
    [Serializable]
    public class SubscriptionData
    {
        public SubscriptionData(int clientReference, CoDIAValue value, DataObjectFlagsValue flags, bool valueChanged)
        {
            ClientReference = clientReference; Value = value; Flags = flags; ValueChanged = valueChanged;
        }
        public int ClientReference { get; private set; }
        public CoDIAValue Value { get; private set; }
        public DataObjectFlagsValue Flags { get; private set; }
        public bool ValueChanged { get; private set; }
    }
}

namespace CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService.BaseSubscriptionClientData
{
    public class SubscribeResponse : AsyncResult
    {
        public SubscribeResponse(int requestId, CoDIAException code, int subscriptionId) : base(requestId, code) { SubscriptionId = subscriptionId; }
        public int SubscriptionId { get; private set; }
    }

    public class UnsubscribeResponse : AsyncResult
    {
        public UnsubscribeResponse(int requestId, CoDIAException code) : base(requestId, code) { }
    }
}

namespace CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService
{
    public delegate void PublishedHandler(int subscriptionId, SubscriptionData[] data);

    public class BaseSubscriptionClient : ServiceBase, IBaseSubscriptionClient
    {
        public event PublishedHandler Published;

        public void SubscribeResponse(int requestId, CoDIAException result, int subscriptionId) { CoRoutine.ContinueSequence(new SubscribeResponse(requestId, result, subscriptionId)); }
        public void UnsubscribeResponse(int requestId, CoDIAException result) { CoRoutine.ContinueSequence(new UnsubscribeResponse(requestId, result)); }
        public void PublishNotification(int subscriptionId, SubscriptionData[] data) { Published?.Invoke(subscriptionId, data); }
    }
}

namespace CoDIA.Services.Application.Communication
{
    /// <summary>An open connection to the device.</summary>
    [Serializable]
    public class ConnectionHandle : ServiceParameterBase
    {
        public ConnectionHandle(int id) { Id = id; }
        public int Id { get; private set; }
        public override bool Equals(object obj) { return obj is ConnectionHandle other && other.Id == Id; }
        public override int GetHashCode() { return Id; }
    }

    [Serializable] public abstract class OpenRequestParameters { }
    [Serializable] public abstract class CloseRequestParameters { }
}

namespace CoDIA.Extension.Services.Implementation.Application.Communication.CommunicationManagementService.DeviceModel
{
    [Serializable] public class DeviceModelOpenRequestParameters : CoDIA.Services.Application.Communication.OpenRequestParameters { }
    [Serializable] public class DeviceModelCloseRequestParameters : CoDIA.Services.Application.Communication.CloseRequestParameters { }
}

namespace CoDIA.Services.Application.Communication.TransactionManagementService
{
    public interface ITransactionManagementServer : IAbstractServer
    {
        void RegisterRequest(int requestId);
        void OpenConnectionRequest(int requestId, int connectionIndex, string clientName, OpenRequestParameters parameters);
        void LockConnectionRequest(int requestId, ConnectionHandle connection);
        void UnlockConnectionRequest(int requestId, ConnectionHandle connection, string lockReference);
        void CloseConnectionRequest(int requestId, ConnectionHandle connection, CloseRequestParameters parameters);
        void UnregisterRequest(int requestId);
    }

    public interface ITransactionManagementClient : IAbstractClient
    {
        void RegisterResponse(int requestId, CoDIAException result);
        void OpenConnectionResponse(int requestId, CoDIAException result, ConnectionHandle connection);
        void LockConnectionResponse(int requestId, CoDIAException result, string lockReference);
        void UnlockConnectionResponse(int requestId, CoDIAException result);
        void CloseConnectionResponse(int requestId, CoDIAException result);
        void UnregisterResponse(int requestId, CoDIAException result);
    }
}

namespace CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService.TransactionManagementClientData
{
    public class OpenConnectionResponse : AsyncResult
    {
        public OpenConnectionResponse(int requestId, CoDIAException code, ConnectionHandle handle) : base(requestId, code) { Handle = handle; }
        public ConnectionHandle Handle { get; private set; }
    }

    public class LockConnectionResponse : AsyncResult
    {
        public LockConnectionResponse(int requestId, CoDIAException code, string lockReference) : base(requestId, code) { LockReference = lockReference; }
        public string LockReference { get; private set; }
    }
}

namespace CoDIA.Services.Implementation.Clients.Application.Communication.TransactionManagementService
{
    using CoDIA.Services.Application.Communication.TransactionManagementService;

    public class TransactionManagementClient : ServiceBase, ITransactionManagementClient
    {
        public void RegisterResponse(int requestId, CoDIAException result) { CoRoutine.ContinueSequence(requestId, result); }
        public void OpenConnectionResponse(int requestId, CoDIAException result, ConnectionHandle connection) { CoRoutine.ContinueSequence(new OpenConnectionResponse(requestId, result, connection)); }
        public void LockConnectionResponse(int requestId, CoDIAException result, string lockReference) { CoRoutine.ContinueSequence(new LockConnectionResponse(requestId, result, lockReference)); }
        public void UnlockConnectionResponse(int requestId, CoDIAException result) { CoRoutine.ContinueSequence(requestId, result); }
        public void CloseConnectionResponse(int requestId, CoDIAException result) { CoRoutine.ContinueSequence(requestId, result); }
        public void UnregisterResponse(int requestId, CoDIAException result) { CoRoutine.ContinueSequence(requestId, result); }
    }
}

namespace CoDIA.Extension.Services.Application.Communication.ParameterBlockDataTransferService
{
    /// <summary>Names the parameter block a block transfer moves.</summary>
    [Serializable]
    public class ParameterBlockDataTransferConfiguration
    {
        public ParameterBlockDataTransferConfiguration(string blockName) { BlockName = blockName; }
        public string BlockName { get; private set; }
    }

    [Serializable]
    public class BlockDataTransferHandle : ServiceParameterBase
    {
        public BlockDataTransferHandle(int id) { Id = id; }
        public int Id { get; private set; }
    }

    public interface IParameterBlockDataTransferServer : IAbstractServer
    {
        /// <summary>Uploads the block from the device over the locked connection; progress is notified on the way.</summary>
        void UploadRequest(int requestId, ConnectionHandle connection, ParameterBlockDataTransferConfiguration configuration);
    }

    public interface IParameterBlockDataTransferClient : IAbstractClient
    {
        void UploadResponse(int requestId, CoDIAException result, BlockDataTransferHandle handle);
        void ProgressNotification(CoDIAException result, uint progress);
    }
}

namespace CoDIA.Extension.Services.Implementation.Application.Communication.ParameterBlockDataTransferService
{
    public delegate void ProgressNotificationHandler(CoDIAException result, uint progress);
    public delegate void AbortNotificationHandler(CoDIAException result, BlockDataTransferHandle handle);

    public class ParameterBlockDataTransferClient : ServiceBase, IParameterBlockDataTransferClient
    {
        public event ProgressNotificationHandler ProgressNotification;
        /// <summary>Kept for the callers that subscribe: the stand-in device never aborts a transfer.</summary>
        public event AbortNotificationHandler AbortNotification;

        public void UploadResponse(int requestId, CoDIAException result, BlockDataTransferHandle handle) { CoRoutine.ContinueSequence(requestId, result, handle); }
        void IParameterBlockDataTransferClient.ProgressNotification(CoDIAException result, uint progress) { ProgressNotification?.Invoke(result, progress); }
    }
}
