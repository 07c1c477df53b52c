/*
 * Holds the Intent extra keys that screens share, each valued as the text of its own name; the
 * launcher in Program sets the first five: the patient id, plus the update or payment flag and its
 * insurance or visit JSON.
 */
namespace Mobile.Android
{
    /// <summary>
    /// Keys of the intent extras that the app's screens pass to each other.
    /// </summary>
    public class ApplicationSession
    {
        public const string EXTRA_PATIENT_ID_ENCRYPTED = "EXTRA_PATIENT_ID_ENCRYPTED";
        public const string EXTRA_UPDATE_INSURANCE = "EXTRA_UPDATE_INSURANCE";
        public const string EXTRA_PATIENT_INSURANCE = "EXTRA_PATIENT_INSURANCE";
        public const string EXTRA_PAYMENT_SCREEN_ADD_INSURANCE = "EXTRA_PAYMENT_SCREEN_ADD_INSURANCE";
        public const string EXTRA_PATIENT_VISIT = "EXTRA_PATIENT_VISIT";
        public const string EXTRA_ADD_INSURANCE = "EXTRA_ADD_INSURANCE";
        public const string EXTRA_PATIENT_RETAIL_INSURANCE = "EXTRA_PATIENT_RETAIL_INSURANCE";
        public const string EXTRA_PATIENT_INSURANCE_COPAY_EXISTS = "EXTRA_PATIENT_INSURANCE_COPAY_EXISTS";
        public const string EXTRA_PATIENT_INSURANCE_COPAY = "EXTRA_PATIENT_INSURANCE_COPAY";
    }
}
