/*
 * Names the two state machines, initialization and printing, numbered from zero.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines
{
    internal enum StateMachineType
    {
        InitializationStateMachine = 0,
        PrintStateMachine
    }
}
