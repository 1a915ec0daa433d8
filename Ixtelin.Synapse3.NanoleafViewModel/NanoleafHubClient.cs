using System;
using System.Threading.Tasks;
using Contract.NanoleafLib;
using Microsoft.AspNet.SignalR.Client;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>
    /// The UI's SignalR link to the service: listens on hub "NanoleafHub" (at {service URL}signalr) for the status
    /// pushes the service broadcasts and raises them as OnNanoleafStatusChanged, on a worker thread. One instance per
    /// process, shared by every detection view model.
    /// </summary>
    public class NanoleafHubClient
    {
        private static readonly NanoleafHubClient _instance = new NanoleafHubClient();
        private readonly object _sync = new object();
        private HubConnection _connection;
        private Task _start = Task.CompletedTask;

        public event Action<NanoleafStatus> OnNanoleafStatusChanged;

        public static NanoleafHubClient Instance()
        {
            return _instance;
        }

        /// <summary>
        /// Connects to the service's hub unless already connected or connecting (so a connection that was lost or
        /// never made is tried again). The returned task ends when the connection is up, or faults when it fails.
        /// </summary>
        public Task Start()
        {
            lock (_sync)
            {
                if (_connection == null)
                {
                    _connection = new HubConnection(NanoleafHttpClient.ServiceUrl);
                    _connection.CreateHubProxy("NanoleafHub")
                        .On<NanoleafStatus>("OnNanoleafStatusChanged", status => OnNanoleafStatusChanged?.Invoke(status));
                }
                if (_connection.State == ConnectionState.Disconnected)
                    _start = _connection.Start();
                return _start;
            }
        }
    }
}
