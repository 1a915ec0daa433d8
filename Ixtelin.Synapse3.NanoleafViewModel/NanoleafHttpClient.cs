using System;
using System.Net.Http;
using System.Threading.Tasks;
using Contract.NanoleafLib;
using Newtonsoft.Json;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>
    /// The UI's REST link to the service's NanoleafController (route api/{controller}/{action}). Actions named Put...
    /// are PUT, Get... are GET; bodies are JSON. A call that fails (service down, error status) gives the neutral
    /// answer of its method instead of throwing, since the view models call these from commands and event handlers.
    /// </summary>
    public class NanoleafHttpClient
    {
        /// <summary>Setting (environment variable) holding the service's base URL.</summary>
        public const string ServiceUrlSetting = "NANOLEAF_SERVICE_URL";
        private const string DefaultServiceUrl = "http://localhost:54235/";
        /// <summary>The most panels the plug-in lays out for one controller.</summary>
        private const int MaxPanelLimit = 30;

        private static readonly HttpClient _httpClient = new HttpClient();

        /// <summary>The service's base URL, ending in '/'.</summary>
        public static string ServiceUrl
        {
            get
            {
                var url = Environment.GetEnvironmentVariable(ServiceUrlSetting);
                url = string.IsNullOrEmpty(url) ? DefaultServiceUrl : url;
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        public static int GetMaxPanelLimit()
        {
            return MaxPanelLimit;
        }

        /// <summary>
        /// The paired controller with its panels and lighting flags; a new (empty) Controller when the service knows
        /// none or cannot be reached. Blocks until the service answers.
        /// </summary>
        public Controller GetController()
        {
            return Task.Run(() => SendAsync<Controller>(HttpMethod.Get, "getcontroller")).Result ?? new Controller();
        }

        /// <summary>The service's current status; NoStatus when it cannot be read.</summary>
        public async Task<NanoleafStatus> QueryStatus()
        {
            var status = await SendAsync<NanoleafStatus?>(HttpMethod.Put, "putquerystatus").ConfigureAwait(false);
            return status ?? NanoleafStatus.NoStatus;
        }

        public Task<bool> Discover()
        {
            return PutAsync("putdiscover");
        }

        public Task<bool> Pair()
        {
            return PutAsync("putpair");
        }

        /// <summary>Pairs with the controller at the given address.</summary>
        public Task<bool> FindController(string ip)
        {
            return PutAsync("putfindcontroller?ip=" + Uri.EscapeDataString(ip));
        }

        public Task<bool> Abort()
        {
            return PutAsync("putabort");
        }

        public Task<bool> Unpair()
        {
            return PutAsync("putunpair");
        }

        public Task<bool> PutIsControllerLightingEnabled(bool isEnabled)
        {
            return PutAsync("putiscontrollerlightingenabled?controllerlighting=" + isEnabled.ToString().ToLowerInvariant());
        }

        public Task<bool> PutIsSynapseLightingEnabled(bool isEnabled)
        {
            return PutAsync("putissynapselightingenabled?synapseLighting=" + isEnabled.ToString().ToLowerInvariant());
        }

        /// <summary>A PUT action answering a bool; false when it fails.</summary>
        private async Task<bool> PutAsync(string action)
        {
            return await SendAsync<bool?>(HttpMethod.Put, action).ConfigureAwait(false) ?? false;
        }

        /// <summary>Calls the action and reads its JSON answer; the type's default when the call fails.</summary>
        private static async Task<T> SendAsync<T>(HttpMethod method, string action)
        {
            try
            {
                using (var request = new HttpRequestMessage(method, ServiceUrl + "api/nanoleaf/" + action))
                {
                    // An empty body, so the PUT carries a Content-Length.
                    if (method == HttpMethod.Put)
                        request.Content = new StringContent(string.Empty);
                    using (var response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        if (!response.IsSuccessStatusCode)
                            return default(T);
                        var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return JsonConvert.DeserializeObject<T>(json);
                    }
                }
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
