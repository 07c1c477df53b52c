namespace Mobile.Android.Adapters.AdapterObjects
{
    /// <summary>
    /// A row of a pharmacy list.
    /// </summary>
    public class PharmacyAdapterItem
    {
    }
}
