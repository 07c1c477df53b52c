/*
 * Declares delegate types for handlers that receive a pharmacy adapter item.
 */
using Mobile.Android.Adapters.AdapterObjects;

namespace Mobile.Android.Adapters
{
    #region [ Pharmacy Event Args ]

    /// <summary>
    /// Also passes an integer index alongside the item.
    /// </summary>
    public delegate void PharmacyButtonEvent(PharmacyAdapterItem listItem, int index);

    public delegate void PharmacyEvent(PharmacyAdapterItem pharmacy);

    #endregion
}
