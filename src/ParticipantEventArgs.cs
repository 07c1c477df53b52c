/*
 * Two event-argument types that add nothing to EventArgs.
 */
using System;

namespace Mobile.Android
{
    public class ParticipantCapturedEventArgs : EventArgs
    {
    }

    public class ParticipantClickedEventArgs : EventArgs
    {
    }
}
