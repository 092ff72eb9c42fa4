/*
 * Connects the print state machine's abstract entry and transition actions to a
 * PrintStateMachineActionLayer created from the module lifetime manager. Entry actions wrap the
 * inherited EntryActionParameters in a signal container, while transition actions wrap their own
 * args. Both forward the container to the layer, which does the actual work. Entering Printing,
 * PrintInitializationFinished or PrintNotStarted does nothing. A cancel is forwarded to one of
 * three layer methods, chosen by which override the base class invokes.
 */
#region Using directives

using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Services.Infrastructure.ApplicationService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.Managers;

#endregion

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.PrintStateMachine
{
    /// <summary>
    /// Represents the background(print passing) execution state machine.
    /// </summary>
    internal class PrintStateMachine : AbstractPrintStateMachine
    {
        #region Member functions

        public PrintStateMachine(ModuleLifetimeManager moduleLifetimeManager)
        {
            // Checked before the action layer is built, so a null manager fails here.
            DbC.RequireParameterNotNull(this, moduleLifetimeManager);

            actionLayer = new PrintStateMachineActionLayer(moduleLifetimeManager);
        }

        public void SetApplicationServer(IApplicationServer applicationServer, string moduleName)
        {
            // Only passes the server and module name to the action layer; nothing is kept in this
            // class.
            actionLayer.SetApplicationServer(applicationServer, moduleName);
        }

        #endregion

        #region Overridden functions

        /// <summary>
        /// Gets the string representation of the current state.
        /// </summary>
        /// <returns>Return a string representation of the current state.</returns>
        internal override string GetCurrentState()
        {
            // Casting to StateID turns the numeric id into the state's enum name.
            return ((StateID)CurrentStateID).ToString();
        }

        protected override void EntryPrintInitializationStarted()
        {
            // Entering PrintInitializationStarted launches the read-parameters sequence with the
            // current entry parameters wrapped in a container.
            actionLayer.Sequence_ReadParameters(null, GetSignalContainer(EntryActionParameters));
        }

        protected override void EntryWaitForNextPage()
        {
            actionLayer.CheckPrintState(GetSignalContainer(EntryActionParameters));
        }

        protected override void EntryPrintingNextPage()
        {
            actionLayer.ProcessPrintNextPage(GetSignalContainer(EntryActionParameters));
        }

        protected override void EntryPrintFinished()
        {
            actionLayer.FinishPrinting(GetSignalContainer(EntryActionParameters));
        }

        protected override void EntryPrinting()
        {
            //Does nothing
        }

        protected override void EntryPrintInitializationFinished()
        {
            //Does nothing
        }

        #endregion

        protected override void EntryPrintNotStarted()
        {
            //does nothing
        }

        protected override void SendPrintNotStartedError(object[] args)
        {
            actionLayer.SendPrintNotStartedError(GetSignalContainer(args));
        }

        protected override void SendPrintingBusyError(object[] args)
        {
            actionLayer.SendPrintingBusyError(GetSignalContainer(args));
        }

        protected override void ProcessCancel_PrintInitializationFinished(object[] args)
        {
            actionLayer.ProcessCancel_PrintInitializationFinished(GetSignalContainer(args));
        }

        protected override void ProcessCancel_Printing(object[] args)
        {
            actionLayer.ProcessCancel_Printing(GetSignalContainer(args));
        }

        protected override void ProcessCancel(object[] args)
        {
            actionLayer.ProcessCancel(GetSignalContainer(args));
        }

        private readonly PrintStateMachineActionLayer actionLayer;
    }
}
