using CoDIA.BasicDataTypes;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.PrintStateMachine
{
    /// <summary>
    /// [Implementation of <see cref="OneClickPrintHandle"/>. 
    /// Represents the handle of one printing started by client.]
    /// </summary>
    public class TitlePagePrintHandle : OneClickPrintHandle
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TitlePagePrintHandle"/> class.
        /// </summary>
        public TitlePagePrintHandle()
            : base()
        {
        }
    }
}
