/*
 * Declares a serializable function handle type for this component; it derives from the function
 * execution service's handle and adds no members.
 */
using System;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.FunctionItems
{
    [Serializable]
    internal class OCPFunctionHandle : FunctionInstanceHandle
    {
    }
}
