/*
 * Declares handler signatures for custom controls. Each passes the sending control first, then any
 * extra values the event carries.
 */
namespace Mobile.Android.CutomUI
{
    #region [ CheckBoxButton ]

    public delegate void CheckBoxButtonEvent(CheckBoxButton sender, bool isChecked);

    #endregion

    #region [ IdButton ]

    /// <summary>
    /// Passes a long id and an int position alongside the sender.
    /// </summary>
    public delegate void IdButtonEvent(IdButton sender, long id, int position);

    #endregion

    #region [ ToggleButtonImages ]

    /// <summary>
    /// Passes only the sender, so handlers must read any state from the control itself.
    /// </summary>
    public delegate void ToggleButtonImagesEvent(ToggleButtonImages sender);

    #endregion

    #region [ VisitItemList ]

    public delegate void VisitItemListEvent(VisitItemList sender, long id);

    #endregion
}
