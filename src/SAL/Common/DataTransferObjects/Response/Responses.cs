/*
 * Shapes of the backend's JSON replies: every reply has Successful and Messages, and the two
 * subclasses add the insurer list with field labels and a save-by-default flag, or the visit's
 * chosen insurance and copay.
 */
using System.Collections.Generic;
using Mobile.BLL.Common.BusinessObjects;

namespace Mobile.SAL.Common.DataTransferObjects.Response
{
    public class ServiceResponse
    {
        public bool Successful { get; set; }
        /// <summary>
        /// Starts as an empty list, so a reply that omits messages still gives a list.
        /// </summary>
        public List<string> Messages { get; set; } = new List<string>();
    }

    public class GetInsuranceInfoResponse : ServiceResponse
    {
        public List<RetailInsuranceInfo> RetailInsuranceInfo { get; set; }
        public string InsuranceNameLabel { get; set; }
        public string SubscriberIdLabel { get; set; }
        public string SubscriberFirstNameLabel { get; set; }
        public string SubscriberLastNameLabel { get; set; }
        public string SubscriberDOBLabel { get; set; }
        public bool InsuranceSaveForFutureVisitsDefaultValue { get; set; }
    }

    /// <summary>
    /// Copay is null when the insurer has none.
    /// </summary>
    public class UseSavedOrNewInsuranceInfoResponse : ServiceResponse
    {
        public PatientRetailInsuranceInfo PatientRetailInsuranceInfo { get; set; }
        public decimal? Copay { get; set; }
    }
}
