/*
 * Builds a document-level print catalog from the catalogs of the configured submodules, and
 * forwards configuration, reset and close requests from the catalog client to those submodules.
 * Long actions run as resumable sequences. A public entry method registers a proxy with
 * CoRoutine.ExecuteSequence, and the proxy unpacks SequenceParameters. The implementation runs
 * until it must wait, then pushes its locals onto the SequenceContext and returns; on the next
 * call it restores them according to ExecutionPosition. Submodule notifications reach waiting
 * sequences through the waitForCatalogChanged and waitForStatusChanged fields, which
 * InitializePrintCatalogChanged and InitializeStatusChanged clear before resuming the sequence.
 * Catalog state is kept in moduleLifetimeManager.PrintCatalogManager, and
 * InitializeApplicationServer must run before Sequence_Initialize or Sequence_ProcessClose.
 */
#region using

using System;
using System.Collections;
using System.Xml.Schema;

using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Localization;
using CoDIA.Infrastructure.Logging;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;
using SanfordStateMachine;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;
using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

using CoDIA.Services.Infrastructure.Base.ServiceProvider;
using CoDIA.Services.Infrastructure.Base.ServiceConsumer;
using CoDIA.Services.Infrastructure.Base.Proxy;
using CoDIA.Services.Infrastructure.Base.Exceptions;

using CoDIA.Services.Infrastructure.ApplicationService;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services;

using CoDIA.BasicDataTypes.AbstractBasicDataTypes;

using CoDIA.Services.AbstractService;
using CoDIA.Services.AbstractProxy;
using CoDIA.Services.Implementation.Clients.Infrastructure.Base.ServiceProviderClientData;
using System.Xml.Serialization;
using System.Collections.Generic;

#endregion using

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.InitializationStateMachine
{
	#region
	/// <summary>
	/// State machine to synchronize catalog of own print items with the print items
	/// of submodules. 
	/// </summary>
	public partial class InitializationStateMachineActionLayer
	{
		#region PrintCatalogChanged

		/// <summary>
		/// Initializes a notification about a new catalog
		/// </summary>
		/// <param name="args">args[0]:SignalContainer with signalIdentifier as new module id</param>
		/// <returns>true to continue sending notifications, false if the notification is done</returns>
		public bool InitializePrintCatalogChanged(object[] args)
		{
			// The result stays true unless this signal completes a pending catalog wait.
			bool result = true;

			SignalContainer signal = this.GetSignalContainer(args);

			// A null field means no sequence is waiting, so the method returns true without
			// touching the signal further.
			if (this.waitForCatalogChanged != null)
			{
				// Only a notification from the module that Sequence_WaitForFirstCatalog registered
				// resumes that sequence. For example, while waiting on module 1, a signal with
				// identifier 0 leaves result true and the wait in place.
				if (signal.SignalIdentifier == this.waitForCatalogChanged.ModuleId)
				{
					// The request id is read before the field is cleared, because the field is the
					// only place it is kept.
					int requestId = this.waitForCatalogChanged.RequestId;

					result = false;
					// The wait is cleared before resuming, so a repeated notification from the
					// same module cannot resume the finished wait a second time.
					this.waitForCatalogChanged = null;

					// Resumes the waiting sequence with a success code and the signal arguments.
					// Sequence_WaitForFirstCatalog reads these as two ResponseParameters, with the
					// catalog at index 1.
					CoRoutine.ContinueSequence(requestId, CoDIAException.Success, signal.Arguments);
				}
			}

			return result;
		}


		#endregion PrintCatalogChanged

		#region StatusChanged

		/// <summary>
		/// Initializes a notification about a new status
		/// </summary>
		/// <param name="args">args[0]:SignalContainer with signalIdentifier as new module id</param>
		/// <returns>true to continue sending notifications, false if the notification is done</returns>
		public bool InitializeStatusChanged(object[] args)
		{
			// The result stays true unless this signal completes a pending status wait.
			bool result = true;

			SignalContainer signal = this.GetSignalContainer(args);

			// A null field means no sequence is waiting, so nothing is resumed and true is
			// returned.
			if (this.waitForStatusChanged != null)
			{
				// Only a status notification from the module registered by
				// Sequence_WaitUntilCatalogIsInitialized matches; notifications from other modules
				// leave the wait in place.
				if (signal.SignalIdentifier == this.waitForStatusChanged.ModuleId)
				{
					int requestId = this.waitForStatusChanged.RequestId;

					result = false;
					// The field is cleared before ContinueSequence. The resumed loop in
					// Sequence_WaitUntilCatalogIsInitialized may register a fresh wait for the
					// next status, and that wait must not be wiped out afterwards.
					this.waitForStatusChanged = null;

					// Hands the signal arguments to the waiting sequence, which expects two
					// entries with the status at index 1.
					CoRoutine.ContinueSequence(requestId, CoDIAException.Success, signal.Arguments);
				}
			}

			return result;
		}

		#endregion StatusChanged

		#region ApplyConfiguration

		/// <summary>
		/// Synchronizes the configuration in submodules.
		/// </summary>
		/// <param name="args">args[0]:SignalContainer with 
		/// signalIdentifier;
		/// arguments[1]:print item which shall be changed;
		/// arguments[2]:new configuration.</param>
		public void Sequence_ApplyConfiguration(SequenceContext context, object[] entryActionParameters)
		{
			// A null context starts a fresh sequence with its own SequenceContext.
			if (context == null)
			{
				context = new SequenceContext();
			}

			// A context whose sequence has finished is disposed and cannot be run again.
			if (context.IsDisposed())
			{
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}

			// CoRoutine calls the proxy on the first start and on every resume, so the proxy must
			// be registered before ExecuteSequence.
			context.ContextInformation.SequenceFunction = this.Sequence_ApplyConfiguration_Proxy_bc066740;

			// The entry arguments are wrapped in one more array so the whole object[] travels as
			// SequenceParameters[0].
			CoRoutine.ExecuteSequence(context, new object[] { entryActionParameters });
		}

		/// <summary>
		/// This is the generated proxy method
		/// </summary>
		[SequenceImplementationFound()]
		[SynchronousExecutionAllowed()]
		private void Sequence_ApplyConfiguration_Proxy_bc066740(SequenceContext context)
		{
			// Unwraps the single array stored by Sequence_ApplyConfiguration. The implementation
			// writes the same array back before it suspends, so this cast also holds on resume.
			this.Sequence_ApplyConfiguration_Impl_bc066740(context, (object[])context.SequenceParameters[0]);
		}

		/// <summary>
		/// Synchronizes the configuration in submodules.
		/// </summary>
		/// <param name="args">args[0]:SignalContainer with 
		/// signalIdentifier;
		/// arguments[1]:print item which shall be changed;
		/// arguments[2]:new configuration.</param>
		[SynchronousExecutionAllowed()]
		private void Sequence_ApplyConfiguration_Impl_bc066740(SequenceContext context, object[] entryActionParameters)
		{
			// Position 0 is a fresh start, positive positions are the resume points given to
			// WaitForResponse, and a negative position is rejected.
			if (context.ExecutionPosition < 0)
			{
				throw new ExecutionNotStartedException();
			}
			context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
			// Every local is declared with its default so that one fixed set can be restored on
			// resume and pushed on suspend.
			SignalContainer signal = default(SignalContainer);
			OneClickPrintCatalogProvidedService catalogClient = default(OneClickPrintCatalogProvidedService);
			PrintItemIdentifier printItemId = default(PrintItemIdentifier);
			OneClickPrintConfiguration config = default(OneClickPrintConfiguration);
			int module = default(int);
			CoDIAException result = default(CoDIAException);
			bool emptyIdentifier = default(bool);
			OneClickPrintCatalogService.OneClickPrintItem rootItem = default(OneClickPrintCatalogService.OneClickPrintItem);
			OneClickPrintConfiguration newConfig = default(OneClickPrintConfiguration);
			OneClickPrintConfiguration oldConfig = default(OneClickPrintConfiguration);
			int childModule = default(int);
			OneClickPrintCatalogService.OneClickPrintItem childItem = default(OneClickPrintCatalogService.OneClickPrintItem);
			OneClickPrintConfiguration childConfiguration = default(OneClickPrintConfiguration);
			bool changedHasColors = default(bool);
			bool changedIsSelected = default(bool);
			bool changedPageOrientation = default(bool);
			bool isSuccessful = default(bool);
			bool isInvalid_isSelected = default(bool);
			OneClickPrintCatalogService.OneClickPrintItem rootItem1 = default(OneClickPrintCatalogService.OneClickPrintItem);
			OneClickPrintConfiguration rootConfig = default(OneClickPrintConfiguration);
			bool rootIsSelected = default(bool);
			bool wasSelected = default(bool);
			// Locals are popped in exact reverse order of the pushes at the end of the method.
			// Adding or removing a local means changing both lists at mirrored positions, or casts
			// fail and values land in the wrong variables.
			if (context.ExecutionPosition != 0)
			{
				wasSelected = (bool)context.PopObject();
				rootIsSelected = (bool)context.PopObject();
				rootConfig = (OneClickPrintConfiguration)context.PopObject();
				rootItem1 = (OneClickPrintCatalogService.OneClickPrintItem)context.PopObject();
				isInvalid_isSelected = (bool)context.PopObject();
				isSuccessful = (bool)context.PopObject();
				changedPageOrientation = (bool)context.PopObject();
				changedIsSelected = (bool)context.PopObject();
				changedHasColors = (bool)context.PopObject();
				childConfiguration = (OneClickPrintConfiguration)context.PopObject();
				childItem = (OneClickPrintCatalogService.OneClickPrintItem)context.PopObject();
				childModule = (int)context.PopObject();
				oldConfig = (OneClickPrintConfiguration)context.PopObject();
				newConfig = (OneClickPrintConfiguration)context.PopObject();
				rootItem = (OneClickPrintCatalogService.OneClickPrintItem)context.PopObject();
				emptyIdentifier = (bool)context.PopObject();
				result = (CoDIAException)context.PopObject();
				module = (int)context.PopObject();
				config = (OneClickPrintConfiguration)context.PopObject();
				printItemId = (PrintItemIdentifier)context.PopObject();
				catalogClient = (OneClickPrintCatalogProvidedService)context.PopObject();
				signal = (SignalContainer)context.PopObject();
			}
			// The resume points are 1, while waiting for a child sequence of the root loop, and 2,
			// while waiting for the single-module child. Any higher position means the sequence
			// already ran to its end.
			if (context.ExecutionPosition > 2)
			{
				throw new ExecutionFinishedException();
			}
			int resumePosition = context.ExecutionPosition;
			bool suspended = false;
			if (resumePosition == 0)
			{
				// Sender must be a catalog service and Arguments must hold exactly three entries:
				// the item id at index 1 and the configuration at index 2. Index 0 is not read.
				signal = this.GetSignalContainer(entryActionParameters);
				DbC.RequireParameterNotNull(this, signal.Sender);
				catalogClient = signal.Sender as OneClickPrintCatalogProvidedService;
				DbC.RequireParameterNotNull(this, catalogClient);
				DbC.RequireParameterNotNull(this, signal.Arguments);
				DbC.Require(this, signal.Arguments.Length == 3, "3 Arguments in a ApplyConfigurationRequest signal expected.");
				printItemId = signal.Arguments[1] as PrintItemIdentifier;
				config = signal.Arguments[2] as OneClickPrintConfiguration;
				DbC.RequireParameterNotNull(this, new object[] { printItemId, config });
				// The code treats -1 as a request for the document root, which fans out to all
				// children below. It treats -2 as an unknown item, and any other value as the
				// owning module index.
				module = this.moduleLifetimeManager.PrintCatalogManager.FindModuleFor(printItemId);
				result = CoDIAException.Success;
				// The flag is saved across suspensions so a resumed call takes the same branch as
				// the first pass.
				emptyIdentifier = module == -1;
			}
			if (emptyIdentifier)
			{
				if (resumePosition == 0)
				{
					// The document root is the first item of the catalog's RootPrintItem array.
					rootItem = this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0];
					// The new root configuration is a copy of the request that keeps the root's
					// current IsEnabled and IsPrintable, so a request cannot change those two.
					// oldConfig keeps the previous configuration object for the comparisons below.
					newConfig = config.Clone() as OneClickPrintConfiguration;
					oldConfig = rootItem.Configuration;
					newConfig.IsEnabled = rootItem.Configuration.IsEnabled;
					newConfig.IsPrintable = rootItem.Configuration.IsPrintable;
					this.SetNewRootConfiguration(newConfig);
					// childModule is both the index into the root's children and the module number
					// passed to the child sequence, so child i is sent to module i.
					childModule = 0;
				}
				// On resume at position 1 the loop is entered once more without checking the
				// bound, so the pending child's result is collected before childModule advances.
				while (resumePosition == 1 || childModule < rootItem.Children.Length)
				{
					if (resumePosition == 0)
					{
						childItem = rootItem.Children[childModule];
						// Each child starts from a clone of its own configuration, and only
						// settings that differ between the old and new root configuration are
						// overwritten. For example, if only HasColors went from false to true,
						// every child gets HasColors true but keeps its own IsSelected and page
						// orientation.
						childConfiguration = childItem.Configuration.Clone() as OneClickPrintConfiguration;
						changedHasColors = !oldConfig.HasColors.Equals(newConfig.HasColors);
						if (changedHasColors)
						{
							childConfiguration.HasColors = config.HasColors;
						}
						changedIsSelected = !oldConfig.IsSelected.Equals(newConfig.IsSelected);
						if (changedIsSelected)
						{
							childConfiguration.IsSelected = config.IsSelected;
						}
						changedPageOrientation = !oldConfig.PrintPageOrientation.Equals(newConfig.PrintPageOrientation);
						if (changedPageOrientation)
						{
							childConfiguration.PrintPageOrientation = config.PrintPageOrientation;
						}
						// Runs the single-module overload as a child sequence, with the cloned
						// child configuration as the value to apply.
						this.Sequence_ApplyConfiguration(context.NewChild(), childModule, childItem.PrintItemId, childConfiguration);
						context.Yield();
						// True means the child has not finished, so state is saved and the method
						// returns; it resumes at position 1. False means the child's result is
						// already available and is read inline below.
						if (context.WaitForResponse(1))
						{
							suspended = true;
							break;
						}
						context.BreakAfterYield = true;
					}
					// Cleared so that later iterations take the path that sends the next child
					// request.
					resumePosition = 0;
					// A failing child does not stop the loop, and result keeps the code of the
					// last failing child. For example, if children 0 and 2 fail, child 2's code is
					// the answer.
					isSuccessful = context.ExecutionResult.Result.IsSuccessful();
					if (!isSuccessful)
					{
						result = context.ExecutionResult.Result.ResponseCode;
					}
					childModule++;
				}
			}
			else
			{
				if (resumePosition == 0)
				{
					// -2 means no module owns the item. No request is sent, and the answer is an
					// InvalidConfigurationException.
					isInvalid_isSelected = module == -2;
				}
				if (isInvalid_isSelected)
				{
					result = new InvalidConfigurationException("Unknown item");
				}
				else
				{
					if (resumePosition == 0)
					{
						// Forwards the unchanged request to the owning module as a child sequence;
						// if it has not finished, the method resumes at position 2.
						this.Sequence_ApplyConfiguration(context.NewChild(), module, printItemId, config);
						context.Yield();
						suspended = context.WaitForResponse(2);
						if (!suspended)
						{
							context.BreakAfterYield = true;
						}
					}
					if (!suspended)
					{
						// The child's sequence result becomes the answer: Success, or an
						// InvalidConfigurationException wrapping the module's error.
						result = context.ExecutionResult.Result.ResponseCode;
						rootIsSelected = config.IsSelected;
						// Selecting any item also selects the document root if it was not
						// selected. The root's own configuration object is changed and passed to
						// SetNewRootConfiguration, which notifies the client.
						if (rootIsSelected)
						{
							rootItem1 = this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0];
							wasSelected = rootItem1.Configuration.IsSelected;
							if (!wasSelected)
							{
								rootConfig = rootItem1.Configuration;
								rootConfig.IsSelected = true;
								this.SetNewRootConfiguration(rootConfig);
							}
						}
					}
				}
			}
			// Push order must mirror the pop order at the start of the method. The entry arguments
			// are stored back so the proxy can pass them in again on resume.
			if (suspended)
			{
				context.PushObject(signal);
				context.PushObject(catalogClient);
				context.PushObject(printItemId);
				context.PushObject(config);
				context.PushObject(module);
				context.PushObject(result);
				context.PushObject(emptyIdentifier);
				context.PushObject(rootItem);
				context.PushObject(newConfig);
				context.PushObject(oldConfig);
				context.PushObject(childModule);
				context.PushObject(childItem);
				context.PushObject(childConfiguration);
				context.PushObject(changedHasColors);
				context.PushObject(changedIsSelected);
				context.PushObject(changedPageOrientation);
				context.PushObject(isSuccessful);
				context.PushObject(isInvalid_isSelected);
				context.PushObject(rootItem1);
				context.PushObject(rootConfig);
				context.PushObject(rootIsSelected);
				context.PushObject(wasSelected);
				context.SequenceParameters[0] = entryActionParameters;
				return;
			}
			// Reached only once all work is done. The answer goes to the state machine connector's
			// catalog client under the request's signal identifier, and the
			// InitializationStateMachine then receives the ApplyConfiguration response signal.
			this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.ApplyConfigurationResponse(signal.SignalIdentifier, result);
			this.moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, 0, this, StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ApplyConfiguration.Response);
			// Marking the context finished last means a further call throws
			// ExecutionFinishedException instead of repeating the response.
			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}

        #endregion ApplyConfiguration

		#region ResetStatus

		/// <summary>
		/// Resets the status of the print item, a new catalog is sent to the
		/// catalog consumer after the handling of the request
		/// </summary>
		/// <param name="args">args[0]:SignalContainer with 
		/// signalIdentifier;
		/// arguments[1]:print item identifier.</param>
		public void Sequence_ResetStatus(SequenceContext context, object[] entryActionParameters)
		{
			// A null context starts a fresh sequence with its own SequenceContext.
			if (context == null)
			{
				context = new SequenceContext();
			}

			// A disposed context belongs to a finished run and cannot be reused.
			if (context.IsDisposed())
			{
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}

			// Registers the proxy that CoRoutine calls on start and on the resume at position 1.
			context.ContextInformation.SequenceFunction = this.Sequence_ResetStatus_Proxy_1c91100d;

			CoRoutine.ExecuteSequence(context, new object[] { entryActionParameters });
		}

		/// <summary>
		/// This is the generated proxy method
		/// </summary>
		[SequenceImplementationFound()]
		[SynchronousExecutionAllowed()]
		private void Sequence_ResetStatus_Proxy_1c91100d(SequenceContext context)
		{
			// Unwraps the entry-argument array that the implementation writes back to
			// SequenceParameters[0] before suspending.
			this.Sequence_ResetStatus_Impl_1c91100d(context, (object[])context.SequenceParameters[0]);
		}

		/// <summary>
		/// Resets the status of the print item, a new catalog is sent to the
		/// catalog consumer after the handling of the request
		/// </summary>
		/// <param name="args">args[0]:SignalContainer with 
		/// signalIdentifier;
		/// arguments[1]:print item identifier.</param>
		[SynchronousExecutionAllowed()]
		private void Sequence_ResetStatus_Impl_1c91100d(SequenceContext context, object[] entryActionParameters)
		{
			// A negative position means the sequence was never started and is rejected.
			if (context.ExecutionPosition < 0)
			{
				throw new ExecutionNotStartedException();
			}
			context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
			SignalContainer signal = default(SignalContainer);
			OneClickPrintCatalogProvidedService catalogClient = default(OneClickPrintCatalogProvidedService);
			PrintItemIdentifier printItemId = default(PrintItemIdentifier);
			int module = default(int);
			bool noItem = default(bool);
			bool invalidIdentifier = default(bool);
			bool isSuccessful = default(bool);
			// Restores the locals in reverse order of the pushes made before suspending; both
			// lists must change together.
			if (context.ExecutionPosition != 0)
			{
				isSuccessful = (bool)context.PopObject();
				invalidIdentifier = (bool)context.PopObject();
				noItem = (bool)context.PopObject();
				module = (int)context.PopObject();
				printItemId = (PrintItemIdentifier)context.PopObject();
				catalogClient = (OneClickPrintCatalogProvidedService)context.PopObject();
				signal = (SignalContainer)context.PopObject();
			}
			// Position 1 is the only resume point, so any other position runs the request part.
			// Positions above 1 mean the sequence is done.
			if (context.ExecutionPosition != 1)
			{
				if (context.ExecutionPosition > 1)
				{
					throw new ExecutionFinishedException();
				}
				signal = this.GetSignalContainer(entryActionParameters);
				// The request needs a catalog service as sender and exactly two arguments, with
				// the item id at index 1.
				DbC.RequireParameterNotNull(this, signal.Sender);
				catalogClient = signal.Sender as OneClickPrintCatalogProvidedService;
				DbC.RequireParameterNotNull(this, catalogClient);
				DbC.RequireParameterNotNull(this, signal.Arguments);
				DbC.Require(this, signal.Arguments.Length == 2, "2 Arguments in a ResetStatusRequest signal expected.");
				printItemId = signal.Arguments[1] as PrintItemIdentifier;
				DbC.RequireParameterNotNull(this, printItemId);
				module = this.moduleLifetimeManager.PrintCatalogManager.FindModuleFor(printItemId);
				// With -1 no module is asked; the item's status is set to Printable in the local
				// PrintCatalogManager.
				noItem = module == -1;
				if (noItem)
				{
					this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(printItemId, OneClickPrintCatalogService.PrintStatus.Printable);
				}
				else
				{
					// -2 marks an item that no module knows, which ends in DbC.Fail.
					invalidIdentifier = module == -2;
					if (invalidIdentifier)
					{
						DbC.Fail(this, "Unknown print item is requested for ResetStatus.");
					}
					else
					{
						// Otherwise the reset goes to the owning module, using this sequence's
						// request identifier and that module's catalog handle. The module's answer
						// resumes the sequence at position 1.
						this.moduleLifetimeManager.OneClickPrintCatalogRequiredService[module].Server.ResetStatusRequest(context.RequestIdentifier, this.moduleLifetimeManager.OneClickPrintCatalogRequiredService[module].OneClickPrintCatalogHandle, printItemId);
						context.Yield();
						if (context.WaitForResponse(1))
						{
							context.PushObject(signal);
							context.PushObject(catalogClient);
							context.PushObject(printItemId);
							context.PushObject(module);
							context.PushObject(noItem);
							context.PushObject(invalidIdentifier);
							context.PushObject(isSuccessful);
							context.SequenceParameters[0] = entryActionParameters;
							return;
						}
						context.BreakAfterYield = true;
					}
				}
			}
			// Only the forwarded case has a module response to inspect.
			if (!noItem && !invalidIdentifier)
			{
				// The flag holds the negated success of the module response, so the branch below
				// runs when the module reported an error, logs it and ends in DbC.Fail.
				isSuccessful = !context.ExecutionResult.Result.IsSuccessful();
				if (isSuccessful)
				{
					Log.Error(this, "Reset status from print item in module " + module.ToString() + " succeeded.", context.ExecutionResult.Result.ResponseCode);
					DbC.Fail(this, "Cannot reset the status of a print item in module " + module.ToString());
				}
			}
			// The client receives Success here; a module error is reported only through the log
			// and DbC.Fail above.
			this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.ResetStatusResponse(signal.SignalIdentifier, CoDIAException.Success);
			this.moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, 0, this, StateMachineSignals.EventID.Signals.OneClickPrintCatalog.ResetStatus.Response);
			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}

        #endregion ResetStatus

		#region Initialize

		/// <summary>
		/// Establishes connections to submodules and gets the complete inside catalog before sending the complete
		/// initial state of documentation is sent to the client.
		/// </summary>
		public void Sequence_Initialize(SequenceContext context, object[] entryActionParameters)
		{
			// A null context starts a fresh top-level initialization.
			if (context == null)
			{
				context = new SequenceContext();
			}

			// A disposed context belongs to a run that already finished.
			if (context.IsDisposed())
			{
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}

			// The proxy is what CoRoutine calls on the first start and on each of the six resume
			// points.
			context.ContextInformation.SequenceFunction = this.Sequence_Initialize_Proxy_b2414174;

			CoRoutine.ExecuteSequence(context, new object[] { entryActionParameters });
		}

		/// <summary>
		/// This is the generated proxy method
		/// </summary>
		[SequenceImplementationFound()]
		[SynchronousExecutionAllowed()]
		private void Sequence_Initialize_Proxy_b2414174(SequenceContext context)
		{
			// Unwraps the single entry-argument array stored in SequenceParameters[0].
			this.Sequence_Initialize_Impl_b2414174(context, (object[])context.SequenceParameters[0]);
		}

		/// <summary>
		/// Establishes connections to submodules and gets the complete inside catalog before sending the complete
		/// initial state of documentation is sent to the client.
		/// </summary>
		[SynchronousExecutionAllowed()]
		private void Sequence_Initialize_Impl_b2414174(SequenceContext context, object[] entryActionParameters)
		{
			// A negative position means the sequence was never started and is rejected.
			if (context.ExecutionPosition < 0)
			{
				throw new ExecutionNotStartedException();
			}
			context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
			// Every local is declared with its default so the same set can be pushed on suspend
			// and restored on resume.
			CoDIAException result = default(CoDIAException);
			SignalContainer signal = default(SignalContainer);
			OneClickPrintCatalogService.OneClickPrintItem[] entryItems = default(OneClickPrintCatalogService.OneClickPrintItem[]);
			OneClickPrintCatalogService.OneClickPrintItem root = default(OneClickPrintCatalogService.OneClickPrintItem);
			int count = default(int);
			int index = default(int);
			string portAlias = default(string);
			OpenPortResponse response = default(OpenPortResponse);
			bool responseSuccessful = default(bool);
			GetServiceResponse serviceResponse = default(GetServiceResponse);
			bool serviceResultSuccessful = default(bool);
			IOneClickPrintServer ocpServer = default(IOneClickPrintServer);
			bool serviceResultSuccessful1 = default(bool);
			IOneClickPrintCatalogServer ocpCatalogServer = default(IOneClickPrintCatalogServer);
			bool hasResult = default(bool);
			// Pops in reverse of the push order at the end; both lists must be kept mirrored.
			if (context.ExecutionPosition != 0)
			{
				hasResult = (bool)context.PopObject();
				ocpCatalogServer = (IOneClickPrintCatalogServer)context.PopObject();
				serviceResultSuccessful1 = (bool)context.PopObject();
				ocpServer = (IOneClickPrintServer)context.PopObject();
				serviceResultSuccessful = (bool)context.PopObject();
				serviceResponse = (GetServiceResponse)context.PopObject();
				responseSuccessful = (bool)context.PopObject();
				response = (OpenPortResponse)context.PopObject();
				portAlias = (string)context.PopObject();
				index = (int)context.PopObject();
				count = (int)context.PopObject();
				root = (OneClickPrintCatalogService.OneClickPrintItem)context.PopObject();
				entryItems = (OneClickPrintCatalogService.OneClickPrintItem[])context.PopObject();
				signal = (SignalContainer)context.PopObject();
				result = (CoDIAException)context.PopObject();
			}
			// The resume points are 1 (open port), 2 (print server), 3 (catalog server), 4 (open
			// catalog), 5 (first catalog) and 6 (catalog initialized). Anything higher means the
			// sequence already finished.
			if (context.ExecutionPosition > 6)
			{
				throw new ExecutionFinishedException();
			}
			int resumePosition = context.ExecutionPosition;
			bool suspended = false;
			if (resumePosition == 0)
			{
				// result starts as Success and collects errors from every entry, since it is never
				// reset inside the loop.
				result = CoDIAException.Success;
				signal = this.GetSignalContainer(entryActionParameters);
				// Progress counts one action before the loop, three per entry, and one at the end.
				// The three per entry are after the entry's status notification, after the port
				// and service setup, and at the end of the entry. With 2 entries that is 2*3+2 = 8
				// actions.
				this.moduleLifetimeManager.ProgressManager.InitalizeActions((configurationManager.EntriesCount * 3) + 2);
				entryItems = new OneClickPrintCatalogService.OneClickPrintItem[configurationManager.EntriesCount];
				for (count = 0; count < configurationManager.EntriesCount; count++)
				{
					// One placeholder item per configured entry, labelled from
					// configurationManager, with the default configuration and no children.
					entryItems[count] = new OneClickPrintCatalogService.OneClickPrintItem(configurationManager[count].Label, configurationManager[count].Help, this.moduleLifetimeManager.PrintCatalogManager.DefaultConfiguration, null);
				}
				// The document root holds all entry items as children and uses the root
				// configuration.
				root = new OneClickPrintCatalogService.OneClickPrintItem(new LocalizedString("OneClickPrint.Manager", "Label.DocumentRoot", "6909cba1-0409-43ca-8076-7758b502f96f", "Documentation", "This label is shown as root print item in the tree"), new LocalizedString(), this.moduleLifetimeManager.PrintCatalogManager.RootConfiguration, entryItems);
				this.moduleLifetimeManager.PrintCatalogManager.InitializeFirstCatalog(new OneClickPrintCatalogService.OneClickPrintCatalog(new OneClickPrintCatalogService.OneClickPrintItem[] { root }));
				// The client first receives the whole catalog. It then gets NotInitialized for
				// every item, and after that AsksFatherForEnorcedStatus for the root.
				this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.PrintCatalogChangedNotification((OneClickPrintCatalogService.OneClickPrintCatalogHandle)this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle, this.moduleLifetimeManager.PrintCatalogManager.Catalog.Clone() as OneClickPrintCatalogService.OneClickPrintCatalog);
				SendInitialStatusChangedNotification(root);
				this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.StatusChangedNotification((OneClickPrintCatalogService.OneClickPrintCatalogHandle)this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle, new OneClickPrintCatalogService.OneClickPrintStatus(root.PrintItemId, OneClickPrintCatalogService.PrintStatus.AsksFatherForEnorcedStatus));
				this.moduleLifetimeManager.ProgressManager.ActionFinished();
				// Checked after the catalog is published and before the first OpenPortRequest;
				// InitializeApplicationServer must have run.
				DbC.Require(this, applicationServer != null, "ApplicationServer is not yet initialized!");
				index = 0;
			}
			// One pass per configured entry. A nonzero resumePosition forces re-entry to finish
			// the suspended entry, whose index was restored from the context.
			while (resumePosition != 0 || index < configurationManager.EntriesCount)
			{
				// Parts that were already executed before the sequence was suspended are skipped on resumption.
				if (resumePosition == 0)
				{
					// Marks the entry item as waiting on its parent before its module is
					// connected.
					this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.StatusChangedNotification((OneClickPrintCatalogService.OneClickPrintCatalogHandle)this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle, new OneClickPrintCatalogService.OneClickPrintStatus(root.Children[index].PrintItemId, OneClickPrintCatalogService.PrintStatus.AsksFatherForEnorcedStatus));
					this.moduleLifetimeManager.ProgressManager.ActionFinished();
					this.moduleLifetimeManager.ProgressManager.OneClickPrintProgressNotification(new OneClickPrintProgressInformation(new LocalizedString("OneClickPrint.Manager", "Label.ModuleStatusInitialization", "d5344910-d8a2-4bd5-90f0-7daa63d0b50c", "Initialization - {0}", "progress information", root.Children[index].Name), 25));
					// The entry's port alias names the submodule port to open; the response
					// resumes at position 1.
					portAlias = configurationManager[index].PortAliasName;
					this.applicationServer.OpenPortRequest(context.RequestIdentifier, "OneClickPrint.Manager", portAlias);
					context.Yield();
					if (context.WaitForResponse(1))
					{
						suspended = true;
						break;
					}
					context.BreakAfterYield = true;
				}
				// Positions 1 to 3 cover port and service setup. The nested position checks skip
				// steps already done before the suspension.
				if (resumePosition <= 3)
				{
					if (resumePosition <= 1)
					{
						// A missing or wrongly typed OpenPortResponse fails the DbC check.
						response = context.ExecutionResult.Result as OpenPortResponse;
						DbC.RequireParameterNotNull(this, response);
						responseSuccessful = response.IsSuccessful();
					}
					if (responseSuccessful)
					{
						if (resumePosition <= 1)
						{
							// Both required services of the entry share the port id. The print
							// server is requested first and the catalog server second, each
							// passing its required service.
							this.moduleLifetimeManager.OneClickPrintRequiredService[index].SetPortId(response.PortId);
							this.moduleLifetimeManager.OneClickPrintCatalogRequiredService[index].SetPortId(response.PortId);
							this.applicationServer.GetServiceRequest(context.RequestIdentifier, response.PortId, "OneClickPrint.Manager", portAlias, typeof(IOneClickPrintServer), moduleLifetimeManager.OneClickPrintRequiredService[index]);
							context.Yield();
							if (context.WaitForResponse(2))
							{
								suspended = true;
								break;
							}
							context.BreakAfterYield = true;
						}
						if (resumePosition <= 2)
						{
							serviceResponse = context.ExecutionResult.Result as GetServiceResponse;
							// A failed print-server request is logged and recorded in result, but
							// the catalog-server request below is still sent.
							serviceResultSuccessful = serviceResponse.IsSuccessful();
							if (serviceResultSuccessful)
							{
								ocpServer = serviceResponse.ServiceServer as IOneClickPrintServer;
								DbC.RequireParameterNotNull(this, ocpServer);
								this.moduleLifetimeManager.OneClickPrintRequiredService[index].InitializeOneClickPrintServer(ocpServer);
							}
							else
							{
								Log.Error(this, "Get IOneClickPrintServer failed.", serviceResponse.ResponseCode);
								result = serviceResponse.ResponseCode;
							}
							// Issued after the print-server step whatever its outcome; the
							// response resumes at position 3.
							this.applicationServer.GetServiceRequest(context.RequestIdentifier, response.PortId, "OneClickPrint.Manager", portAlias, typeof(IOneClickPrintCatalogServer), moduleLifetimeManager.OneClickPrintCatalogRequiredService[index]);
							context.Yield();
							if (context.WaitForResponse(3))
							{
								suspended = true;
								break;
							}
							context.BreakAfterYield = true;
						}
						serviceResponse = context.ExecutionResult.Result as GetServiceResponse;
						serviceResultSuccessful1 = serviceResponse.IsSuccessful();
						if (serviceResultSuccessful1)
						{
							ocpCatalogServer = serviceResponse.ServiceServer as IOneClickPrintCatalogServer;
							DbC.RequireParameterNotNull(this, ocpCatalogServer);
							this.moduleLifetimeManager.OneClickPrintCatalogRequiredService[index].InitializeOneClickPrintCatalogServer(ocpCatalogServer);
						}
						else
						{
							Log.Error(this, "Get IOneClickPrintCatalogServer failed.", serviceResponse.ResponseCode);
							result = serviceResponse.ResponseCode;
						}
					}
					else
					{
						// If the port cannot be opened, no services are requested and the error is
						// recorded.
						Log.Error(this, "Cannot open port " + portAlias, response.ResponseCode);
						result = response.ResponseCode;
					}
					this.moduleLifetimeManager.ProgressManager.ActionFinished();
					this.moduleLifetimeManager.ProgressManager.OneClickPrintProgressNotification(new OneClickPrintProgressInformation(new LocalizedString("OneClickPrint.Manager", "Label.ModuleStatusInitialization", "2539749a-63f6-401c-a9b8-df3c0efd643e", "Initialization - {0}", "Progress information", root.Children[index].Name), 50));
					// Because result is not reset per entry, once any entry has stored an error,
					// hasResult stays false for it and for every later entry. Their catalogs are
					// then not opened, though progress and the root status notification still run.
					hasResult = result.IsSuccess();
				}
				if (hasResult)
				{
					if (resumePosition <= 3)
					{
						// Opens the submodule's catalog through its catalog server; the response
						// resumes at position 4.
						this.moduleLifetimeManager.OneClickPrintCatalogRequiredService[index].Server.OpenCatalogRequest(context.RequestIdentifier);
						context.Yield();
						if (context.WaitForResponse(4))
						{
							suspended = true;
							break;
						}
						context.BreakAfterYield = true;
					}
					if (resumePosition <= 4)
					{
						// result takes the OpenCatalog response code before waiting for the
						// module's first catalog.
						result = context.ExecutionResult.Result.ResponseCode;
						// Waits in a child sequence for this module's first catalog notification;
						// resumes at position 5.
						Sequence_WaitForFirstCatalog(context.NewChild(), index);
						context.Yield();
						if (context.WaitForResponse(5))
						{
							suspended = true;
							break;
						}
						context.BreakAfterYield = true;
					}
					if (resumePosition <= 5)
					{
						// Waits in a child sequence until none of this module's items is
						// NotInitialized or AsksFatherForEnorcedStatus; resumes at position 6.
						Sequence_WaitUntilCatalogIsInitialized(context.NewChild(), index);
						context.Yield();
						if (context.WaitForResponse(6))
						{
							suspended = true;
							break;
						}
						context.BreakAfterYield = true;
					}
				}
				// Third progress action of the entry, at 75 percent, reached whether or not the
				// entry's setup succeeded.
				this.moduleLifetimeManager.ProgressManager.ActionFinished();
				this.moduleLifetimeManager.ProgressManager.OneClickPrintProgressNotification(new OneClickPrintProgressInformation(new LocalizedString("OneClickPrint.Manager", "Label.ModuleStatusInitialization", "fa9f7411-856c-4e7a-b4d1-9db19b78ee1e", "Initialization - {0}", "progress information", root.Children[index].Name), 75));
				// After each entry the document root is reported to the client as Printable.
				this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.StatusChangedNotification((OneClickPrintCatalogService.OneClickPrintCatalogHandle)this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle, new OneClickPrintCatalogService.OneClickPrintStatus(this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0].PrintItemId, OneClickPrintCatalogService.PrintStatus.Printable));
				index++;
				// Cleared so the next entry starts with its status notification and port request.
				resumePosition = 0;
			}
			// Push order mirrors the pop order at the start; the entry arguments are stored back
			// for the proxy.
			if (suspended)
			{
				context.PushObject(result);
				context.PushObject(signal);
				context.PushObject(entryItems);
				context.PushObject(root);
				context.PushObject(count);
				context.PushObject(index);
				context.PushObject(portAlias);
				context.PushObject(response);
				context.PushObject(responseSuccessful);
				context.PushObject(serviceResponse);
				context.PushObject(serviceResultSuccessful);
				context.PushObject(ocpServer);
				context.PushObject(serviceResultSuccessful1);
				context.PushObject(ocpCatalogServer);
				context.PushObject(hasResult);
				context.SequenceParameters[0] = entryActionParameters;
				return;
			}
			this.moduleLifetimeManager.ProgressManager.ActionFinished();
			// Resumes the sequence whose request id equals this signal's identifier and passes it
			// the accumulated result.
			CoRoutine.ContinueSequence(signal.SignalIdentifier, result, null);
			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}

		#region WaitForFirstCatalog_Init

		/// <summary>
		/// Has to be implemented as Sequence instead of two methods to wait and
		/// get the catalog, because the WaitForNotification has to wait for the
		/// response of OpenCatalog. Send and wait has to be atomic!
		/// </summary>
		/// <param name="moduleId">Id of the module</param>
		private void Sequence_WaitForFirstCatalog(SequenceContext context, int moduleId)
		{
			// A null context starts the wait as its own sequence; Sequence_Initialize passes
			// context.NewChild().
			if (context == null)
			{
				context = new SequenceContext();
			}

			// A disposed context cannot be reused.
			if (context.IsDisposed())
			{
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}

			// The proxy is called on start and on the resume at position 1.
			context.ContextInformation.SequenceFunction = this.Sequence_WaitForFirstCatalog_Proxy_61091893;

			// The module id is boxed into SequenceParameters[0] and unboxed by the proxy.
			CoRoutine.ExecuteSequence(context, new object[] { moduleId });
		}

		/// <summary>
		/// This is the generated proxy method
		/// </summary>
		[SequenceImplementationFound()]
		private void Sequence_WaitForFirstCatalog_Proxy_61091893(SequenceContext context)
		{
			// Casts back the module id that the implementation stores again before suspending.
			this.Sequence_WaitForFirstCatalog_Impl_61091893(context, (int)context.SequenceParameters[0]);
		}

		/// <summary>
		/// Has to be implemented as Sequence instead of two methods to wait and
		/// get the catalog, because the WaitForNotification has to wait for the
		/// response of OpenCatalog. Send and wait has to be atomic!
		/// </summary>
		/// <param name="moduleId">Id of the module</param>
		private void Sequence_WaitForFirstCatalog_Impl_61091893(SequenceContext context, int moduleId)
		{
			// A negative position means the sequence was never started and is rejected.
			if (context.ExecutionPosition < 0)
			{
				throw new ExecutionNotStartedException();
			}
			context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
			OneClickPrintCatalogService.OneClickPrintCatalog catalog = default(OneClickPrintCatalogService.OneClickPrintCatalog);
			// The catalog is the only local carried across the suspension.
			if (context.ExecutionPosition != 0)
			{
				catalog = (OneClickPrintCatalogService.OneClickPrintCatalog)context.PopObject();
			}
			// Position 1 is the only resume point; larger positions mean the wait already
			// completed.
			if (context.ExecutionPosition != 1)
			{
				if (context.ExecutionPosition > 1)
				{
					throw new ExecutionFinishedException();
				}
				// Registers the wait that InitializePrintCatalogChanged completes for this module.
				// The field holds a single entry, so only one catalog wait can be pending at a
				// time.
				this.waitForCatalogChanged = new WaitNotification(context.RequestIdentifier, moduleId);
				context.Yield();
				if (context.WaitForResponse(1))
				{
					context.PushObject(catalog);
					context.SequenceParameters[0] = moduleId;
					return;
				}
				context.BreakAfterYield = true;
			}
			// Expects the two signal arguments passed by InitializePrintCatalogChanged, with the
			// module's catalog at index 1.
			DbC.RequireParameterNotNull(this, context.ExecutionResult.Result.ResponseParameters);
			DbC.Require(this, ((object[])context.ExecutionResult.Result.ResponseParameters).Length == 2, "2 ResponseParameters expected");
			catalog = ((object[])context.ExecutionResult.Result.ResponseParameters)[1] as OneClickPrintCatalogService.OneClickPrintCatalog;
			DbC.RequireParameterNotNull(this, catalog);
			// Stores the received catalog as this module's part of the document catalog.
			this.moduleLifetimeManager.PrintCatalogManager.ChangeCatalog(moduleId, catalog);
			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}

		#endregion WaitForFirstCatalog_Init

		#region WaitForStatus_Init

		/// <summary>
		/// Waits until no print items of a module are in state PrintItemStatus.NotInitialized
		/// and PrintItemStatus.HasNotPolledForEnforcedStatus.
		/// Has to be implemented as Sequence instead of two methods to wait and
		/// get the catalog, because the WaitForNotification has to wait for the
		/// response of OpenCatalog. Send and wait has to be atomic!
		/// </summary>
		/// <param name="moduleId">Id of the module</param>
		private void Sequence_WaitUntilCatalogIsInitialized(SequenceContext context, int moduleId)
		{
			// A null context starts the wait as its own sequence; Sequence_Initialize passes
			// context.NewChild().
			if (context == null)
			{
				context = new SequenceContext();
			}

			// A disposed context cannot be reused.
			if (context.IsDisposed())
			{
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}

			// The proxy is called on start and on each resume at position 1.
			context.ContextInformation.SequenceFunction = this.Sequence_WaitUntilCatalogIsInitialized_Proxy_90b772e0;

			// The module id is boxed into SequenceParameters[0] and unboxed by the proxy.
			CoRoutine.ExecuteSequence(context, new object[] { moduleId });
		}

		/// <summary>
		/// This is the generated proxy method
		/// </summary>
		[SequenceImplementationFound()]
		private void Sequence_WaitUntilCatalogIsInitialized_Proxy_90b772e0(SequenceContext context)
		{
			// Casts back the module id that the implementation stores again before every
			// suspension.
			this.Sequence_WaitUntilCatalogIsInitialized_Impl_90b772e0(context, (int)context.SequenceParameters[0]);
		}

		/// <summary>
		/// Waits until no print items of a module are in state PrintItemStatus.NotInitialized
		/// and PrintItemStatus.HasNotPolledForEnforcedStatus.
		/// Has to be implemented as Sequence instead of two methods to wait and
		/// get the catalog, because the WaitForNotification has to wait for the
		/// response of OpenCatalog. Send and wait has to be atomic!
		/// </summary>
		/// <param name="moduleId">Id of the module</param>
		private void Sequence_WaitUntilCatalogIsInitialized_Impl_90b772e0(SequenceContext context, int moduleId)
		{
			// A negative position means the sequence was never started and is rejected.
			if (context.ExecutionPosition < 0)
			{
				throw new ExecutionNotStartedException();
			}
			context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
			OneClickPrintCatalogService.OneClickPrintStatus status = default(OneClickPrintCatalogService.OneClickPrintStatus);
			if (context.ExecutionPosition != 0)
			{
				// The last received status is restored, although each pass reads a new one.
				status = (OneClickPrintCatalogService.OneClickPrintStatus)context.PopObject();
			}
			// Position 1 is the only resume point; anything higher means the wait already ended.
			if (context.ExecutionPosition > 1)
			{
				throw new ExecutionFinishedException();
			}
			// On resume the loop body runs once without the status check, so the received status
			// is applied before the catalog is checked again.
			bool responsePending = context.ExecutionPosition == 1;
			// The loop ends when none of the module's items is in either state. If no such item
			// exists at the start, the sequence finishes without waiting.
			while (responsePending || (ExistStateForModule(OneClickPrintCatalogService.PrintStatus.NotInitialized, moduleId) || (ExistStateForModule(OneClickPrintCatalogService.PrintStatus.AsksFatherForEnorcedStatus, moduleId))))
			{
				if (!responsePending)
				{
					// Registers the wait that InitializeStatusChanged completes; it is registered
					// again for every status still expected.
					this.waitForStatusChanged = new WaitNotification(context.RequestIdentifier, moduleId);
					context.Yield();
					if (context.WaitForResponse(1))
					{
						context.PushObject(status);
						context.SequenceParameters[0] = moduleId;
						return;
					}
					context.BreakAfterYield = true;
				}
				responsePending = false;
				DbC.RequireParameterNotNull(this, context.ExecutionResult.Result.ResponseParameters);
				DbC.Require(this, ((object[])context.ExecutionResult.Result.ResponseParameters).Length == 2, "response is too short");
				// The status is at index 1 of the two signal arguments passed by
				// InitializeStatusChanged.
				status = ((object[])context.ExecutionResult.Result.ResponseParameters)[1] as OneClickPrintCatalogService.OneClickPrintStatus;
				DbC.RequireParameterNotNull(this, status);
				// Applying the status before the loop condition is checked again is what lets the
				// loop end.
				this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(status.PrintItemIdentifier, status.Status);
			}
			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}

		#endregion WaitForStatus_Init

		#endregion Initialize

		#region ApplyConfigurationRequest

		/// <summary>
		/// Applies a configuration of a print item and waits for the result.
		/// Has to be implemented as Sequence because the CoDIA framework does not
		/// support parallel send and wait on same client (here: CatalogService.
		/// IOneClickPrintCatalogClient) instance.
		/// </summary>
		/// <param name="module">Part module which have to accept the configuration</param>
		/// <param name="printItemId">print item identifier</param>
		/// <param name="config">valid configuration, mandatory!</param>
		/// <returns>CoDIAException which describes the success or an error during execution</returns>
		public void Sequence_ApplyConfiguration(SequenceContext context, int module, PrintItemIdentifier printItemId, OneClickPrintConfiguration config)
		{
			// A null context starts this as its own sequence; both callers in this class pass
			// context.NewChild().
			if (context == null)
			{
				context = new SequenceContext();
			}

			// A disposed context cannot be reused.
			if (context.IsDisposed())
			{
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}

			// The proxy is called on start and on the resume at position 1.
			context.ContextInformation.SequenceFunction = this.Sequence_ApplyConfiguration_Proxy_5d413862;

			// The three parameters travel in SequenceParameters in this order, which the proxy's
			// casts depend on.
			CoRoutine.ExecuteSequence(context, new object[] { module, printItemId, config });
		}

		/// <summary>
		/// This is the generated proxy method
		/// </summary>
		[SequenceImplementationFound()]
		[SynchronousExecutionAllowed()]
		private void Sequence_ApplyConfiguration_Proxy_5d413862(SequenceContext context)
		{
			// Unboxes the module index and casts the item id and configuration from
			// SequenceParameters in the order they were stored.
			this.Sequence_ApplyConfiguration_Impl_5d413862(context, (int)context.SequenceParameters[0], (PrintItemIdentifier)context.SequenceParameters[1], (OneClickPrintConfiguration)context.SequenceParameters[2]);
		}

		/// <summary>
		/// Applies a configuration of a print item and waits for the result.
		/// Has to be implemented as Sequence because the CoDIA framework does not
		/// support parallel send and wait on same client (here: CatalogService.
		/// IOneClickPrintCatalogClient) instance.
		/// </summary>
		/// <param name="module">Part module which have to accept the configuration</param>
		/// <param name="printItemId">print item identifier</param>
		/// <param name="config">valid configuration, mandatory!</param>
		/// <returns>CoDIAException which describes the success or an error during execution</returns>
		[SynchronousExecutionAllowed()]
		private void Sequence_ApplyConfiguration_Impl_5d413862(SequenceContext context, int module, PrintItemIdentifier printItemId, OneClickPrintConfiguration config)
		{
			// A negative position means the sequence was never started and is rejected.
			if (context.ExecutionPosition < 0)
			{
				throw new ExecutionNotStartedException();
			}
			context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
			CoDIAException result = default(CoDIAException);
			OneClickPrintCatalogRequiredService moduleServer = default(OneClickPrintCatalogRequiredService);
			OneClickPrintCatalogService.OneClickPrintCatalogHandle catalogHandle = default(OneClickPrintCatalogService.OneClickPrintCatalogHandle);
			bool isSuccessful = default(bool);
			bool isInvalid = default(bool);
			// Restores the locals in reverse order of the pushes before suspending.
			if (context.ExecutionPosition != 0)
			{
				isInvalid = (bool)context.PopObject();
				isSuccessful = (bool)context.PopObject();
				catalogHandle = (OneClickPrintCatalogService.OneClickPrintCatalogHandle)context.PopObject();
				moduleServer = (OneClickPrintCatalogRequiredService)context.PopObject();
				result = (CoDIAException)context.PopObject();
			}
			// Position 1 is the only resume point; larger positions mean the sequence already
			// finished.
			if (context.ExecutionPosition != 1)
			{
				if (context.ExecutionPosition > 1)
				{
					throw new ExecutionFinishedException();
				}
				result = CoDIAException.Success;
				// The module index must be below the number of required catalog services.
				DbC.Require(this, module < moduleLifetimeManager.OneClickPrintCatalogRequiredService.Length, "Module does not exist: " + module.ToString());
				moduleServer = moduleLifetimeManager.OneClickPrintCatalogRequiredService[module];
				catalogHandle = moduleServer.OneClickPrintCatalogHandle;
				// Sends the request with this sequence's request identifier and the module's
				// catalog handle; the module's answer resumes the sequence.
				moduleServer.Server.ApplyConfigurationRequest(context.RequestIdentifier, catalogHandle, printItemId, config);
				context.Yield();
				if (context.WaitForResponse(1))
				{
					context.PushObject(result);
					context.PushObject(moduleServer);
					context.PushObject(catalogHandle);
					context.PushObject(isSuccessful);
					context.PushObject(isInvalid);
					// The parameters are written back so the proxy can pass them again on resume.
					context.SequenceParameters[0] = module;
					context.SequenceParameters[1] = printItemId;
					context.SequenceParameters[2] = config;
					return;
				}
				context.BreakAfterYield = true;
			}
			// The flag holds the negated success of the module response, so the branch runs on an
			// error response. An InvalidConfigurationException is wrapped with the module number;
			// any other error ends in DbC.Fail.
			isSuccessful = !context.ExecutionResult.Result.IsSuccessful();
			if (isSuccessful)
			{
				Log.Error(this, "New configuration applied to the root item of module " + module.ToString() + " with error", context.ExecutionResult.Result.ResponseCode);
				isInvalid = context.ExecutionResult.Result.ResponseCode is InvalidConfigurationException;
				if (isInvalid)
				{
					result = new InvalidConfigurationException("Module " + module.ToString() + " don't accept the configuration", context.ExecutionResult.Result.ResponseCode);
				}
				else
				{
					DbC.Fail(this, "Unexpected response of module " + module.ToString() + " for ApplyConfiguration", context.ExecutionResult.Result.ResponseCode);
				}
			}
			// The parent reads this value through context.ExecutionResult once it resumes.
			context.SetSequenceResult(result);
			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}

        #endregion ApplyConfigurationRequest

		#region InternalActions

		/// <summary>
		/// Initializes the application server.
		/// </summary>
		/// <param name="applicationServer">application server</param>
		internal void InitializeApplicationServer(IApplicationServer applicationServer)
		{
			// Stores the server that Sequence_Initialize uses to open ports and get services, and
			// that Sequence_ProcessClose uses to release them.
			DbC.RequireParameterNotNull(applicationServer);
			this.applicationServer = applicationServer;
		}

		/// <summary>
		/// Because of resetting the catalog state machine all signals have to be
		/// stored in it's state machine.
		/// </summary>
		/// <param name="enqueuedSignals">Queue with enqueued signals</param>
		internal void ProcessEnqueuedSignal(Queue enqueuedSignals)
		{
			// Drains the queue in FIFO order. Each stored entry-argument array is sent again to
			// the InitializationStateMachine with its original identifier, sender, signal and
			// arguments.
			while (enqueuedSignals.Count > 0)
			{
				object[] entryActionParameters = (object[])enqueuedSignals.Dequeue();
				SignalContainer signal = this.GetSignalContainer(entryActionParameters);
				this.moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, signal.SignalIdentifier, signal.Sender, signal.StateMachineSignal, signal.Arguments);
			}
		}

		/// <summary>
		/// Checks the arguments of a signal that is enqueued for later processing.
		/// </summary>
		/// <param name="args">SignalContainer is args[0]</param>
		internal void EnqueueSignal(object[] args)
		{
			// Only validates the arguments: anything other than a single SignalContainer fails the
			// DbC checks in GetSignalContainer.
			SignalContainer signal = this.GetSignalContainer(args);
		}

		/// <summary>
		/// Processes a changed notification of a submodules catalog
		/// </summary>
		/// <param name="args">SignalContainer is args[0]</param>
		internal void ProcessPrintCatalogChanged(object[] args)
		{
			// The signal identifier is used as the module id, and the catalog is expected at index
			// 1 of two arguments.
			SignalContainer signal = this.GetSignalContainer(args);
			DbC.RequireParameterNotNull(this, signal.Arguments);
			DbC.Require(this, signal.Arguments.Length == 2, "2 arguments expected");
			OneClickPrintCatalogService.OneClickPrintCatalog catalog = signal.Arguments[1] as OneClickPrintCatalogService.OneClickPrintCatalog;
			DbC.RequireParameterNotNull(this, catalog);
			this.moduleLifetimeManager.PrintCatalogManager.ChangeCatalog(signal.SignalIdentifier, catalog);
		}

		/// <summary>
		/// Processes a changed notification of a submodules status.
		/// </summary>
		/// <param name="args">SignalContainer is args[0]</param>
		internal void ProcessStatusChanged(object[] args)
		{
			// The status is expected at index 1 of two arguments and is applied to the item it
			// names.
			SignalContainer signal = this.GetSignalContainer(args);
			DbC.RequireParameterNotNull(this, signal.Arguments);
			DbC.Require(this, signal.Arguments.Length == 2, "2 arguments expected");
			OneClickPrintCatalogService.OneClickPrintStatus status = signal.Arguments[1] as OneClickPrintCatalogService.OneClickPrintStatus;
			DbC.RequireParameterNotNull(this, status);
			this.moduleLifetimeManager.PrintCatalogManager.ChangeStatus(status.PrintItemIdentifier, status.Status);
		}

		/// <summary>
		/// Processes a configuration changed notification of a submodules print item configuration.
		/// </summary>
		/// <param name="args">SignalContainer is args[0], itemId is args[1], configuration is args[2]</param>
		internal void ProcessConfigurationChanged(object[] args)
		{
			// The item id is at index 1 and the configuration at index 2 of three arguments; both
			// must have the expected types.
			SignalContainer signal = this.GetSignalContainer(args);
			DbC.RequireParameterNotNull(this, signal.Arguments);
			DbC.Require(this, signal.Arguments.Length == 3, "3 arguments expected");
			PrintItemIdentifier printItemId = signal.Arguments[1] as PrintItemIdentifier;
			DbC.RequireParameterNotNull(this, printItemId);
			OneClickPrintConfiguration configuration = signal.Arguments[2] as OneClickPrintConfiguration;
			DbC.RequireParameterNotNull(this, configuration);
			this.moduleLifetimeManager.PrintCatalogManager.ChangeConfiguration(printItemId, configuration);
		}

		/// <summary>
		/// Sends an error for ResetStatus request
		/// </summary>
		/// <param name="args">SignalContainer is args[0]</param>
		internal void ResetStatusResponseWithException(object[] args)
		{
			// Answers the sender's ResetStatus request with an InvalidHandleException under the
			// same signal identifier.
			SignalContainer signal = this.GetSignalContainer(args);
			DbC.RequireParameterNotNull(this, signal.Sender);
			OneClickPrintCatalogProvidedService senderClient = signal.Sender as OneClickPrintCatalogProvidedService;
			DbC.RequireParameterNotNull(this, senderClient);
			senderClient.Client.ResetStatusResponse(signal.SignalIdentifier, new InvalidHandleException());
		}

		/// <summary>
		/// Sends an error for ApplyConfiguration request
		/// </summary>
		/// <param name="args">SignalContainer is args[0], itemId is args[1], configuration is args[2]</param>
		internal void SendApplyConfigurationResponseWithException(object[] args)
		{
			// Answers the sender's ApplyConfiguration request with an InvalidHandleException.
			SignalContainer signal = this.GetSignalContainer(args);
			DbC.RequireParameterNotNull(this, signal.Sender);
			OneClickPrintCatalogProvidedService senderClient = signal.Sender as OneClickPrintCatalogProvidedService;
			DbC.RequireParameterNotNull(this, senderClient);
			senderClient.Client.ApplyConfigurationResponse(signal.SignalIdentifier, new InvalidHandleException());
		}

		/// <summary>
		/// Sends an error for CloseCatalog request
		/// </summary>
		/// <param name="args">SignalContainer is args[0], itemId is args[1], configuration is args[2]</param>
		internal void SendCloseCatalogResponseWithException(object[] args)
		{
			// Answers the sender's CloseCatalog request with an InvalidHandleException.
			SignalContainer signal = this.GetSignalContainer(args);
			DbC.RequireParameterNotNull(this, signal.Sender);
			OneClickPrintCatalogProvidedService senderClient = signal.Sender as OneClickPrintCatalogProvidedService;
			DbC.RequireParameterNotNull(this, senderClient);
			senderClient.Client.CloseCatalogResponse(signal.SignalIdentifier, new InvalidHandleException());
		}

		/// <summary>
		/// Sends an error for OpenCatalog request
		/// </summary>
		/// <param name="args">SignalContainer is args[0], itemId is args[1], configuration is args[2]</param>
		internal void SendOpenCatalogResponseWithException(object[] args)
		{
			// Answers a second OpenCatalog with CatalogAlreadyOpenedException, together with the
			// sender's current catalog handle.
			SignalContainer signal = this.GetSignalContainer(args);
			DbC.RequireParameterNotNull(this, signal.Sender);
			OneClickPrintCatalogProvidedService senderClient = signal.Sender as OneClickPrintCatalogProvidedService;
			DbC.RequireParameterNotNull(this, senderClient);
			senderClient.Client.OpenCatalogResponse(signal.SignalIdentifier, new CatalogAlreadyOpenedException(), (OneClickPrintCatalogService.OneClickPrintCatalogHandle)senderClient.CatalogHandle);
		}

		#endregion InternalActions

		#region ProcessClose

		/// <summary>
		/// Closes all submodules, unsubscribes from signals on the ApplicationServer
		/// and sends a response to this module.
		/// </summary>
		internal void Sequence_ProcessClose(SequenceContext context, object[] args)
		{
			// A null context starts the close as a fresh sequence.
			if (context == null)
			{
				context = new SequenceContext();
			}

			// A disposed context belongs to a finished close and cannot be reused.
			if (context.IsDisposed())
			{
				throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
			}

			// The proxy is called on start and on each of the three resume points.
			context.ContextInformation.SequenceFunction = this.Sequence_ProcessClose_Proxy_1055c219;

			CoRoutine.ExecuteSequence(context, new object[] { args });
		}

		/// <summary>
		/// This is the generated proxy method
		/// </summary>
		[SequenceImplementationFound()]
		[SynchronousExecutionAllowed()]
		private void Sequence_ProcessClose_Proxy_1055c219(SequenceContext context)
		{
			// Unwraps the entry-argument array kept in SequenceParameters[0].
			this.Sequence_ProcessClose_Impl_1055c219(context, (object[])context.SequenceParameters[0]);
		}

		/// <summary>
		/// Closes all submodules, unsubscribes from signals on the ApplicationServer
		/// and sends a response to this module.
		/// </summary>
		[SynchronousExecutionAllowed()]
		private void Sequence_ProcessClose_Impl_1055c219(SequenceContext context, object[] args)
		{
			// A negative position means the sequence was never started and is rejected.
			if (context.ExecutionPosition < 0)
			{
				throw new ExecutionNotStartedException();
			}
			context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
			SignalContainer signal = default(SignalContainer);
			OneClickPrintCatalogProvidedService senderClient = default(OneClickPrintCatalogProvidedService);
			int module = default(int);
			bool logicalStatement = default(bool);
			int index = default(int);
			int port = default(int);
			string portAlias = default(string);
			bool isSuccessful1 = default(bool);
			int module1 = default(int);
			int port1 = default(int);
			bool isSuccessful2 = default(bool);
			// Restores the locals in reverse order of the pushes; both lists must stay mirrored.
			if (context.ExecutionPosition != 0)
			{
				isSuccessful2 = (bool)context.PopObject();
				port1 = (int)context.PopObject();
				module1 = (int)context.PopObject();
				isSuccessful1 = (bool)context.PopObject();
				portAlias = (string)context.PopObject();
				port = (int)context.PopObject();
				index = (int)context.PopObject();
				logicalStatement = (bool)context.PopObject();
				module = (int)context.PopObject();
				senderClient = (OneClickPrintCatalogProvidedService)context.PopObject();
				signal = (SignalContainer)context.PopObject();
			}
			// The resume points are 1 (close catalog), 2 (release service) and 3 (close port); the
			// three phases run in this order.
			if (context.ExecutionPosition > 3)
			{
				throw new ExecutionFinishedException();
			}
			int resumePosition = context.ExecutionPosition;
			bool suspended = false;
			if (resumePosition == 0)
			{
				// The sender must be the catalog service whose CloseCatalog request is answered at
				// the end.
				signal = this.GetSignalContainer(args);
				DbC.RequireParameterNotNull(this, signal.Sender);
				senderClient = signal.Sender as OneClickPrintCatalogProvidedService;
				DbC.RequireParameterNotNull(this, senderClient);
				module = 0;
			}
			if (resumePosition <= 1)
			{
				// Errors from a module are logged and the loop goes on, so every module gets a
				// close request.
				while (resumePosition == 1 || module < moduleLifetimeManager.OneClickPrintCatalogRequiredService.Length)
				{
					if (resumePosition == 0)
					{
						moduleLifetimeManager.OneClickPrintCatalogRequiredService[module].Server.CloseCatalogRequest(context.RequestIdentifier, moduleLifetimeManager.OneClickPrintCatalogRequiredService[module].OneClickPrintCatalogHandle);
						context.Yield();
						if (context.WaitForResponse(1))
						{
							suspended = true;
							break;
						}
						context.BreakAfterYield = true;
					}
					resumePosition = 0;
					logicalStatement = !context.ExecutionResult.Result.IsSuccessful();
					if (logicalStatement)
					{
						Log.Error(this, "Error during closing catalog of module " + moduleLifetimeManager.OneClickPrintCatalogRequiredService[module].LocalModuleName, context.ExecutionResult.Result.ResponseCode);
					}
					module++;
				}
			}
			// Skipped after a suspension in phase one, and when resuming at position 3.
			if (!suspended && resumePosition <= 2)
			{
				if (resumePosition == 0)
				{
					index = 0;
				}
				// both services of each module: the print service at even, the catalog service at odd indexes
				while (resumePosition == 2 || index < 2 * moduleLifetimeManager.OneClickPrintCatalogRequiredService.Length)
				{
					if (resumePosition == 0)
					{
						// With 2 modules, index runs from 0 to 3. Indexes 0 and 1 use module 0's
						// port and alias, and 2 and 3 use module 1's.
						port = moduleLifetimeManager.OneClickPrintCatalogRequiredService[index / 2].PortId;
						portAlias = configurationManager[index / 2].PortAliasName;
						this.applicationServer.ReleaseServiceRequest(context.RequestIdentifier, port, "OneClickPrint.Manager", portAlias, index % 2 == 0 ? typeof(IOneClickPrintServer) : typeof(IOneClickPrintCatalogServer));
						context.Yield();
						if (context.WaitForResponse(2))
						{
							suspended = true;
							break;
						}
						context.BreakAfterYield = true;
					}
					resumePosition = 0;
					isSuccessful1 = !context.ExecutionResult.Result.IsSuccessful();
					if (isSuccessful1)
					{
						Log.Error(this, "Error during releasing services of module " + moduleLifetimeManager.OneClickPrintCatalogRequiredService[index / 2].LocalModuleName, context.ExecutionResult.Result.ResponseCode);
					}
					index++;
				}
			}
			// The third phase runs only if neither earlier phase suspended on this call.
			if (!suspended)
			{
				if (resumePosition == 0)
				{
					module1 = 0;
				}
				while (resumePosition == 3 || module1 < moduleLifetimeManager.OneClickPrintCatalogRequiredService.Length)
				{
					if (resumePosition == 0)
					{
						// Closes the port that Sequence_Initialize opened for this module.
						port1 = moduleLifetimeManager.OneClickPrintCatalogRequiredService[module1].PortId;
						this.applicationServer.ClosePortRequest(context.RequestIdentifier, port1);
						context.Yield();
						if (context.WaitForResponse(3))
						{
							suspended = true;
							break;
						}
						context.BreakAfterYield = true;
					}
					resumePosition = 0;
					isSuccessful2 = !context.ExecutionResult.Result.IsSuccessful();
					if (isSuccessful2)
					{
						Log.Error(this, "Error during closing port of module " + moduleLifetimeManager.OneClickPrintCatalogRequiredService[module1].LocalModuleName, context.ExecutionResult.Result.ResponseCode);
					}
					// Both required services of the module are closed after its port-close
					// response, whether or not it succeeded.
					moduleLifetimeManager.OneClickPrintRequiredService[module1].Close();
					moduleLifetimeManager.OneClickPrintCatalogRequiredService[module1].Close();
					module1++;
				}
			}
			// Push order mirrors the pop order at the start of the method.
			if (suspended)
			{
				context.PushObject(signal);
				context.PushObject(senderClient);
				context.PushObject(module);
				context.PushObject(logicalStatement);
				context.PushObject(index);
				context.PushObject(port);
				context.PushObject(portAlias);
				context.PushObject(isSuccessful1);
				context.PushObject(module1);
				context.PushObject(port1);
				context.PushObject(isSuccessful2);
				context.SequenceParameters[0] = args;
				return;
			}
			// Runs only after all three phases. The sender gets Success, this state machine gets
			// the CloseCatalog response, and the main state machine gets a CloseCatalog command
			// with Success. Finally the local catalog is closed.
			senderClient.Client.CloseCatalogResponse(signal.SignalIdentifier, CoDIAException.Success);
			moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.InitializationStateMachine, signal.SignalIdentifier, this, StateMachineSignals.EventID.Signals.OneClickPrintCatalog.CloseCatalog.Response, null);
			moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(StateMachineType.MainStateMachine, signal.SignalIdentifier, this, StateMachineSignals.EventID.Signals.Commands.CloseCatalog, new object[] { CoDIAException.Success } );
			this.moduleLifetimeManager.PrintCatalogManager.CloseCatalog();
			context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
		}

        #endregion ProcessClose
	}

	#endregion

	/// <summary>
	/// Partial implementation of <see cref="InitializationStateMachineActionLayer"/> to separate
	/// small helper methods from the above sequences.
	/// </summary>
	public partial class InitializationStateMachineActionLayer
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="InitializationStateMachineActionLayer"/> class.</summary>
		public InitializationStateMachineActionLayer(ModuleLifetimeManager moduleLifetimeManager, ConfigurationManager configurationManager)
		{
			// Both managers are required; every action reaches the catalog, services and progress
			// through them.
			DbC.RequireParameterNotNull(this, moduleLifetimeManager);
			DbC.RequireParameterNotNull(this, configurationManager);

			this.moduleLifetimeManager = moduleLifetimeManager;
			this.configurationManager = configurationManager;

			// The notifications for InitializePrintCatalogChanged and InitializeStatusChanged
			// have to be not null to init the notification.
			this.waitForCatalogChanged = null;
			this.waitForStatusChanged = null;

			// The flag is set to false here and is reached only through the property.
			this.ShutDownIsWaiting = false;
		}
		#endregion Constructors

		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether [shut down is waiting].
		/// </summary>
		/// <value><c>true</c> if [shut down is waiting]; otherwise, <c>false</c>.</value>
		public Boolean ShutDownIsWaiting
		{
			// Plain accessors over the backing field.
			get { return shutDownIsWaiting; }
			set { shutDownIsWaiting = value; }
		}
		#endregion Properties

		#region Fields

		/// <summary>The module lifetime manager</summary>
		private readonly ModuleLifetimeManager moduleLifetimeManager;

		/// <summary>The configuration manager</summary>
		private readonly ConfigurationManager configurationManager;

		/// <summary>Variable is used to keep runtime information.</summary>
		private Boolean shutDownIsWaiting;

		/// <summary>Application server to get a proxy.</summary>
		private IApplicationServer applicationServer;

		/// <summary>Structure to wait for notification</summary>
		private WaitNotification waitForCatalogChanged;

		/// <summary>Structure to wait for notification</summary>
		private WaitNotification waitForStatusChanged;

		#endregion Fields

		#region Protected methods
		/// <summary>
		/// Set a new configuration for the whole document and notify the client
		/// </summary>
		/// <param name="configuration">new configuration to set</param>
		private void SetNewRootConfiguration(OneClickPrintConfiguration configuration)
		{
			// Replaces the root item's configuration in the shared catalog.
			OneClickPrintCatalogService.OneClickPrintItem rootItem = this.moduleLifetimeManager.PrintCatalogManager.Catalog.RootPrintItem[0];
			rootItem.Configuration = configuration;

			OneClickPrintCatalogProvidedService catalogClient = this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService;

			// The client is notified only when it holds a catalog handle; without one the change
			// stays local.
			if(catalogClient.CatalogHandle != null) {
				catalogClient.Client.ConfigurationChangedNotification((OneClickPrintCatalogService.OneClickPrintCatalogHandle)catalogClient.CatalogHandle, rootItem.PrintItemId, configuration.Clone() as OneClickPrintConfiguration);
			}
		}

		/// <summary>Gets the signal container from an arguments array of <see cref="RecieverPortStateMachine"/>.</summary>
		/// <param name="args">Entry action arguments.</param>
		/// <returns>Signal container.</returns>
		private SignalContainer GetSignalContainer(object[] args)
		{
			// Check if parameter exists.
			DbC.RequireParameterNotNull(this, args);
			// Entry actions must carry exactly one element, the SignalContainer; for example, an
			// array of two elements fails here.
			DbC.Require(this, args.Length == 1, "Wrong arguments array length.");

			// Check if first parameter exists and all types.
			DbC.RequireParameterNotNull(this, args[0]);
			DbC.Require(this, args[0] is SignalContainer, "Wrong type of call runtime information parameter.");

			// After the DbC checks the cast cannot yield null.
			return args[0] as SignalContainer;
		}
		#endregion Protected methods

		#region Helper methods
		/// <summary>
		/// Recurses the print catalog sending a status changed signal for every Item.
		/// </summary>
		/// <param name="item">Root item.</param>
		private void SendInitialStatusChangedNotification(OneClickPrintCatalogService.OneClickPrintItem item)
		{
			// Sends NotInitialized for the item before its children, so statuses go out in
			// pre-order: root, first entry and its subtree, then the next entry.
			this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.StatusChangedNotification((OneClickPrintCatalogService.OneClickPrintCatalogHandle)this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle, new OneClickPrintCatalogService.OneClickPrintStatus(item.PrintItemId, OneClickPrintCatalogService.PrintStatus.NotInitialized));
			// No children exist if null
			if (item.Children != null)
			{
				// Call method for each child item.
				foreach (OneClickPrintCatalogService.OneClickPrintItem child in item.Children)
				{
					this.SendInitialStatusChangedNotification(child);
				}
			}
		}

		/// <summary>
		/// Checks if in the complete print catalog states in <see cref="PrintItemStatus"/> that indicate
		/// there will be a further notification and these states are for the specified module.
		/// </summary>
		/// <param name="moduleID">Id of the module</param>
		/// <returns>true if this module will send status changed notifications later</returns>
		private bool ExistStateForModule(OneClickPrintCatalogService.PrintStatus status, int moduleId)
		{
			// Stays false when the module's catalog has no items.
			bool result = false;

			// Only the items of this module's catalog are checked, not the whole document catalog.
			OneClickPrintCatalogService.OneClickPrintCatalog catalog = this.moduleLifetimeManager.PrintCatalogManager.OneClickPrintCatalogOfModule(moduleId);
			OneClickPrintCatalogService.OneClickPrintItem[] items = this.moduleLifetimeManager.PrintCatalogManager.GetItemsOf(catalog);
			foreach (OneClickPrintCatalogService.OneClickPrintItem item in items)
			{
				// The status comes from PrintCatalogManager, not from the item, and the loop stops
				// at the first item in the requested state.
				OneClickPrintCatalogService.PrintStatus printItemStatus = moduleLifetimeManager.PrintCatalogManager.GetPrintStatusOf(item.PrintItemId);
				if (printItemStatus == status)
				{
					result = true;
					break;
				}
			}

			return result;
		}
		#endregion Helper methods
	}
}
