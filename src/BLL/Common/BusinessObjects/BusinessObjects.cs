/*
 * Plain data holders with no behavior: an insurer with flags saying which subscriber fields it
 * requires, a patient's stored insurance filling those fields, and a visit wrapping a
 * PatientVisit.
 */
using System;
using Mobile.DOL.Common;

namespace Mobile.BLL.Common.BusinessObjects
{
    /// <summary>
    /// An insurer, and which of the subscriber's details it requires.
    /// </summary>
    public class RetailInsuranceInfo
    {
        public string InsuranceId { get; set; }
        public string InsuranceName { get; set; }
        public bool RequiresSubscriberId { get; set; }
        public bool RequiresAlternateInsuranceName { get; set; }
        public bool RequiresSubscriberName { get; set; }
        public bool RequiresSubscriberDateOfBirth { get; set; }
    }

    public class PatientRetailInsuranceInfo
    {
        public string PatientInsuranceId { get; set; }
        public string InsuranceId { get; set; }
        public string SubscriberId { get; set; }
        public string AlternateInsuranceName { get; set; }
        public string SubscriberFirstName { get; set; }
        public string SubscriberLastName { get; set; }
        /// <summary>
        /// Nullable, so an absent date of birth stays null rather than DateTime's minimum.
        /// </summary>
        public DateTime? SubscriberDob { get; set; }
    }

    public class Visit
    {
        public PatientVisit PatientVisit { get; set; }
    }
}
