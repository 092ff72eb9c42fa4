/*
 * Reads a device's menu tree and its variable values as resumable sequences: each method is
 * re-entered with context.ExecutionPosition naming the case to continue at, restores its locals
 * from the context stack, and pushes them back before returning whenever a server request or a
 * child sequence is still pending. The recursive read requests the non-literal references of one
 * level, passes the values to the item creation sequence, completes the items, attaches them to
 * the parent and recurses into each printable child that has children. The block transfer sequence
 * works on the finished tree: it takes exclusive communication, uploads the parameter block, reads
 * every field of the printable variables in one request, spreads the values over them and releases
 * the connection. Progress and the cancel and abort flags are shared with the rest of the reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.RequestIdentifiers;
using CoDIA.Extension.EDDDataTypes;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.DataAccessService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService.DataAccessClientData;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
    /// <summary>
    /// The reading core of the dataset reader: the recursive read of the menu tree, the creation of the data items
    /// and the reading of the variables by parameter block data transfer.
    /// </summary>
    internal abstract partial class DatasetReader
    {
        /// <summary>
        /// Share of the progress the menu tree read takes when the variables are read afterwards by block transfer
        /// </summary>
        private const float ProgressShareOfTreeWithPbdt = 0.5f;

        #region Sequence_ReadDatasetRecursive methods

        /// <summary>
        /// Reads the given items, creates their data items as children of the parent, completes them and reads
        /// the children of each printable one the same way. The result holds the created data items.
        /// </summary>
        /// <param name="context">The sequence context of this sequence</param>
        /// <param name="parentDataItem">data item the read items belong to, null for the root</param>
        /// <param name="itemsToRead">references of the items; string literals are taken as they are</param>
        [SynchronousExecutionAllowed()]
        private void Sequence_ReadDatasetRecursive_Impl_f341bd29(SequenceContext context, DataItemInformation parentDataItem, DataReference[] itemsToRead) // %sequence
        {
            // Locals start from defaults on every entry; only the four values pushed at the end
            // survive a suspension and are restored below.
            DataReference[] requestedReferences = default(DataReference[]);
            List<DataItemInformation> otherItems = default(List<DataItemInformation>);
            DataItemInformation[] dataItems = default(DataItemInformation[]);
            int childIndex = default(int);
            bool suspended = false;
            // A negative position means the context was never started; a position beyond the last
            // case falls to the default branch and throws.
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.Ready;
            // Restore locals
            if (context.ExecutionPosition != 0)
            {
                // The context works as a stack, so locals are popped in the reverse of the push
                // order further down (childIndex pushed last, popped first); a new local must be
                // added to both lists in step.
                childIndex = (int)context.PopObject();
                dataItems = (DataItemInformation[])context.PopObject();
                otherItems = (List<DataItemInformation>)context.PopObject();
                requestedReferences = (DataReference[])context.PopObject();
            }
            // Each case number is the value given to WaitForResponse before it: 1 after the read
            // request, 2 after item creation, 3 after additional information, 4 after each child
            // recursion.
            switch (context.ExecutionPosition)
            {
            case 0:
                DbC.RequireParameterNotNull(this, itemsToRead);
                // An empty array rather than null, so a cancelled or aborted read still finishes
                // with a valid, empty result.
                dataItems = new DataItemInformation[0];
                if (userActionsManager.IsCanceled || isAbort) break;

                // string literals need no reading: their items take their places at once, the other items are read
                EDDMenuDataItem parentMenu = parentDataItem as EDDMenuDataItem;
                // otherItems gets one place per reference, holding either a ready literal item or
                // null. Example: [literal "A", variable X, literal "B"] gives [item "A" at 0,
                // null, item "B" at 2], and requestedReferences becomes [X].
                otherItems = new List<DataItemInformation>();
                for (int index = 0; index < itemsToRead.Length; index++)
                {
                    bool isLiteral = itemsToRead[index].ClientReference == (int)EDDContainerType.StringLiterals;
                    // The index is the item's place among the parent's items; a null parent or one
                    // that is not a menu makes every literal printable.
                    otherItems.Add(isLiteral ? new StringDataItem(itemsToRead[index].DataObjectReference.ToString(), index, parentMenu == null || parentMenu.IsItemPrintable(index)) : null);
                }
                requestedReferences = itemsToRead.Where(reference => reference.ClientReference != (int)EDDContainerType.StringLiterals).ToArray();

                // With only literals no request is sent, and case 1 runs at once with an empty
                // value array.
                if (requestedReferences.Length > 0)
                {
                    this.dataAccessServer.ReadDataObjectsRequest(context.RequestIdentifier, requestedReferences);
                    context.Yield();
                    // When the response is still pending the state is saved and the method
                    // returns, to be re-entered at case 1; otherwise it falls through and reads
                    // the result at once.
                    if (context.WaitForResponse(1)) { suspended = true; break; }
                    context.BreakAfterYield = true;
                }
                goto case 1;
            case 1:
                ReadResponseData[] dataValues = new ReadResponseData[0];
                if (requestedReferences.Length > 0)
                {
                    // Values line up by index with requestedReferences, not with itemsToRead,
                    // which is why the log message below can name the reference.
                    dataValues = ReadDataObjectsResponse.FromResult(context.ExecutionResult).DataObjects;
                    for (int index = 0; index < dataValues.Length; ++index)
                    {
                        // an item not read keeps its place with an empty value
                        if (dataValues[index] == null)
                        {
                            // A missing value is replaced rather than dropped, so item creation
                            // still finds one value for each empty place of otherItems.
                            dataValues[index] = new ReadResponseData(null, requestedReferences[index].ClientReference, null);
                            Log.Error(this, "Cannot read " + requestedReferences[index].DataObjectReference + ": " + context.ExecutionResult.Result.ResponseCode.Message);
                        }
                    }
                }

                // The child sequence returns the items in the order of itemsToRead; case 2 reads
                // that array from the execution result.
                this.Sequence_createDataItems(context.NewChild(), parentDataItem, dataValues, otherItems);
                context.Yield();
                if (context.WaitForResponse(2)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 2;
            case 2:
                dataItems = (DataItemInformation[])context.ExecutionResult.Result.ToObject();

                // Additional information is gathered before the items are attached, and before
                // case 4 tests IsReady and the child references.
                this.Sequence_GetDataItemsAdditionalInformation(context.NewChild(), dataItems);
                context.Yield();
                if (context.WaitForResponse(3)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 3;
            case 3:
                foreach (DataItemInformation dataItem in dataItems)
                {
                    // Root items have no parent to attach to; they are only returned in the
                    // result.
                    if (parentDataItem != null)
                    {
                        parentDataItem.AddChild(dataItem);
                    }

                    bool incrementProgress;
                    // When block transfer follows, the tree read is scaled to half of the
                    // progress, leaving the rest to the upload; without it the tree read takes the
                    // full range.
                    this.progressHelper.CalculateProgressParameters(dataItem, out incrementProgress);
                    if (incrementProgress)
                    {
                        this.progressHelper.UpdateProgressScaled(0f, UseParameterBlockDataTransfer ? ProgressShareOfTreeWithPbdt : 1f);
                    }
                }
                // childIndex is saved across suspensions so the loop in case 4 resumes where it
                // stopped.
                childIndex = 0;
                goto case 4;
            case 4:
                // read the children of each printable item that has some
                while (childIndex < dataItems.Length && !userActionsManager.IsCanceled && !isAbort)
                {
                    // Incremented before the recursion starts, so re-entering at case 4 continues
                    // with the next item instead of reading the same one again.
                    DataItemInformation dataItem = dataItems[childIndex++];
                    if (!dataItem.IsReady || !dataItem.IsPrintable || dataItem.ChildDataReferences.Length == 0)
                    {
                        continue;
                    }

                    // Each level runs in its own child context; the nesting depth of contexts
                    // follows the depth of the menu tree.
                    this.Sequence_ReadDatasetRecursive(context.NewChild(), dataItem, dataItem.ChildDataReferences);
                    context.Yield();
                    if (context.WaitForResponse(4)) { suspended = true; break; }
                    context.BreakAfterYield = true;
                }
                // When the loop ends through cancel or abort, the items of this level are still
                // returned with success.
                break;
            default:
                throw new ExecutionFinishedException();
            }

            // Push order must mirror the pop order at the top of the method.
            if (suspended)
            {
                context.PushObject(requestedReferences);
                context.PushObject(otherItems);
                context.PushObject(dataItems);
                context.PushObject(childIndex);
                // Write back the parameters
                ((object[])context.SequenceParameters)[0] = parentDataItem;
                ((object[])context.SequenceParameters)[1] = itemsToRead;
                return;
            }

            // The item array is wrapped in an object array, which is how the caller's case 2 gets
            // it back through ToObject.
            context.SetSequenceResult(CoDIAException.Success, new object[] { dataItems });
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        #endregion Sequence_ReadDatasetRecursive methods

        #region Sequence_createDataItems methods

        /// <summary>
        /// Creates the data items in the order of the references read: each place of otherItems that holds an item
        /// keeps it, each empty place gets the item made from the next read value. The result holds the items.
        /// </summary>
        /// <param name="context">The sequence context of this sequence</param>
        /// <param name="parentDataItem">data item the new items belong to, null for the root</param>
        /// <param name="dataValues">values read, in the order of the empty places</param>
        /// <param name="otherItems">items already made (string literals) and empty places for the read values</param>
        [SynchronousExecutionAllowed()]
        private void Sequence_createDataItems_Impl_5a127b72(SequenceContext context, DataItemInformation parentDataItem, IList<ReadResponseData> dataValues, IList<DataItemInformation> otherItems) // %sequence
        {
            // Only the list, the factory and valueIndex are kept across suspensions;
            // isWaitingForResponse is rebuilt from the position.
            List<DataItemInformation> dataItems = default(List<DataItemInformation>);
            RequestIdentifierFactory clientReferencesFactory = default(RequestIdentifierFactory);
            int valueIndex = default(int);
            bool isWaitingForResponse;
            bool suspended = false;
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.Ready;
            // Restore locals
            if (context.ExecutionPosition != 0)
            {
                // Popped in the reverse of the push order at the end of the method.
                valueIndex = (int)context.PopObject();
                clientReferencesFactory = (RequestIdentifierFactory)context.PopObject();
                dataItems = (List<DataItemInformation>)context.PopObject();
            }
            switch (context.ExecutionPosition)
            {
            case 0:
                dataItems = new List<DataItemInformation>();
                // One factory serves every item information request of this level.
                clientReferencesFactory = new RequestIdentifierFactory();
                valueIndex = 0;
                isWaitingForResponse = false;
                break;
            case 1:
                // Re-entry at 1 means a request for one value has been answered, so the loop takes
                // its result first instead of sending a new one.
                isWaitingForResponse = true;
                break;
            default:
                throw new ExecutionFinishedException();
            }

            // dataItems.Count is the place being filled on each pass. Example: otherItems
            // [literal, null, null] with values [v0, v1]: place 0 copies the literal, place 1 is
            // made from v0 (valueIndex 0 to 1), place 2 from v1. dataValues must hold at least one
            // value per null place.
            while (dataItems.Count < otherItems.Count)
            {
                if (!isWaitingForResponse)
                {
                    // A ready literal is copied without any request.
                    if (otherItems[dataItems.Count] != null)
                    {
                        dataItems.Add(otherItems[dataItems.Count]);
                        continue;
                    }

                    ReadResponseData dataValue = dataValues[valueIndex++];
                    this.Sequence_GetItemInformation(context.NewChild(), clientReferencesFactory, dataValue.Value, dataValue.Flags);
                    context.Yield();
                    // valueIndex is already advanced when the sequence suspends, so the response
                    // read on re-entry belongs to the value just sent.
                    if (context.WaitForResponse(1)) { suspended = true; break; }
                    context.BreakAfterYield = true;
                }
                isWaitingForResponse = false;

                // A failed call or a result that is not a data item both lead to the placeholder
                // below.
                DataItemInformation dataItem = context.ExecutionResult.IsSuccessful() ? context.ExecutionResult.Result.ToObject() as DataItemInformation : null;
                if (dataItem == null)
                {
                    // an item that cannot be read keeps its place but is not printed
                    Log.Error(this, "No data item for a value read: " + context.ExecutionResult.Result.ResponseCode.Message);
                    // The placeholder takes this place's index and is not printable, so the list
                    // keeps one entry per reference.
                    dataItem = new StringDataItem(string.Empty, dataItems.Count, false);
                }
                dataItems.Add(dataItem);
            }

            if (suspended)
            {
                // Pushed in the order the top of the method pops in reverse.
                context.PushObject(dataItems);
                context.PushObject(clientReferencesFactory);
                context.PushObject(valueIndex);
                // Write back the parameters
                ((object[])context.SequenceParameters)[0] = parentDataItem;
                ((object[])context.SequenceParameters)[1] = dataValues;
                ((object[])context.SequenceParameters)[2] = otherItems;
                return;
            }

            // Returned as an array inside an object array, read back by the recursive read in its
            // case 2.
            context.SetSequenceResult(CoDIAException.Success, new object[] { dataItems.ToArray() });
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        #endregion Sequence_createDataItems methods

        #region Sequence_ReadParameterByPBDT methods

        /// <summary>
        /// Uploads the parameter block from the device over an exclusive connection, then reads the fields of all
        /// printable variables of the menu tree in one request and fills them in. The result is the root menu result.
        /// </summary>
        /// <param name="context">The sequence context of this sequence</param>
        /// <param name="rootMenuInResult">result of the menu tree read</param>
        [SynchronousExecutionAllowed()]
        private void Sequence_ReadParameterByPBDT_Impl_d4d68347(SequenceContext context, AsyncResult rootMenuInResult) // %sequence
        {
            // result carries the outcome of the last step tried; it decides between tree result
            // and error at the end.
            CoDIAException result = default(CoDIAException);
            List<EDDVariableDataItem> variables = default(List<EDDVariableDataItem>);
            DataReference[] requestedReferences = default(DataReference[]);
            bool readFields = default(bool);
            bool suspended = false;
            if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
            context.ExecutionState = SequenceContext.SequenceExecutionState.Ready;
            // Restore locals
            if (context.ExecutionPosition != 0)
            {
                // Popped in the reverse of the push order at the end of the method.
                readFields = (bool)context.PopObject();
                requestedReferences = (DataReference[])context.PopObject();
                variables = (List<EDDVariableDataItem>)context.PopObject();
                result = (CoDIAException)context.PopObject();
            }
            switch (context.ExecutionPosition)
            {
            case 0:
                // The block transfer and transaction servers are optional services, so their
                // presence is checked before use.
                DbC.RequireMemberNotNull(this, pbdtServer, pbdtClient, transactionManagementServer);
                // The upload phase starts where the tree read left progress; LastProgressValue is
                // divided by 100, so 50 becomes 0.5, and the phase runs up to 1.
                this.pbdtPhase2Start = this.progressHelper.LastProgressValue / 100f;
                this.pbdtPhase2End = 1f;
                // The handlers stay subscribed while the sequence is suspended and are removed
                // only when it finishes.
                this.pbdtClient.ProgressNotification += PBDTClient_ProgressNotification;
                this.pbdtClient.AbortNotification += PBDTClient_AbortNotification;

                this.Sequence_GetExclusiveCommunication(context.NewChild());
                context.Yield();
                if (context.WaitForResponse(1)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 1;
            case 1:
                // The lock counts as taken only if the exclusive communication sequence left a
                // lockReference.
                result = this.lockReference != null ? CoDIAException.Success : new CoDIAException("Cannot get exclusive communication for the parameter block data transfer.");
                if (result.IsSuccess())
                {
                    this.pbdtServer.UploadRequest(context.RequestIdentifier, this.connectionHandle, this.pbdtConfiguration);
                    context.Yield();
                    if (context.WaitForResponse(2)) { suspended = true; break; }
                    context.BreakAfterYield = true;
                    goto case 2;
                }
                // Without the lock the upload and field read are skipped, but case 3 still runs
                // the release.
                goto case 3;
            case 2:
                result = context.ExecutionResult.Result.ResponseCode;
                // Cancel or abort after a good upload skips the field read; result stays a
                // success, so the tree is returned without the block values.
                if (result.IsSuccess() && !userActionsManager.IsCanceled && !isAbort)
                {
                    // the variables uploaded: read all their fields at once
                    variables = new List<EDDVariableDataItem>();
                    // The tree result holds an array whose first item is the root; only its
                    // descendants are searched.
                    CollectPrintableVariables(((DataItemInformation[])rootMenuInResult.ToObject())[0], variables);
                    // All field references of all variables are numbered in one sequence. Example:
                    // variable A with 2 fields and B with 3 give indices 0 to 4; case 3 gives A
                    // values 0 and 1, B values 2 to 4.
                    requestedReferences = variables.SelectMany(variable => variable.GetAllInformationReferences())
                                                   .Select((path, index) => new DataReference(path, index)).ToArray();
                    // readFields tells case 3 a read response is waiting, since case 3 is also
                    // reached from case 1 and case 2 without a read.
                    readFields = requestedReferences.Length > 0;
                    if (readFields)
                    {
                        this.dataAccessServer.ReadDataObjectsRequest(context.RequestIdentifier, requestedReferences);
                        context.Yield();
                        if (context.WaitForResponse(3)) { suspended = true; break; }
                        context.BreakAfterYield = true;
                    }
                }
                goto case 3;
            case 3:
                if (readFields)
                {
                    result = context.ExecutionResult.Result.ResponseCode;
                    if (result.IsSuccess())
                    {
                        // Values are sliced in the same variable order used to build the
                        // references; a different order would give fields to the wrong variables.
                        ReadResponseData[] values = ReadDataObjectsResponse.FromResult(context.ExecutionResult).DataObjects;
                        int first = 0;
                        foreach (EDDVariableDataItem variable in variables)
                        {
                            int count = variable.GetAllInformationReferences().Length;
                            variable.SetAllInformation(values.Skip(first).Take(count).Select(value => value.Value).ToArray());
                            first += count;
                        }
                    }
                    readFields = false;
                }

                // The release runs on every path through case 3, including a failed lock or
                // upload.
                this.Sequence_ReleaseExclusiveCommunication(context.NewChild());
                context.Yield();
                if (context.WaitForResponse(4)) { suspended = true; break; }
                context.BreakAfterYield = true;
                goto case 4;
            case 4:
                break;
            default:
                throw new ExecutionFinishedException();
            }

            if (suspended)
            {
                context.PushObject(result);
                context.PushObject(variables);
                context.PushObject(requestedReferences);
                context.PushObject(readFields);
                // Write back the parameters
                ((object[])context.SequenceParameters)[0] = rootMenuInResult;
                return;
            }

            // Unsubscribed only here, after the release step has completed.
            this.pbdtClient.ProgressNotification -= PBDTClient_ProgressNotification;
            this.pbdtClient.AbortNotification -= PBDTClient_AbortNotification;

            // On success the caller gets the same tree result it passed in, now with filled
            // variables; otherwise the error of the lock, upload or field read.
            if (result.IsSuccess())
            {
                context.SetSequenceResult(rootMenuInResult);
            }
            else
            {
                context.SetSequenceResult(result);
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Collects the printable variables below the given item.
        /// </summary>
        private static void CollectPrintableVariables(DataItemInformation item, List<EDDVariableDataItem> variables)
        {
            // Depth first, parent before its children; the walk also descends through
            // non-printable items, so printable variables below them are collected too, and this
            // order fixes how values are matched in case 3.
            foreach (DataItemInformation child in item.ChildDataItems)
            {
                EDDVariableDataItem variable = child as EDDVariableDataItem;
                if (variable != null && variable.IsPrintable)
                {
                    variables.Add(variable);
                }
                CollectPrintableVariables(child, variables);
            }
        }

        #endregion Sequence_ReadParameterByPBDT methods
    }
}
