/*
 * Holds a cancel flag for a user action and notifies subscribers when it is set; Reset clears the
 * flag for the next action.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.StateMachines.PrintStateMachine
{
    /// <summary>
    /// The user actions manager for prescan preview.
    /// </summary>
    internal class UserActionsManager
    {
        /// <summary>
        /// Initializes a new instance of the UserActionsManager class.
        /// </summary>
        internal UserActionsManager()
        {
            // Starts in the not-canceled state.
            this.Reset();
        }

        /// <summary>
        /// Occurs when the user action is canceled.
        /// </summary>
        internal event CanceledHandler Canceled;

        /// <summary>
        /// Canceled delegate object
        /// </summary>
        internal delegate void CanceledHandler();

        /// <summary>
        /// Gets a value indicating whether this instance is canceled.
        /// True: cancelled.
        /// False: not-canceled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is canceled; otherwise, <c>false</c>.
        /// </value>
        internal bool IsCanceled { get; private set; }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        internal void Cancel()
        {
            // The flag is set before subscribers run, so handlers already see IsCanceled as true.
            // With no subscribers only the flag changes, and repeated calls raise the event again.
            this.IsCanceled = true;

            if (this.Canceled != null)
            {
                this.Canceled();
            }
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        internal void Reset()
        {
            // Clears the flag without raising any event.
            this.IsCanceled = false;
        }
    }
}
