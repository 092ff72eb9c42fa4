using System;
using System.Collections;

using CoDIA.BasicDataTypes;
using CoDIA.Services.Application.DataAccess;
using DataAccessService = CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Infrastructure.Disposability;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.NameManagement;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.RequestIdentifiers;



namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader {
    /// <summary>
    /// Supports the interaction with object which is described in dataset
    /// </summary>
    public abstract class DataItemInformation {

        #region Client side

        /// <summary>
        /// Max allowed number of errors received during reading of DataField
        /// </summary>
        private const int AllowedReadingErrors = 10;

        #region Fields
        /// <summary>
        /// Indicates whether this object is a something, that changes EA progress
        /// </summary>
        private readonly bool changesProgress;
        /// <summary>
        /// Stores client references for objects hierarchy. Child object's data will be used to update information about this object.
        /// </summary>
        private ArrayList childDataReferences;

        /// <summary>
        /// Data references for additional information needed for this object from other data items. 
        /// Hashtable key is data field index.
        /// </summary>
        private Hashtable additionalDataReferences;
        /// <summary>
        /// This is mapping between data references and values of this object's DataReference fields.
        /// </summary>
        private Hashtable clientReferenceMapping;
        /// <summary>
        /// Data items related to child data references.
        /// </summary>
        private ArrayList childDataItems;
        /// <summary>
        /// Client reference factory;
        /// </summary>
        private RequestIdentifierFactory clientReferenceFactory;
        #endregion

        /// <summary>
        /// Creates non-default object with fullly initialized internal data and
        /// ready to process dataset element with specified identifier.
        /// </summary>
        /// <param name="resourceManager">Resource manager</param>
        /// <param name="clientReferenceFactory">Client reference factory is needed for this object </param>
        /// <param name="changesProgress">Indicator that specifies is this data item related to progress or not</param>
        protected DataItemInformation(IResourceManager resourceManager, RequestIdentifierFactory clientReferenceFactory, bool changesProgress) {
            DbC.RequireParameterNotNull(this, resourceManager);
            DbC.RequireParameterNotNull(this, clientReferenceFactory);

            ResourceManager = resourceManager;
            this.clientReferenceFactory = clientReferenceFactory;
            ResourceManager = resourceManager;
            this.changesProgress = changesProgress;
            childDataReferences = new ArrayList();
            additionalDataReferences = new Hashtable();
            childDataItems = new ArrayList();
            clientReferenceMapping = new Hashtable();
            IsReady = false;
        }

        /// <summary>
        /// creates default object that does nothing 
        /// without support from factory function
        /// </summary>
        protected DataItemInformation() {
            ResourceManager = null;
            clientReferenceFactory = null;
            childDataReferences = new ArrayList();
            additionalDataReferences = new Hashtable();
            childDataItems = new ArrayList();
            clientReferenceMapping = new Hashtable();
            IsReady = false;
        }

        /// <summary>
        /// Perform data item processing after receiving of all data from board
        /// Identify from received data
        /// </summary>
        /// <param name="clientReference">Client reference which is used to obtain received data.</param>
        /// <param name="readResponseData">Container with received data.</param>
        public abstract void ParseInformation(int clientReference, DataAccessService.ReadResponseData readResponseData);

        /// <summary>
        /// Indicates whether this item is printable. Non-printable object cannot be printed, but it may contain DataReference information.
        /// </summary>
        public bool IsPrintable {
            get;
            protected set;
        }

        /// <summary>
        ///  Indicates whether this item changes the progress.
        /// </summary>
        public bool ChangesProgress {
            get { return changesProgress; }
        }
       

        /// <summary>
        /// Indicates if this object is ready to produce all requested DataReferences 
        /// </summary>
        /// <remarks>
        /// 1.Since this object processes information consequently this flag is used to 
        /// avoid invalid usage of this object.
        /// 2.In addition, this flag is used to dispose resources 
        /// (reference to reference factory and collections of client references and data references) because they are no longer needed
        /// </remarks>
        public bool IsReady { get; private set; }

        /// <summary>
        /// Provides access to data references of inner objects or empty array if object cannot contain inner items.
        /// </summary>
        /// <value>Array of data references of inner items.</value>
        /// <remarks>This implementation returns an array of data reference objects of inner data items created from DataReference type.</remarks>
        public DataReference[] ChildDataReferences {
            get {
                DbC.Require(this, IsReady, "This object has not finished reading of data fields and this function cannot be used now.");
                return childDataReferences.ToArray(typeof (DataReference)) as DataReference[];
            }

        }

        /// <summary>
        /// Provides access to inner items of data content or empty array if object cannot contain inner items.
        /// </summary>
        /// <value>Array of inner data items.</value>
        public DataItemInformation[] ChildDataItems {
            get {
                return childDataItems.ToArray(typeof (DataItemInformation)) as DataItemInformation[];
            }
        }

        /// <summary>
        /// Provides access to resource manager.
        /// </summary>
        protected IResourceManager ResourceManager {get; private set;}

   

        /// <summary>
        /// Returns all data references requested by this object.
        /// </summary>
        /// <returns>Array of data references.</returns>
        public DataReference[] GetDataReferences() {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");
            
            DataReference[] refs = new DataReference[additionalDataReferences.Count];
            additionalDataReferences.Values.CopyTo(refs, 0);
            return refs;
        }

        /// <summary>
        /// Adds inner item of the data object.
        /// </summary>
        /// <param name="item">Child data item of this object.</param>
        public void AddChild(DataItemInformation item) {
            AddChildDataItem(item);
        }

        /// <summary>
        /// Associates specified client reference with specified data field index.
        /// </summary>
        /// <param name="clientReference">Client reference.</param>
        /// <param name="fieldIndex">Index of the data field.</param>
        protected void SetClientReferenceMapping(int clientReference, int fieldIndex) {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");
            DbC.Require(this, !clientReferenceMapping.Contains(clientReference), "The specified client reference is already in use.");

            DataFieldInformation fieldInfo = new DataFieldInformation(fieldIndex);
            clientReferenceMapping.Add(clientReference, fieldInfo);
        }

        /// <summary>
        /// Removes client reference from mapping. It means, that this object is no longer interested in result of reading with specified client reference.
        /// </summary>
        /// <param name="clientReference">Client reference.</param>
        protected void RemoveClientReferenceMapping(int clientReference) {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");
            DbC.Require(this, clientReferenceMapping.Contains(clientReference), "The specified client reference is not found.");

            clientReferenceMapping.Remove(clientReference);
        }

        /// <summary>
        /// Returns index assosiated with specified client reference.
        /// </summary>
        /// <param name="clientReference">Client reference.</param>
        /// <returns>Index of the object data field.</returns>
        protected int GetIndexByClientReference(int clientReference) {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");
            DbC.Require(this, clientReferenceMapping.Contains(clientReference), "Unknown client reference is found.");
            DbC.Assert(this, clientReferenceMapping[clientReference] is DataFieldInformation, "Invalid value type. It must be DataFieldInformation.");

            DataFieldInformation fieldInfo = clientReferenceMapping[clientReference] as DataFieldInformation;
            return fieldInfo.FieldIndex;
        }

        /// <summary>
        /// Determines is there are too many errors that was reading for current field.
        /// </summary>
        /// <param name="clientReference">Client reference.</param>
        /// <returns>Result of reading with specified client reference.</returns>
        protected bool IsReadingFinishedWithErrors(int clientReference) {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");
            DbC.Require(this, clientReferenceMapping.Contains(clientReference), "Unknown client reference is found.");
            DbC.Assert(this, clientReferenceMapping[clientReference] is DataFieldInformation, "Invalid value type. It must be DataFieldInformation.");

            DataFieldInformation fieldInfo = clientReferenceMapping[clientReference] as DataFieldInformation;
            return fieldInfo.ReadingErrorsCounter > AllowedReadingErrors;
        }

        /// <summary>
        /// Updates the error counter of the field read with the specified client reference.
        /// The counter is increased if the read operation has failed, otherwise it is reset.
        /// </summary>
        /// <param name="clientReference">Client reference.</param>
        /// <param name="finishedWithError">Determines whether read operation containing provided value has failed.</param>
        protected void SetReadingResult(int clientReference, bool finishedWithError) {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");
            DbC.Require(this, clientReferenceMapping.Contains(clientReference), "Unknown client reference is found.");
            DbC.Assert(this, clientReferenceMapping[clientReference] is DataFieldInformation, "Invalid value type. It must be DataFieldInformation.");

            DataFieldInformation fieldInfo = clientReferenceMapping[clientReference] as DataFieldInformation;

            fieldInfo.ReadingErrorsCounter = finishedWithError
                ? (fieldInfo.ReadingErrorsCounter + 1)
                : 0;
        }

        /// <summary>
        /// Sets reading result with accordance to <paramref name="val"/> and determines weather reading operation id done or should be continued.
        /// </summary>
        /// <param name="clientReference">Client reference.</param>
        /// <param name="val">Received value. The state machine indicates that there was an error if value is <c>null</c>.</param>
        /// <returns>True if reading of resuested fields should be continued.</returns>
        /// <remarks>Numver of allowed errors is stored in <c>AllowedReadingErrors</c> constant.</remarks>
        protected bool ProcessReadingResult(int clientReference, CoDIAValue val) {
            bool continueWork;

            if (val == null) {
                SetReadingResult(clientReference, true);
                continueWork = !IsReadingFinishedWithErrors(clientReference);
            }
            else {
                SetReadingResult(clientReference, false);
                continueWork = true;
            }

            return continueWork;
        }
      
        /// <summary>
        /// Associates data reference with specified index. This is inner map call which assumes that current object is not ready for data processing.
        /// </summary>
        /// <param name="index">Index of associated object to be used for reference mapping. The meaning depends on state machine type.</param>
        /// <param name="dataRef">Data reference to be associated with specified index.</param>
        protected void AddDataReference(int index, DataReference dataRef) {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");

            additionalDataReferences.Add(index, dataRef);
        }

        /// <summary>
        /// Removes data reference created for the specified index.
        /// </summary>
        /// <param name="index">Index of associated object.</param>
        protected void RemoveDataReference(int index) {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");
            DbC.Require(this, additionalDataReferences.Contains(index), "Data reference with specified index is not found.");

            additionalDataReferences.Remove(index);
        }

        /// <summary>
        /// Adds data reference of an inner object.
        /// </summary>
        /// <param name="dataRef">Data reference to be added.</param>
        protected void AddChildDataReference(DataReference dataRef) {
            childDataReferences.Add(dataRef);
        }

        /// <summary>
        /// Indicate that this object completed its task and current results are final.
        /// To free used resources the client reference factory is released 
        /// and appropriate collections are cleared.
        /// </summary>
        protected void SetReadyState() {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");

            IsReady = true;

            clientReferenceMapping.Clear();
            additionalDataReferences.Clear();

            clientReferenceFactory = null;
            clientReferenceMapping = null;
            additionalDataReferences = null;
        }

        /// <summary>
        /// Creates next client reference to emplement uniform mechanism of client reference assignment.
        /// </summary>
        /// <returns>Client reference to be used.</returns>
        protected int CreateClientReference() {
            DbC.Require(this, !IsReady, "This object has finished reading of data fields and cannot be initialized once again.");

            int resultIndex = 0;

            if (clientReferenceFactory != null) {
                resultIndex = clientReferenceFactory.Create();
            }
            else {
                DbC.Fail(this, "CreateClientReference was called without clientReferenceFactory");
            }

            return resultIndex;
        }

        /// <summary>
        /// Executes creation of relation between parent and child.
        /// </summary>
        /// <param name="item">Child data item.</param>
        /// <remarks>Customization of this function by derived classes can help to implement extendetd algorithm in StateMachine class which produced described relation.</remarks>
        protected virtual void AddChildDataItem(DataItemInformation item) {
            childDataItems.Add(item);
        }

        /// <summary>
        /// Initiates interaction with a board to read specified data referece and fills all support information for processing of received data.
        /// </summary>
        /// <param name="dataFieldIndex">Data field index in DatasetElement.</param>
        /// <param name="dataRefValue">Data reference value.</param>
        protected void AddFieldForReading(int dataFieldIndex, DataObjectReferenceValue dataRefValue) {
            DbC.RequireParameterNotNull(this, dataRefValue);

            DataReference reference = new DataReference(dataRefValue, CreateClientReference());

            SetClientReferenceMapping(reference.ClientReference, dataFieldIndex);
            AddDataReference(dataFieldIndex, reference);
        }

        /// <summary>
        /// Used is there are no more messages to be sent to server to make information in this object consistent.
        /// Clears relations to the field and data reference and decreases number of objects that needs to receive response data.
        /// </summary>
        /// <param name="dataFieldIndex">Data field index.</param>
        /// <param name="clientReference">Client reference.</param>
        protected void RemoveFieldForReading(int dataFieldIndex, int clientReference) {
            RemoveClientReferenceMapping(clientReference);
            RemoveDataReference(dataFieldIndex);
        }


        #endregion
    }
}
