using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Mobile.SAL.Common.DataTransferObjects.Response;
using Mobile.Util.Common.Logging;
using Newtonsoft.Json;

namespace Mobile.SAL.Common
{
    /// <summary>
    /// Calls the backend's API at the address in the setting MOBILE_API_URL. A call that fails
    /// returns Successful = false with the reason in Messages; it never throws.
    /// </summary>
    public class ServiceClient
    {
        static readonly HttpClient _httpClient = new HttpClient();

        static Uri BaseAddress => new Uri(Environment.GetEnvironmentVariable("MOBILE_API_URL") ?? "http://127.0.0.1:5080/");

        public async Task<T> Send<T>(HttpMethod method, string path, object body = null) where T : ServiceResponse, new()
        {
            try
            {
                var request = new HttpRequestMessage(method, new Uri(BaseAddress, path));
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using (var response = await _httpClient.SendAsync(request))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    var result = text.StartsWith("{") ? JsonConvert.DeserializeObject<T>(text) : null;
                    if (response.IsSuccessStatusCode && result != null)
                        return result;
                    // A refusal carries its reasons; any other failure gives its status.
                    return result?.Messages?.Count > 0 && !result.Successful ? result : Failed<T>($"{(int)response.StatusCode} {response.ReasonPhrase}");
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, $"{method} {path} failed");
                return Failed<T>(ex.Message);
            }
        }

        static T Failed<T>(string message) where T : ServiceResponse, new() =>
            new T { Successful = false, Messages = new List<string> { message } };
    }
}
