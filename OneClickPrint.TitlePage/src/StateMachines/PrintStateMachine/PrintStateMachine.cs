/*
 * Implements the print state machine by forwarding entry hooks and the error and cancel actions to
 * a PrintStateMachineActionLayer. That action layer is built from the module lifetime manager and
 * a resource manager. Entry hooks wrap EntryActionParameters with GetSignalContainer, while
 * actions wrap the args they receive. The printing work runs through four entry hooks: preparing
 * the title page, checking the print state, printing the next page and finishing.
 */
using System;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Reporting.Tracing;
using CoDIA.Infrastructure.Reporting;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Infrastructure.Localization;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.PrintStateMachine
{
    class PrintStateMachine : AbstractPrintStateMachine
    {
		#region Private Variables

        /// <summary>
        /// Action layer of the module state machine, which
        /// implements state machine actions and contains data.
        /// </summary>
        PrintStateMachineActionLayer actionLayer;

		#endregion

        #region Constructors

        /// <summary>
        /// Module state machine constructor.
        /// </summary>
        public PrintStateMachine(
            TitlePage.Managers.ModuleLifetimeManager moduleLifetimeManager,
            IResourceManager resourceManager)
        {
            // Only the lifetime manager is checked here. resourceManager goes to the action layer
            // as it is.
            DbC.RequireParameterNotNull(this, moduleLifetimeManager);

            this.actionLayer = new PrintStateMachineActionLayer(moduleLifetimeManager, resourceManager);
        }

        #endregion

        internal override string GetCurrentState()
        {
            return ((StateID)CurrentStateID).ToString();
        }
        #region Actions

        /// <summary>
        /// Entering PrintInitializationStarted begins the title-page preparation sequence, passing
        /// null as the first sequence argument.
        /// </summary>
        protected override void EntryPrintInitializationStarted()
        {
            this.actionLayer.Sequence_PrepareTitlePage(null, GetSignalContainer(this.EntryActionParameters));
        }

        /// <summary>
        /// Each time WaitForNextPage is entered, the action layer checks the print state using that
        /// entry's parameters.
        /// </summary>
        protected override void EntryWaitForNextPage()
        {
            this.actionLayer.CheckPrintState(GetSignalContainer(this.EntryActionParameters));
        }

        protected override void EntryPrintingNextPage()
        {
            this.actionLayer.ProcessPrintNextPage(GetSignalContainer(this.EntryActionParameters));
        }

        protected override void EntryPrintFinished()
        {
            this.actionLayer.FinishPrinting(GetSignalContainer(this.EntryActionParameters));
        }

        protected override void SendPrintNotStartedError(object[] args)
        {
            this.actionLayer.SendPrintNotStartedError(GetSignalContainer(args));
        }

        protected override void SendPrintingBusyError(object[] args)
        {
            this.actionLayer.SendPrintingBusyError(GetSignalContainer(args));
        }

        protected override void ProcessCancel(object[] args)
        {
            this.actionLayer.ProcessCancel(GetSignalContainer(args));
        }

        /// <summary>
        /// Printing, PrintInitializationFinished and PrintNotStarted do nothing on entry.
        /// </summary>
        protected override void EntryPrinting()
        {
        }
        protected override void EntryPrintInitializationFinished()
        {
        }
        protected override void EntryPrintNotStarted()
        {
        }

        #endregion
    }
}
