/*
 * Lists the notification kinds as an enum.
 */
namespace Mobile.Android
{
    public enum NotificationType
    {
        /// <summary>
        /// Value zero, so default-initialized fields read as None.
        /// </summary>
        None,
        DoctoryIsReady,
        ViewDischarge,
        DiagnosticOrderReady,
        DiagnosticResultReady,
        OnGoingCall,
        InactivityWarning,
        InactivityLogout
    }
}
