using System;

using CoDIA.BasicDataTypes;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services;
using CoDIA.StateMachines;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.StateMachineSignals;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.InitializationStateMachine
{
    /// <summary>
    /// This class is the action layer of the InitializationStateMachine state machine.
    /// </summary>
    internal class InitializationStateMachineActionLayer
    {
        #region Fields

        // The manager that gives access to the print catalog manager and the state machine connector.
        private readonly ModuleLifetimeManager moduleLifetimeManager;

        // The handle of the opened print catalog.
        private DeviceModelPrintCatalogHandle handle;

        // The provided service instance of the connected client.
        private OneClickPrintCatalogProvidedService oneClickPrintCatalogProvidedService;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="InitializationStateMachineActionLayer"/> class.
        /// </summary>
        /// <param name="moduleLifetimeManager">The module lifetime manager.</param>
        public InitializationStateMachineActionLayer(ModuleLifetimeManager moduleLifetimeManager)
        {
            this.moduleLifetimeManager = moduleLifetimeManager;

            handle = null;
            oneClickPrintCatalogProvidedService = null;
        }

        #region Properties

        /// <summary>
        /// Gets the actual Print catalog handle.
        /// </summary>
        public DeviceModelPrintCatalogHandle DeviceModelPrintCatalogHandle
        {
            get
            {
                return handle;
            }
        }

        #endregion

        #region Public action methods

        /// <summary>
        /// Processes the signal of OpenCatalog.Request.
        /// </summary>
        /// <param name="signalContainer">The received signal's container.</param>
        internal void ProcessOpenCatalog(SignalContainer signalContainer)
        {
            DbC.Require(this, handle == null, "Handle must be null because it is still not opened.");

            OneClickPrintCatalogProvidedService service = GetProvidedService(signalContainer);
            oneClickPrintCatalogProvidedService = service;

            handle = new DeviceModelPrintCatalogHandle();

            service.Client.OpenCatalogResponse(signalContainer.SignalIdentifier, CoDIAException.Success, handle);

            this.moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                signalContainer.SignalIdentifier,
                this,
                Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Response);
        }

        /// <summary>
        /// Executes a sequence of CloseCatalog.Request.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        /// <param name="signalContainer">The received signal's container.</param>
        internal void Sequence_CloseCatalog(SequenceContext context, SignalContainer signalContainer)
        {
            StartSequence(context, new SequenceFunction(Sequence_CloseCatalog_Proxy), new object[] { signalContainer });
        }

        /// <summary>
        /// Processes the signal of ContinueSequence.
        /// </summary>
        /// <param name="signalContainer">The received signal's container.</param>
        internal void ContinueSequenceExecution(SignalContainer signalContainer)
        {
            CoRoutine.ContinueSequence(signalContainer.SignalIdentifier);
        }

        /// <summary>
        /// Sends response with InvalidHandle error.
        /// </summary>
        /// <param name="signalContainer">The received signal's container.</param>
        internal void SendInvalidHandleError(SignalContainer signalContainer)
        {
            OneClickPrintCatalogProvidedService service = GetProvidedService(signalContainer);

            if (signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintCatalogService.CloseCatalog.Request)
            {
                service.Client.CloseCatalogResponse(signalContainer.SignalIdentifier, new InvalidHandleException());
            }

            if (signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintCatalogService.ResetStatus.Request)
            {
                service.Client.ResetStatusResponse(signalContainer.SignalIdentifier, new InvalidHandleException());
            }

            if (signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintCatalogService.ApplyConfiguration.Request)
            {
                service.Client.ApplyConfigurationResponse(signalContainer.SignalIdentifier, new InvalidHandleException());
            }
        }

        /// <summary>
        /// Send response with StatusAlreadyOpened error.
        /// </summary>
        /// <param name="signalContainer">The received signal's container.</param>
        internal void SendStatusAlreadyOpenedError(SignalContainer signalContainer)
        {
            OneClickPrintCatalogProvidedService service = GetProvidedService(signalContainer);
            DbC.Require(this, signalContainer.StateMachineSignal == Signals.OneClickPrintPort.OneClickPrintCatalogService.OpenCatalog.Request, "The singal is invalid in this state.");

            service.Client.OpenCatalogResponse(signalContainer.SignalIdentifier, new CatalogAlreadyOpenedException(), null);
        }

        /// <summary>
        /// Processes the signal of StatusChanged.
        /// </summary>
        /// <param name="signalContainer">The received signal's container.</param>
        internal void ProcessStatusChanged(SignalContainer signalContainer)
        {
            DbC.RequireMemberNotNull(this, oneClickPrintCatalogProvidedService);

            DbC.Require(this, signalContainer.Arguments.Length == 3, "Invalid amount of signal arguments.");
            DbC.Require(this, signalContainer.Arguments[0] is PrintItemIdentifier, "Invalid type of signal arguments.");
            DbC.Require(this, signalContainer.Arguments[1] is OneClickPrintCatalogService.PrintStatus, "Invalid type of signal arguments.");
            DbC.Require(this, signalContainer.Arguments[2] is DeviceModelPrintCatalogHandle, "Invalid type of signal arguments.");

            PrintItemIdentifier printItemIdentifier = (PrintItemIdentifier)signalContainer.Arguments[0];
            OneClickPrintCatalogService.PrintStatus printStatus = (OneClickPrintCatalogService.PrintStatus)signalContainer.Arguments[1];
            DeviceModelPrintCatalogHandle handle = (DeviceModelPrintCatalogHandle)signalContainer.Arguments[2];

            DbC.Assert(this, handle != null, "Invalid handle found.");
            oneClickPrintCatalogProvidedService.Client.StatusChangedNotification(handle, new OneClickPrintStatus(printItemIdentifier, printStatus));
        }

        /// <summary>
        /// Executes a sequence of ResetStatus.Request.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        /// <param name="signalContainer">The received signal's container.</param>
        internal void Sequence_ProcessResetStatus(SequenceContext context, SignalContainer signalContainer)
        {
            StartSequence(context, new SequenceFunction(Sequence_ProcessResetStatus_Proxy), new object[] { signalContainer });
        }

        /// <summary>
        /// Executes a sequence of ApplyConfiguration.Request.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        /// <param name="signalContainer">The received signal's container.</param>
        internal void Sequence_ProcessApplyConfiguration(SequenceContext context, SignalContainer signalContainer)
        {
            StartSequence(context, new SequenceFunction(Sequence_ProcessApplyConfiguration_Proxy), new object[] { signalContainer });
        }

        /// <summary>
        /// Executes a sequence of StatusInitialization.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        internal void Sequence_Initialize(SequenceContext context)
        {
            StartSequence(context, new SequenceFunction(Sequence_Initialize_Proxy), new object[0]);
        }

        #endregion

        #region Private helper methods

        /// <summary>
        /// Starts the execution of a sequence function with the given parameters.
        /// </summary>
        /// <param name="context">The context of the sequence, or null to create a new one.</param>
        /// <param name="sequenceFunction">The sequence function to execute.</param>
        /// <param name="parameters">The parameters of the sequence.</param>
        private static void StartSequence(SequenceContext context, SequenceFunction sequenceFunction, object[] parameters)
        {
            if (context == null)
            {
                context = new SequenceContext();
            }

            if (context.IsDisposed())
            {
                throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            }

            context.ContextInformation.SequenceFunction = sequenceFunction;
            CoRoutine.ExecuteSequence(context, parameters);
        }

        /// <summary>
        /// Gets the provided service from the signal's container.
        /// </summary>
        /// <param name="signalContainer">The received signal's container.</param>
        /// <returns>An instance of provided service.</returns>
        private OneClickPrintCatalogProvidedService GetProvidedService(SignalContainer signalContainer)
        {
            DbC.RequireParameterNotNull(this, signalContainer);

            OneClickPrintCatalogProvidedService result = signalContainer.Sender as OneClickPrintCatalogProvidedService;
            DbC.Ensure(this, result != null, "Invalid signal sender is found.");

            return result;
        }

        /// <summary>
        /// Processing the newly added, modified or removed print item. And send the signal PrintCatalogChanged.Notification.
        /// </summary>
        /// <param name="printCatalog">The new print catalog.</param>
        private void PrintCatalogManager_PrintCatalogChanged(OneClickPrintCatalog printCatalog)
        {
            DbC.RequireParameterNotNull(this, printCatalog);
            DbC.RequireMemberNotNull(this, printCatalog.RootPrintItem);

            oneClickPrintCatalogProvidedService.Client.PrintCatalogChangedNotification(handle, printCatalog);
        }

        /// <summary>
        /// Processing the newly modified configuration. And send the signal ConfigurationChanged.Notification.
        /// </summary>
        /// <param name="printItemId">The identifier of print item whos configuration was changed.</param>
        /// <param name="configuration">The new configuration.</param>
        private void PrintCatalogManager_ConfigurationChanged(PrintItemIdentifier printItemId, OneClickPrintConfiguration configuration)
        {
            DbC.RequireParameterNotNull(this, printItemId);
            DbC.RequireMemberNotNull(this, configuration);

            oneClickPrintCatalogProvidedService.Client.ConfigurationChangedNotification(handle, printItemId, configuration.Clone() as OneClickPrintConfiguration);
        }

        /// <summary>
        /// Processing the status changed print item. And send the message to the current state machine.
        /// </summary>
        /// <param name="printItem">The print item which status was changed.</param>
        /// <param name="status">The new status of the print item.</param>
        private void PrintCatalogManager_PrintItemStatusChanged(OneClickPrintItem printItem, OneClickPrintCatalogService.PrintStatus status)
        {
            DbC.RequireParameterNotNull(this, printItem);

            this.moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                0,
                this,
                Signals.Module.ChangeStatus,
                new object[] { printItem.PrintItemId, status, handle });
        }

        /// <summary>
        /// Changes the status of the root print item, which is the only print item supported in the catalog.
        /// </summary>
        /// <param name="status">The new value of status.</param>
        /// <param name="setInitializationResult">True to set the initialization result instead of the status.</param>
        private void ChangeStatusForAllPrintItems(OneClickPrintCatalogService.PrintStatus status, bool setInitializationResult)
        {
            OneClickPrintCatalog printCatalog = this.moduleLifetimeManager.PrintCatalogManager.PrintCatalog;
            DbC.RequireParameterNotNull(this, printCatalog);
            DbC.RequireMemberNotNull(this, printCatalog.RootPrintItem);
            DbC.Require(this, printCatalog.RootPrintItem[0].Children.Length == 0, "Only root print item is supported in print catalog.");

            if (setInitializationResult)
            {
                this.moduleLifetimeManager.PrintCatalogManager.SetInitializationResult(printCatalog.RootPrintItem[0], status);
            }
            else
            {
                this.moduleLifetimeManager.PrintCatalogManager.SetStatus(printCatalog.RootPrintItem[0], status);
            }
        }

        #endregion

        #region Generated functions

        /// <summary>
        /// Generated sequence function implementation shell
        /// Executes a sequence of CloseCatalog.Request.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        /// <param name="signalContainer">The received signal's container.</param>
        [SynchronousExecutionAllowed]
        private void Sequence_CloseCatalog_Impl(SequenceContext context, SignalContainer signalContainer)
        {
            SequenceContext lc_context = default(SequenceContext);
            // CoRoutine execution
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            // Preprocessing after a potential yield
            if (context.ExecutionPosition != 0)
            {
            lc_context = (SequenceContext) context.PopObject();
            }
            int position = context.ExecutionPosition;
            if (position > 2)
            {
                throw new ExecutionFinishedException();
            }
            if (position == 0)
            {
                lc_context = new SequenceContext(context);
                this.moduleLifetimeManager.PrintCatalogManager.Sequence_ClosePrintCatalog(lc_context);
                context.Yield();
                if (context.WaitForResponse(1))
                {
                    context.PushObject(lc_context);
                    context.SequenceParameters[0] = signalContainer;
                    return;
                }
                context.BreakAfterYield = true;
            }
            if (position <= 1)
            {
                this.moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                    StateMachineType.InitializationStateMachine,
                    context.RequestIdentifier,
                    this,
                    Signals.Module.ContinueSequenceExecution);
                context.Yield();
                if (context.WaitForResponse(2))
                {
                    context.PushObject(lc_context);
                    context.SequenceParameters[0] = signalContainer;
                    return;
                }
                context.BreakAfterYield = true;
            }
            oneClickPrintCatalogProvidedService.Client.CloseCatalogResponse(signalContainer.SignalIdentifier, CoDIAException.Success);
            handle = null;
            moduleLifetimeManager.PrintCatalogManager.PrintCatalogChanged -= new PrintCatalogManager.PrintCatalogChangedHandler(PrintCatalogManager_PrintCatalogChanged);
            moduleLifetimeManager.PrintCatalogManager.ConfigurationChanged -= new PrintCatalogManager.ConfigurationChangedHandler(PrintCatalogManager_ConfigurationChanged);
            moduleLifetimeManager.PrintCatalogManager.PrintItemStatusChanged -= new PrintCatalogManager.PrintItemStatusChangedHandler(PrintCatalogManager_PrintItemStatusChanged);
            moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                StateMachineType.InitializationStateMachine,
                0,
                this,
                Signals.SequenceSignals.CloseCatalog.Succeeded);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Terminated;
        }

        /// <summary>
        /// Generated sequence function implementation shell proxy method.
        /// Executes a sequence of CloseCatalog.Request.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_CloseCatalog_Proxy(SequenceContext context)
        {
            object[] parameters = context.SequenceParameters;
            this.Sequence_CloseCatalog_Impl(context, ((SignalContainer)(parameters[0])));
        }

        /// <summary>
        /// Generated sequence function implementation shell
        /// Executes a sequence of ResetStatus.Request.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        /// <param name="signalContainer">The received signal's container.</param>
        [SynchronousExecutionAllowed]
        private void Sequence_ProcessResetStatus_Impl(SequenceContext context, SignalContainer signalContainer)
        {
            // CoRoutine execution
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            switch (context.ExecutionPosition)
            {
                case 0:
        moduleLifetimeManager.PrintCatalogManager.ResetStatus();
        oneClickPrintCatalogProvidedService.Client.ResetStatusResponse(signalContainer.SignalIdentifier, CoDIAException.Success);
                    moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                        StateMachineType.InitializationStateMachine,
                        0,
                        this,
                        Signals.SequenceSignals.ResetStatus.Succeeded);
                    context.ExecutionState = SequenceContext.SequenceExecutionState.Terminated;
                    return;
                default:
                    throw new ExecutionFinishedException();
            }
        }

        /// <summary>
        /// Generated sequence function implementation shell proxy method.
        /// Executes a sequence of ResetStatus.Request.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_ProcessResetStatus_Proxy(SequenceContext context)
        {
            object[] parameters = context.SequenceParameters;
            this.Sequence_ProcessResetStatus_Impl(context, ((SignalContainer)(parameters[0])));
        }

        /// <summary>
        /// Generated sequence function implementation shell
        /// Executes a sequence of ApplyConfiguration.Request.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        /// <param name="signalContainer">The received signal's container.</param>
        [SynchronousExecutionAllowed]
        private void Sequence_ProcessApplyConfiguration_Impl(SequenceContext context, SignalContainer signalContainer)
        {
            
            OneClickPrintCatalogHandle lc_handle = default(OneClickPrintCatalogHandle);
            PrintItemIdentifier lc_printItemId = default(PrintItemIdentifier);
            OneClickPrintConfiguration lc_configuration = default(OneClickPrintConfiguration);
            
            CoDIAException lc_returnValue = default(CoDIAException);
            bool lc_ConditionValue = default(bool);

            
            // CoRoutine execution
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            // Preprocessing after a potential yield
            if (context.ExecutionPosition != 0)
            {
            lc_ConditionValue = (bool) context.PopObject();
            lc_returnValue = (CoDIAException) context.PopObject();
            lc_configuration = (OneClickPrintConfiguration) context.PopObject();
            lc_printItemId = (PrintItemIdentifier) context.PopObject();
            lc_handle = (OneClickPrintCatalogHandle) context.PopObject();
            }
            switch (context.ExecutionPosition)
            {
                case 0:
            DbC.RequireMemberNotNull(this, oneClickPrintCatalogProvidedService);

            DbC.Require(this, signalContainer.Arguments.Length == 3, "Invalid amount of signal arguments.");
            DbC.Require(this, signalContainer.Arguments[0] is OneClickPrintCatalogService.OneClickPrintCatalogHandle, "Invalid type of signal arguments.");
            DbC.Require(this, signalContainer.Arguments[1] is PrintItemIdentifier, "Invalid type of signal arguments.");
            DbC.Require(this, signalContainer.Arguments[2] is OneClickPrintConfiguration, "Invalid type of signal arguments.");

            lc_handle = (OneClickPrintCatalogService.OneClickPrintCatalogHandle)signalContainer.Arguments[0];
            lc_printItemId = (PrintItemIdentifier)signalContainer.Arguments[1];
            lc_configuration = (OneClickPrintConfiguration)signalContainer.Arguments[2];

            // Initialize the return value.
            lc_returnValue = CoDIAException.Success;
            lc_ConditionValue = handle == lc_handle;
            if (lc_ConditionValue)
            {

            moduleLifetimeManager.PrintCatalogManager.ApplyConfiguration(lc_printItemId, lc_configuration);
            }
            else
            {
                lc_returnValue = new InvalidHandleException();
            }
            oneClickPrintCatalogProvidedService.Client.ApplyConfigurationResponse(signalContainer.SignalIdentifier, lc_returnValue);
                    context.ExecutionState = SequenceContext.SequenceExecutionState.Terminated;
                    return;
                default:
                    throw new ExecutionFinishedException();
            }
        }

        /// <summary>
        /// Generated sequence function implementation shell proxy method.
        /// Executes a sequence of ApplyConfiguration.Request.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_ProcessApplyConfiguration_Proxy(SequenceContext context)
        {
            object[] parameters = context.SequenceParameters;
            this.Sequence_ProcessApplyConfiguration_Impl(context, ((SignalContainer)(parameters[0])));
        }

        /// <summary>
        /// Generated sequence function implementation shell
        /// Executes a sequence of StatusInitialization.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        [SynchronousExecutionAllowed]
        private void Sequence_Initialize_Impl(SequenceContext context)
        {
            // CoRoutine execution
            if (context.ExecutionPosition < 0)
            {
                throw new ExecutionNotStartedException();
            }
            context.ExecutionState = SequenceContext.SequenceExecutionState.Executing;
            switch (context.ExecutionPosition)
            {
                case 0:
        moduleLifetimeManager.PrintCatalogManager.PrintCatalogChanged += new PrintCatalogManager.PrintCatalogChangedHandler(this.PrintCatalogManager_PrintCatalogChanged);
        moduleLifetimeManager.PrintCatalogManager.ConfigurationChanged += new PrintCatalogManager.ConfigurationChangedHandler(this.PrintCatalogManager_ConfigurationChanged);
        moduleLifetimeManager.PrintCatalogManager.PrintItemStatusChanged += new PrintCatalogManager.PrintItemStatusChangedHandler(this.PrintCatalogManager_PrintItemStatusChanged);
                    moduleLifetimeManager.PrintCatalogManager.InitializePrintCatalog();
        ChangeStatusForAllPrintItems(OneClickPrintCatalogService.PrintStatus.Unavailable, false);
        ChangeStatusForAllPrintItems(OneClickPrintCatalogService.PrintStatus.Available, true);
                    moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine(
                        StateMachineType.InitializationStateMachine,
                        0,
                        this,
                        Signals.SequenceSignals.StatusInitialization.Succeeded);
                    context.ExecutionState = SequenceContext.SequenceExecutionState.Terminated;
                    return;
                default:
                    throw new ExecutionFinishedException();
            }
        }

        /// <summary>
        /// Generated sequence function implementation shell proxy method.
        /// Executes a sequence of StatusInitialization.
        /// </summary>
        /// <param name="context">The context of the sequence.</param>
        [SynchronousExecutionAllowed]
        [SequenceImplementationFound]
        private void Sequence_Initialize_Proxy(SequenceContext context)
        {
            this.Sequence_Initialize_Impl(context);
        }

        #endregion
    }
}
