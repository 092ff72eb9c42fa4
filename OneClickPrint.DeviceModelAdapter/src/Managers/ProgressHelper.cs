/*
 * Tracks how many distinct printable device parameters have been read and turns that count into a
 * percentage that is sent to the print catalog client. CalculateProgressParameters is called for
 * each read item and updates the name sets and CurrentlyReadParameters. UpdateProgressScaled maps
 * that count into a range given by the caller and forwards it only when it grows.
 * Sequence_SimulateProgressRest then steps the remaining percentage up to 100, with a 25 ms delay
 * between steps. All of them share one expected total: maxParametersCount minus the number of
 * arrays plus the array items seen, so an array is counted by its items rather than once.
 */
using System;
using System.Collections;
using System.Text;
using CoDIA.BasicDataTypes;
using CoDIA.Extension.Services.DataAccess;
using CoDIA.Extension.Services.Infrastructure.Base;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Infrastructure.ApplicationService;
using CoDIA.Services.Infrastructure.Base;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers
{
    /// <summary>
    /// One instance follows one reading run; nothing here clears the sets or the read count once
    /// they have grown.
    /// </summary>
    internal class ProgressHelper
    {
        /// <summary>
        /// Shared by all instances and incremented in the constructor, so each instance gets the
        /// next sequential id, starting at 0.
        /// </summary>
        static int nextId;

        /// <summary>
        /// Used as a set (values are null) of printable items without a direct array index; each
        /// name is counted once.
        /// </summary>
        readonly Hashtable parametersAsSingle;
        /// <summary>
        /// Set of array base names, the part before '[' of an item such as Table[3]; its count is
        /// subtracted from the expected total because the model count holds each array as one
        /// entry.
        /// </summary>
        readonly Hashtable arrays;
        /// <summary>
        /// Set of full array item names such as Table[3]; each adds one to both the read count and
        /// the expected total.
        /// </summary>
        readonly Hashtable parametersAsArrayItem;
        /// <summary>
        /// Maps each non-printable item name to how many times it was reported; it feeds only the
        /// diagnostic dump, never the progress.
        /// </summary>
        readonly Hashtable notPrintable;
        /// <summary>
        /// Expected parameter count from the device model, with each array counted as a single
        /// entry.
        /// </summary>
        readonly int maxParametersCount;

        readonly IApplicationServer applicationServer;
        readonly string moduleName;


        private readonly IOneClickPrintCatalogClient client;
        private readonly OneClickPrintCatalogHandle catalogHandle;

        private readonly int id;
        /// <summary>
        /// Counts array items reported again after their first read; it is only shown in the dump.
        /// </summary>
        private int duplicateReads;
        /// <summary>
        /// Polled by the simulation loop before each delay; setting it to true ends the simulation
        /// at the next step.
        /// </summary>
        private bool isCanceled;

        /// <summary>
        /// Pause between two simulated steps; at most 99 steps means the rest takes roughly 2.5 s
        /// plus scheduling time.
        /// </summary>
        static readonly TimeSpan SimulatedProgressDelay = new TimeSpan(0, 0, 0, 0, 25);

        readonly static LocalizedString ProgressMessage =
            new LocalizedString(
           "DeviceModelAdapter", //The domain for text categorization
           "PrintProgressMessage", //The localized-string identifier
           "dc587daa-c750-4403-a29c-27f0894a5aff", //The globally unique ID for localization
           "Reading parameters from device", //The default text of the message if LocalizationService is not available
            "Text is shown during the printing near the progress bar" //The description of how and where this message is used - preferably for EH user and not for engineers
            );

        public ProgressHelper(IApplicationServer applicationServer, string moduleName, int maxParametersCount, IOneClickPrintCatalogClient client, OneClickPrintCatalogHandle catalogHandle)
        {
            this.id = nextId++;

            this.applicationServer = applicationServer;
            this.moduleName = moduleName;
            this.maxParametersCount = maxParametersCount;

            this.client = client;
            this.catalogHandle = catalogHandle;

            this.parametersAsSingle = new System.Collections.Hashtable();
            this.arrays = new System.Collections.Hashtable();
            this.parametersAsArrayItem = new System.Collections.Hashtable();
            this.notPrintable = new System.Collections.Hashtable();

            this.LastProgressValue = 0;
            this.CurrentlyReadParameters = 0;
        }

        public bool IsCanceled
        {
            set { this.isCanceled = value; }
        }

        /// <summary>
        /// Last percentage sent, clamped to 0..100; the simulation starts from it, and
        /// UpdateProgressScaled only sends values above it.
        /// </summary>
        public uint LastProgressValue { get; private set; }
        /// <summary>
        /// Number of distinct printable parameters and array items counted so far.
        /// </summary>
        protected int CurrentlyReadParameters { get; set; }

        /// <summary>
        /// Appends one numbered line per data reference, with each object reference component
        /// followed by a dot, e.g. '    0: A.B.' for components A and B; a null array appends
        /// nothing, not even the total line.
        /// </summary>
        public static void DumpDataReferences(StringBuilder builder, DataReference[] dataReferences)
        {
            if (null == dataReferences)
                return;

            builder.AppendFormat("Total {0} data references{1}", dataReferences.Length, Environment.NewLine);

            for (int i = 0; i < dataReferences.Length; i++)
            {
                builder.Append(i.ToString().PadLeft(5));
                builder.Append(": ");

                DataObjectReferenceValue objectReference = dataReferences[i].DataObjectReference;

                for (int j = 0; j < objectReference.Length; j++)
                {
                    builder.Append(objectReference[j]);
                    builder.Append('.');
                }

                builder.Append(Environment.NewLine);
            }
        }

        /// <summary>
        /// Simulates the progress rest.
        /// Simulates the progress rest and sleeps betweem each progress updates.If the simulation is 
        ///  interrupted (by means of progress increasing) simulation is aborted.
        /// </summary>
        public void Sequence_SimulateProgressRest(SequenceContext context)
        {
            #region Sequence initialization
            // The framework runs the proxy, which calls the Impl method; the same Impl method is
            // entered again after each suspension.
            SequenceFunction sequenceFn = new SequenceFunction(Sequence_SimulateProgressRest_Proxy_d6188a60);
            if (null == context)
                context = new SequenceContext();

            if (context.IsDisposed() == true)
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            context.ContextInformation.SequenceFunction = sequenceFn;

            object[] sequenceParameters = new object[0];
            CoDIA.Infrastructure.AsynchronousExecution.CoRoutine.ExecuteSequence(context, sequenceParameters);

            // execution is delayed at this point, because sequence was executed in non-blocking mode, immediate return
            // to the caller of this functions allows asynchronous execution
            #endregion


        }
        /// <summary>
        /// Block of code with asynchronous execution placeholders.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.Implementation.SequenceImplementationFoundAttribute()]
        [CoDIA.Infrastructure.AsynchronousExecution.SynchronousExecutionAllowedAttribute()]
        private void Sequence_SimulateProgressRest_Proxy_d6188a60(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            object[] parameters = (object[])context.SequenceParameters;
            this.Sequence_SimulateProgressRest_Impl_d6188a60(context);
        }
        //// <summary>
        /// Block of code containing actual implementation of the sequence.
        /// </summary>
        [CoDIA.Infrastructure.AsynchronousExecution.SynchronousExecutionAllowedAttribute()]
        private void Sequence_SimulateProgressRest_Impl_d6188a60(CoDIA.Infrastructure.AsynchronousExecution.SequenceContext context)
        {
            if (context.ExecutionPosition < 0)
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();
            context.ExecutionState = CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Executing;

            // Every local must survive a suspension, so each one is saved on the context stack
            // before returning and restored on re-entry.
            int totalProgressCounter = 0;
            float progressInStepRest = 0;
            int howManyProgresses = 0;
            bool needSimulate = false;
            float progressStep = 0;
            int k = 0;
            int progressValue = 0;
            int uptinkValue = 0;
            bool testSimulate = false;
            bool testProgress = false;

            // Test for program execution continuation
            if (!(context.ExecutionPosition == 0))
            {
                // Popped in the reverse order of the pushes below because the context stack is
                // last in, first out; a new local needs a push and a pop in mirrored positions.
                testProgress = (bool)context.PopObject();
                testSimulate = (bool)context.PopObject();
                uptinkValue = (int)context.PopObject();
                progressValue = (int)context.PopObject();
                k = (int)context.PopObject();
                progressStep = (float)context.PopObject();
                needSimulate = (bool)context.PopObject();
                howManyProgresses = (int)context.PopObject();
                progressInStepRest = (float)context.PopObject();
                totalProgressCounter = (int)context.PopObject();
            }

            // Position 0 is a fresh start and 1 is a resume after the delay; there is no other
            // suspension point.
            if (context.ExecutionPosition > 1)
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();

            bool resumed = context.ExecutionPosition == 1;

            if (!resumed)
            {
                // sequence execution is started
                totalProgressCounter = this.maxParametersCount - this.arrays.Count + this.parametersAsArrayItem.Count;
                progressInStepRest = totalProgressCounter - this.CurrentlyReadParameters;
                // Number of percentage points still missing; at 100 nothing is simulated and the
                // sequence just finishes.
                howManyProgresses = 100 - (int)this.LastProgressValue;

                needSimulate = howManyProgresses > 0;
                if (needSimulate)
                {
                    // Part of the rest for each percentage point, e.g. a rest of 1 over 9 missing
                    // points gives about 0.111.
                    progressStep = progressInStepRest / howManyProgresses;
                    k = 1;
                    // Steps run for k = 1 up to howManyProgresses - 1, with one delay before each.
                    testProgress = k < howManyProgresses;
                }
            }

            if (needSimulate)
            {
                while (testProgress)
                {
                    if (!resumed)
                    {
                        // Checked before each delay, so a cancel stops the loop without sending
                        // any further progress.
                        testSimulate = this.isCanceled;
                        if (testSimulate) break;

                        // Asks the application server to answer this request after 25 ms; that
                        // answer brings the sequence back in at position 1.
                        applicationServer.DelayRequest(context.RequestIdentifier, (string)this.moduleName, SimulatedProgressDelay);
                        context.Yield();

                        // True means the sequence is suspended: all locals are saved and the
                        // method returns until the delayed answer enters it again.
                        if (context.WaitForResponse(1))
                        {
                            // execution of the method is suspended until the delayed request responds
                            context.PushObject(totalProgressCounter);
                            context.PushObject(progressInStepRest);
                            context.PushObject(howManyProgresses);
                            context.PushObject(needSimulate);
                            context.PushObject(progressStep);
                            context.PushObject(k);
                            context.PushObject(progressValue);
                            context.PushObject(uptinkValue);
                            context.PushObject(testSimulate);
                            context.PushObject(testProgress);
                            return;
                        }

                        // Reached only when no suspension happened, so the same call goes on with
                        // the step below.
                        context.BreakAfterYield = true;
                    }

                    // continue after asynchronous call has issued response
                    resumed = false;

                    // Trace with 10 read out of a total of 11 and LastProgressValue 91: the step
                    // is 1/9. For k = 1, round(0.11) = 0 and 100 * 10 / 11 rounds to 91. For k =
                    // 5, round(0.56) = 1 and 100 * 11 / 11 = 100, which is sent again for each
                    // step up to k = 8.
                    progressValue = System.Convert.ToInt32(k * progressStep);
                    uptinkValue = System.Convert.ToInt32(100f * (CurrentlyReadParameters + progressValue) / System.Convert.ToSingle(totalProgressCounter));
                    this.UpdateProgress(uptinkValue);

                    k++;
                    testProgress = k < howManyProgresses;
                }
            }

            // Reached after the last step, after a cancel, or when nothing was left to simulate.
            context.ExecutionState = CoDIA.Infrastructure.AsynchronousExecution.SequenceContext.SequenceExecutionState.Finished;
        }

        /// <summary>
        /// Creates the info.
        /// Creates number of the parameters, that should be expected.
        /// </summary>
        /// <returns>number of parameters.</returns>
        public string CreateInfo()
        {
            // Reports the raw model count, before arrays are replaced by their items.
            String info = maxParametersCount.ToString() + " parameters are expected for reading.";
           return info;
        }
        /// <summary>
        /// Calculates the progress parameters.
        /// Calculates the parameters, that are necessary for basic progress counting.
        /// </summary>
        public void CalculateProgressParameters(DataItemInformation item, out bool incrementProgress)
        {
            // Stays false for ignored, non-printable and repeated items, so the caller advances
            // progress only for a newly counted parameter.
            incrementProgress = false;
            if (!item.ChangesProgress)
                return;

            EDDVariableDataItem variableItem = item as EDDVariableDataItem;

            if (variableItem == null)
                return;

            string itemName = variableItem.Name;

            string name =  itemName; 
            // An index with no '.' after it marks a direct array item: 'Table[3]' gets the base
            // name 'Table', while 'Table[3].Value' keeps its full name and is then counted as a
            // single parameter.
            int arrayIndexPos = name.IndexOf("[");
            if (arrayIndexPos >= 0)
            {
                int arrayIndexEndPos = name.IndexOf("]", arrayIndexPos + 1);
                int nextArrayItemPos = name.IndexOf(".", arrayIndexEndPos + 1);

                if (nextArrayItemPos == -1) // this shows an array item. so this means, that that variable item is an array and counts only once. count it once
                {
                    name = name.Substring(0, arrayIndexPos);
                }
            }

            // logic to account recover mode
            // some items will not be read in recover mode due to itemState check or visibility
            // it is impossible to include these items to the protocol. so the escape from the contradiction was to avoid
            // accounting of such items, printed in protocol, when the protocol is not empty

            if  ( ! variableItem.IsPrintable )//Log item in special list only if it can get not printable only in recovery mode
                if (notPrintable.ContainsKey(itemName))
                {
                    int count = (int)notPrintable[itemName];
                    notPrintable.Remove(itemName);
                    notPrintable.Add(itemName, count + 1);
                } else
                {
                    notPrintable.Add(itemName, 1);
                } 
          
            if (!variableItem.IsPrintable)
                return;

            // Equal names mean that no direct array index was cut off.
            if (itemName == name)
                // item is not part of  complex array 
            {
                // A repeated single parameter returns without touching duplicateReads or the
                // progress flag.
                if (parametersAsSingle.ContainsKey(itemName))
                    return;

                parametersAsSingle.Add(itemName, null);
                CurrentlyReadParameters++;

            }
            else
            {
                // The base name is recorded only once, so the expected total drops by one however
                // many items of that array arrive.
                if (!arrays.ContainsKey(name))
                {
                    arrays.Add(name, null);
                }

                if (!parametersAsArrayItem.ContainsKey(itemName))
                {
                    parametersAsArrayItem.Add(itemName, null);
                    CurrentlyReadParameters++;
                }
                else
                {
                    duplicateReads++;
                    return;
                }
            }

            incrementProgress = true;
        }

        /// <summary>
        /// Maps the read fraction into the range start..end and converts it to percent: start 0,
        /// end 0.9 and 6 read out of a total of 12 give 0 + 0.5 * 0.9 = 0.45, so 45.
        /// </summary>
        public void UpdateProgressScaled(float start, float end)
        {
            int total = maxParametersCount - arrays.Count /* including array indexes as items removing extrta progress parameters */ + parametersAsArrayItem.Count;
            float reducedProgressValue = start + (float)CurrentlyReadParameters / ((float)total) * (end - start);
            int progressValue = System.Convert.ToInt32(100 * reducedProgressValue);
            int adjustedProgressValue = progressValue;

            // A value above 100 means more was read than the model announced; it is cut to 100,
            // and the warning carries the full dump to show which names were counted.
            if (adjustedProgressValue > 100)
            {
                adjustedProgressValue = 100;

                if (Log.IsEnabledFor.Warn(this))
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendFormat("UpdateProgressScaled: Progress overflow. Device model specifies count of parameters, that is less than really read from device model. Progress value cannot be more than 100%. ProgressValue reduced {0}->{1}", progressValue, adjustedProgressValue);
                    builder.Append(Environment.NewLine);
                    builder.Append(this.BuildDumpContent());

                    CoDIA.Infrastructure.Logging.Log.Warn(this, builder.ToString());
                }
            }

            // Only a rise is sent, so the bar never moves back and repeated equal values cause no
            // notification.
            if (this.LastProgressValue < adjustedProgressValue)
                this.UpdateProgress(adjustedProgressValue);
        }

        public void UpdateProgress(int progressValue)
        {
            // A negative value fails the contract check; the cast to uint below relies on that.
            DbC.Require(this, progressValue >= 0, "Progress is negative");
            DbC.Require(this, progressValue <= int.MaxValue, "Progress is too big");

            uint newValue = (uint)progressValue;

            // Values above 100 are clamped before being stored and sent, e.g. 130 becomes 100.
            uint progressValueToNotify = Math.Min(newValue, 100);

            this.LastProgressValue = progressValueToNotify;

            ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService.OneClickPrintProgressInformation prorgressUpdate = new ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService.OneClickPrintProgressInformation(ProgressMessage, progressValueToNotify);
            // Sent on every call, including calls with an unchanged value.
            client.ProgressNotification(catalogHandle, prorgressUpdate);
        }

        public void Dump()
        {
        }

        /// <summary>
        /// Builds the warning text: a summary line with both totals and their formulas, then each
        /// set sorted by name through SortedList, and for non-printable items their report counts.
        /// </summary>
        string BuildDumpContent()
        {
            SortedList paramsSingle = new SortedList();
            SortedList params2 = new SortedList();
            SortedList params3 = new SortedList();
            SortedList params4 = new SortedList();
            int notPrintableReadsCounter = 0;
            foreach (string item in parametersAsSingle.Keys)
            {
                paramsSingle.Add(item, null);
            }

            foreach (string item in arrays.Keys)
            {
                params2.Add(item, null);
            }

            foreach (string item in parametersAsArrayItem.Keys)
            {
                params3.Add(item, null);
            }

            foreach (string item in notPrintable.Keys)
            {
                params4.Add(item, notPrintable[item]);
                // Adds up all reports of non-printable items for the section header.
                notPrintableReadsCounter += (int)notPrintable[item];
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("_MaxParametersCount {0}, Parameters as single {1}, arrays {2}, array items {3}, total read ({1}+{3})={4}, total expected ({0}-{2}+{3})={5},  duplicate reads {6}", maxParametersCount, parametersAsSingle.Count, arrays.Count, parametersAsArrayItem.Count, parametersAsSingle.Count + parametersAsArrayItem.Count, maxParametersCount - arrays.Count + parametersAsArrayItem.Count, this.duplicateReads);

            sb.AppendFormat("{0}======== single parameters {1} ======== ", Environment.NewLine, parametersAsSingle.Count);
            {
                int i = 0;
                foreach (string item in paramsSingle.Keys)
                {
                    i++;
                    sb.Append(Environment.NewLine);
                    sb.Append(i.ToString().PadLeft(4));
                    sb.Append("  ");
                    sb.Append(item);
                }
            }

            sb.AppendFormat("{0}======== arrays {1} ======== ", Environment.NewLine, arrays.Count);
            {
                int i = 0;
                foreach (string item in params2.Keys)
                {
                    i++;
                    sb.Append(Environment.NewLine);
                    sb.Append(i.ToString().PadLeft(4));
                    sb.Append("  ");
                    sb.Append(item);
                }
            }

            sb.AppendFormat("{0}========  array items {1} ======== ", Environment.NewLine, parametersAsArrayItem.Count);
            {
                int i = 0;
                foreach (string item in params3.Keys)
                {
                    i++;
                    sb.Append(Environment.NewLine);
                    sb.Append(i.ToString().PadLeft(4));
                    sb.Append("  ");
                    sb.Append(item);
                }
            }

            sb.Append(Environment.NewLine);
            sb.AppendFormat("========  not printable items {0}, reads {1} ======== ", params4.Count, notPrintableReadsCounter);
            {
                int i = 0;
                foreach (string item in params4.Keys)
                {
                    i++;
                    sb.Append(Environment.NewLine);
                    sb.Append(i.ToString().PadLeft(4));
                    sb.Append("  ");
                    sb.Append(((int)params4[item]).ToString().PadLeft(4));
                    sb.Append(" reads ");
                    sb.Append(item);
                }
            }

            return sb.ToString();
        }        
    }
}
