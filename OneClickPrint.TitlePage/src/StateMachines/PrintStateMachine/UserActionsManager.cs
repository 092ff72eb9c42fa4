namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.PrintStateMachine
{
  internal class UserActionsManager
  {
    internal event CanceledHandler Canceled;

    internal delegate void CanceledHandler();

		internal UserActionsManager()
		{
		}

    #region Internal properties

    /// <summary>
    /// Returns whether printing has been canceled by user; always false.
    /// </summary>
    internal bool IsCanceled { get { return false; } }

    #endregion

    #region Actions from state machines

    /// <summary>
    /// Cancel the printing.
    /// </summary>
    internal void Cancel()
    {
      if (Canceled != null)
      {
        Canceled();
      }
    }

    #endregion
  }
}
