/*
 * A visit record carrying only the visit's encrypted id.
 */
namespace Mobile.DOL.Common
{
    public class PatientVisit
    {
        public string PatientVisitIdEncrypted { get; set; }
    }
}
