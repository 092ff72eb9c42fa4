/*
 * Tracks the progress of one function at a time and reports it as a percentage through the current
 * FunctionExecutionProvidedService. A caller sets the function service, calls StartNewProgress
 * with a handle, then InitalizeActions with the action count, then ActionFinished once per action.
 * The last ActionFinished, or EndProgress, clears the handle and the count so a new progress can
 * start. OneClickPrintProgressNotification sends intermediate progress to the catalog client and
 * sends the overall percentage, scaled to the current action's share, to the function service.
 */
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;

using CoDIA.BasicDataTypes;

using CoDIA.Infrastructure;
using CoDIA.Infrastructure.DesignByContract;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.FunctionItems;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using OneClickPrintService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers
{
	internal class ProgressManager
	{
        private FunctionExecutionProvidedService functionExecutionService;
        private OneClickPrintCatalogProvidedService oneClickPrintCatalogService;

        /// <summary>
        /// A count of zero means no actions are set, and the requirements use it as the "not
        /// initialized" flag.
        /// </summary>
        private int numberOfActions;
        private int currentAction;

        /// <summary>
        /// A null handle means no progress is running.
        /// </summary>
        private OCPFunctionHandle handle;

		public ProgressManager()
		{
            functionExecutionService = null;
            oneClickPrintCatalogService = null;

            numberOfActions = 0;
            currentAction = 0;

            handle = null;
  		}

        /// <summary>
        /// Must be called once before OneClickPrintProgressNotification, which reads Client and
        /// CatalogHandle from this service.
        /// </summary>
        public void Initialize(OneClickPrintCatalogProvidedService oneClickPrintCatalogService)
        {
            DbC.Require(this, this.oneClickPrintCatalogService == null, "OneClickPrintCatalogService already initialized");
            DbC.RequireParameterNotNull(this, oneClickPrintCatalogService);

            this.oneClickPrintCatalogService = oneClickPrintCatalogService;
        }


        public void SetCurrentFunctionService(FunctionExecutionProvidedService functionExecutionService)
        {
            DbC.RequireParameterNotNull(this, functionExecutionService);
            
            this.functionExecutionService = functionExecutionService;
        }


        public void ResetCurrentFunctionService()
        {
            // Calling this twice in a row fails this requirement.
            DbC.Require(this, this.functionExecutionService != null, "This FunctionExecutionService was not set.");

            this.functionExecutionService = null;
        }


        public void StartNewProgress(OCPFunctionHandle handle)
        {
            // The handle must first be cleared by the final ActionFinished or by EndProgress.
            DbC.Require(this, this.handle == null, "The previous function has not been finished!");

            this.handle = handle;

            this.numberOfActions = 0;
            this.currentAction = 0;
        }


        public void InitalizeActions(int numberOfActions)
        {
            // The count can be set only once per progress, because only StartNewProgress, the last
            // ActionFinished and EndProgress set it back to zero.
            DbC.Require(this, this.numberOfActions == 0, "Call StartNewProgress before!");
            DbC.Require(this, numberOfActions > 0, "There must be at least one action for a progress!");

            this.numberOfActions = numberOfActions;
            this.currentAction = 0;
        }


		public void ActionFinished()
		{
			DbC.Require(this, this.handle != null, "The function handle is not yet initialized!");
			DbC.Require(this, this.numberOfActions != 0, "Number of actions is not yet initialized!");

			++currentAction;

			DbC.Assert(this, currentAction <= numberOfActions, "Total progress consists only of " + numberOfActions.ToString() + " Actions!");


			// Integer division truncates: with 3 actions the reports are 100*1/3 = 33, then 66,
			// then 100.
			uint percent = (uint)(100 * currentAction / numberOfActions);

			functionExecutionService.ProgressNotification(this.handle, null, percent);

			// After the last action, further calls fail their requirements until StartNewProgress
			// is called again.
			if (currentAction == this.numberOfActions)
			{
				this.handle = null;
				this.numberOfActions = 0;
			}
		}


        /// <summary>
        /// Clears the running progress without sending a notification, which ends a function before
        /// all of its actions finish.
        /// </summary>
        public void EndProgress()
        {
            this.handle = null;
            this.numberOfActions = 0;
        }


		/// <summary>
		/// The percentage of finished actions plus this action's share of ProgressValue: with 4
		/// actions, 1 done and ProgressValue 50, the result is 25 + 50/4 = 25 + 12 = 37.
		/// </summary>
		public void OneClickPrintProgressNotification(OneClickPrintService.OneClickPrintProgressInformation progressInformation)
		{
			DbC.Require(this, this.handle != null, "The function handle is not yet initialized!");
			DbC.Require(this, this.numberOfActions != 0, "Number of actions is not yet initialized!");
			DbC.RequireParameterNotNull(this, oneClickPrintCatalogService.Client);


			//Percent reached by the completed actions
			uint percentStep = (uint)(100 * currentAction / numberOfActions);


			//how much percent has been passed from all the time of a complete action
			percentStep += (uint)((ulong)progressInformation.ProgressValue / (uint)numberOfActions);

			// The catalog client receives progressInformation unchanged, while the function
			// service gets the scaled overall percentage.
			oneClickPrintCatalogService.Client.ProgressNotification(
				(OneClickPrintCatalogService.OneClickPrintCatalogHandle)oneClickPrintCatalogService.CatalogHandle, progressInformation);
			
			functionExecutionService.ProgressNotification(handle, null, percentStep);
		}

	}
}
