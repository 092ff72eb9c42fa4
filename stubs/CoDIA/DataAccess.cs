// Part of the CoDIA stand-in: the DataAccess service contract and its CoDIA client, written from how the
// OneClickPrint modules call them (called members only).
using global::System;
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService.DataAccessClientData;

namespace CoDIA.Services.Application.DataAccess
{
    public enum DataAccessMode { Reading, Editing }

    /// <summary>A value as a service hands it over.</summary>
    [Serializable]
    public class DataContainer
    {
        public DataContainer(CoDIAValue value) { Value = value; }
        public CoDIAValue Value { get; private set; }
    }

    /// <summary>A path to a device value and a number the caller gets back with the answer.</summary>
    [Serializable]
    public class DataReference
    {
        public DataReference(string path, int clientReference) : this(new DataObjectReferenceValue(path), clientReference) { }
        public DataReference(DataObjectReferenceValue reference) : this(reference, 0) { }
        public DataReference(DataObjectReferenceValue reference, int clientReference) { DataObjectReference = reference; ClientReference = clientReference; }

        public DataObjectReferenceValue DataObjectReference { get; private set; }
        public int ClientReference { get; private set; }
    }
}

namespace CoDIA.BasicDataTypes
{
    /// <summary>A dotted path of a device object, kept as its segments.</summary>
    [Serializable]
    public class DataObjectReferenceValue
    {
        public DataObjectReferenceValue(string path) { Value = string.IsNullOrEmpty(path) ? new string[0] : path.Split('.'); }
        public DataObjectReferenceValue(DataObjectReferenceValue parent, string child) : this(parent.ToString() + "." + child) { }
        public DataObjectReferenceValue(DataObjectReferenceValue copy) : this(copy.ToString()) { }

        public string[] Value { get; private set; }
        public int Length { get { return Value.Length; } }
        public string this[int index] { get { return Value[index]; } }

        public override string ToString() { return string.Join(".", Value); }
        public override bool Equals(object obj) { return obj is DataObjectReferenceValue other && other.ToString() == ToString(); }
        public override int GetHashCode() { return ToString().GetHashCode(); }
    }
}

namespace CoDIA.Services.Application.DataAccess.DataAccessService
{
    public interface IDataAccessServer : IAbstractServer
    {
        void ReadDataObjectsRequest(int requestId, DataReference[] dataReferences);
        void SetAccessModeRequest(int requestId, DataAccessMode mode);
    }

    public interface IDataAccessClient : IAbstractClient
    {
        void ReadDataObjectsResponse(int requestId, CoDIAException result, ReadResponseData[] dataObjects);
        void SetAccessModeResponse(int requestId, CoDIAException result);
    }

    /// <summary>One value read, with its flags and the caller's reference.</summary>
    [Serializable]
    public class ReadResponseData : DataContainer
    {
        public ReadResponseData(CoDIAValue value, int clientReference, IBasicDataObjectFlagsValue flags) : base(value) { ClientReference = clientReference; Flags = flags; }
        public int ClientReference { get; private set; }
        public IBasicDataObjectFlagsValue Flags { get; private set; }
    }
}

namespace CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService.DataAccessClientData
{
    public class ReadDataObjectsResponse : AsyncResult
    {
        public ReadDataObjectsResponse(int requestId, CoDIAException code, ReadResponseData[] dataObjects) : base(requestId, code) { DataObjects = dataObjects; }
        public ReadResponseData[] DataObjects { get; private set; }

        public static ReadDataObjectsResponse FromResult(ExecutionResult result) { return (ReadDataObjectsResponse)result.Result; }
    }
}

namespace CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService
{
    /// <summary>Turns each answer into the continuation of the sequence that asked.</summary>
    public class DataAccessClient : CoDIA.Services.Implementation.ServiceBase, IDataAccessClient
    {
        public void ReadDataObjectsResponse(int requestId, CoDIAException result, ReadResponseData[] dataObjects)
        {
            CoRoutine.ContinueSequence(new ReadDataObjectsResponse(requestId, result, dataObjects));
        }

        public void SetAccessModeResponse(int requestId, CoDIAException result) { CoRoutine.ContinueSequence(requestId, result); }
    }
}
