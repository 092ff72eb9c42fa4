/*
 * Carries the outcome of a function run, with an optional localized error text that is fixed at
 * construction and exposed read-only through Error.
 */
using System;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Localization;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.FunctionItems
{
    [Serializable]
    public class OCPFunctionResult : FunctionResult
    {
        private readonly LocalizedString error;

        public OCPFunctionResult()
        {
            // A null error marks a result built without error text.
            error = null;
        }

        public OCPFunctionResult(LocalizedString errortext)
        {
            // The contract check guards against null text, so a null Error comes only from the
            // parameterless constructor.
            DbC.RequireParameterNotNull(this, errortext);
            error = errortext;
        }

        public LocalizedString Error
        {
            get { return error; }
        }
    }
}
