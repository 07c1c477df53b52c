/*
 * Declares a three-state step status enum and the StepChanged handler signature.
 */
using Mobile.BL.Manager;

namespace Mobile.Android.Manager
{
    public enum EVisitStepStatus
    {
        /// <summary>
        /// Zero, so it is the default value.
        /// </summary>
        NotStarted,
        InProgress,
        Complete
    }

    public delegate void StepChanged(object sender, StepChangedEventArgs args);
}
