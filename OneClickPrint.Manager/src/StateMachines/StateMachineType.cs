namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines
{
  /// <summary>
  /// An enumeration of the different statemachines.
  /// </summary>
  internal enum StateMachineType
  {
    /// <summary>
    /// Represents the state machine for the main component.
    /// </summary>
    MainStateMachine,

    /// <summary>
    /// Represents the state machine for the initialization.
    /// </summary>
    InitializationStateMachine,

    /// <summary>
    /// Represents the state machine for the print process.
    /// </summary>
    PrintStateMachine
  }
}
