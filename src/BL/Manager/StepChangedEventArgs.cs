/*
 * An event-argument type that adds nothing to EventArgs.
 */
using System;

namespace Mobile.BL.Manager
{
    public class StepChangedEventArgs : EventArgs
    {
    }
}
