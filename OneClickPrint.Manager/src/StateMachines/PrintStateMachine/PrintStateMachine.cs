using CoDIA.Infrastructure.DesignByContract;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.PrintStateMachine
{
    /// <summary>
    /// The print state machine of the module. Is used to organize the print
    /// related communication with the the outside world from the module perspective.
    /// 
    /// It is embedded into the more general context of the main state machine.
    /// </summary>
    internal class PrintStateMachine : AbstractPrintStateMachine
    {
        #region Private Variables

        /// <summary>
        /// The action layer of this state machine. It will do all
        /// the work the state machine has to do.
        /// </summary>
        private PrintStateMachineActionLayer actionLayer;

        #endregion

        #region Constructor

        public PrintStateMachine(ModuleLifetimeManager moduleLifetimeManager)
        {
            DbC.RequireParameterNotNull(this, moduleLifetimeManager);
            
            this.actionLayer = new PrintStateMachineActionLayer(moduleLifetimeManager);
        }

        #endregion

        #region Signal Processing Methods

        protected override void SaveAsPDFProcessCancel(object[] args)
        {
            this.actionLayer.Cancel();
        }


        protected override void PrintProcessCancel(object[] args)
        {
            this.actionLayer.Cancel();
        }
        #endregion

        #region State Processing Methods

        protected override void EntryIdle()
        {
            // nothing to do, just notifies the outside world
        }

        protected override void EntryPrint()
        {
            this.actionLayer.Sequence_Print(null, this.EntryActionParameters);
        }

        protected override void EntrySaveAsPDF()
        {
            this.actionLayer.Sequence_SavePDF(null, this.EntryActionParameters);
        }

        #endregion
    }
}
