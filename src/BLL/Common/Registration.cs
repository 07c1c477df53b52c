/*
 * Maps the insurance calls onto backend requests: each method builds a path, wraps its parameters
 * in an anonymous object as the JSON body, and returns ServiceClient.Send's task for the typed
 * response. Listing insurers is a GET to insurance, adding a patient's insurance a POST to
 * patients/{id}/insurance, updating a PUT to that path plus the patient insurance id, and choosing
 * a visit's insurance a POST to visits/{id}/insurance with the new insurer's fields nested under
 * insurance.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Mobile.SAL.Common;
using Mobile.SAL.Common.DataTransferObjects.Response;

namespace Mobile.BLL.Common
{
    /// <summary>
    /// The patient's insurance, through the backend's API; bodies name fields as the parameters do.
    /// </summary>
    public class Registration
    {
        /// <summary>
        /// Each instance has its own ServiceClient, while all of them share ServiceClient's one
        /// static HttpClient.
        /// </summary>
        readonly ServiceClient _serviceClient = new ServiceClient();

        public Task<GetInsuranceInfoResponse> GetInsuranceInfo() =>
            _serviceClient.Send<GetInsuranceInfoResponse>(HttpMethod.Get, "insurance");

        public Task<ServiceResponse> AddPatientInsuranceInfo(string patientId, string insuranceId, string subscriberId,
            string subscriberFirstName, string subscriberLastName, DateTime? subscriberDob, string alternateInsuranceName) =>
            _serviceClient.Send<ServiceResponse>(HttpMethod.Post, $"patients/{Segment(patientId)}/insurance",
                new { insuranceId, subscriberId, subscriberFirstName, subscriberLastName, subscriberDob, alternateInsuranceName });

        public Task<ServiceResponse> UpdatePatientInsuranceInfo(string patientId, string patientInsuranceId, string insuranceId, string subscriberId,
            string subscriberFirstName, string subscriberLastName, DateTime? subscriberDob, string alternateInsuranceName) =>
            _serviceClient.Send<ServiceResponse>(HttpMethod.Put, $"patients/{Segment(patientId)}/insurance/{Segment(patientInsuranceId)}",
                new { insuranceId, subscriberId, subscriberFirstName, subscriberLastName, subscriberDob, alternateInsuranceName });

        /// <summary>
        /// Uses the saved insurance patientInsuranceId for the visit or, when that is null, the new
        /// insurance given, which is saved to the patient when asked.
        /// </summary>
        public Task<UseSavedOrNewInsuranceInfoResponse> UseSavedOrNewInsurance(string patientVisitId, string patientInsuranceId, string insuranceId,
            string subscriberId, bool saveInsuranceForFutureVisits, string subscriberFirstName, string subscriberLastName,
            DateTime? subscriberDob, string alternateInsuranceName) =>
            _serviceClient.Send<UseSavedOrNewInsuranceInfoResponse>(HttpMethod.Post, $"visits/{Segment(patientVisitId)}/insurance", new
            {
                patientInsuranceId,
                saveInsuranceForFutureVisits,
                insurance = new { insuranceId, subscriberId, subscriberFirstName, subscriberLastName, subscriberDob, alternateInsuranceName }
            });

        /// <summary>
        /// Escaping keeps an id inside one path segment, so "a/b" becomes "a%2Fb"; a null id
        /// becomes an empty segment, as in patients//insurance.
        /// </summary>
        static string Segment(string id) => Uri.EscapeDataString(id ?? "");
    }
}
