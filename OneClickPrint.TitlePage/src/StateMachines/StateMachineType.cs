/*
 * Names the two state machines the module signals: initialization and printing.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines
{
    enum StateMachineType
    {
        InitializationStateMachine,
        PrintStateMachine
    }
}
