/*
 * Declares handler signatures for the participant captured and clicked events, each following the
 * standard sender-plus-event-args pattern.
 */
namespace Mobile.Android
{
    #region [ ParticipantCaptured Event ]

    public delegate void ParticipantCapturedEventHandler(object sender, ParticipantCapturedEventArgs args);

    #endregion

    #region [ ParticipantClicked Event ]

    public delegate void ParticipantClickedEventHandler(object sender, ParticipantClickedEventArgs args);

    #endregion
}
