/*
 * Tracks connected SignalR clients and pushes Nanoleaf status changes to them. The constructor
 * subscribes to the detection service's NanoleafStatusChangedSR event. Each status change then
 * logs the current client count and is sent as OnNanoleafStatusChanged to all clients through the
 * hub context. NanoleafHub calls the three connection methods, which add or remove NanoleafClient
 * entries in the shared list.
 */
using Common.Internal;
using Microsoft.AspNet.SignalR;
using Contract.NanoleafLib;

namespace NanoleafLib.Hub
{
    /// <summary>
    /// Implementation of a Nanoleaf Hub Manager
    /// </summary>
    public class NanoleafHubManager : INanoleafHubManager, IHubManager<NanoleafHubManager>
    {
        private readonly ITextLogger _logger;
        /// <summary>
        /// _context is assigned only in OnConnected. Until the first client connects, status
        /// changes are logged, but the null-conditional skips the broadcast.
        /// </summary>
        private IHubContext _context;
        private readonly IThreadSafeList<NanoleafClient> _clients;
        private INanoDeviceDetection _nanoDeviceDetection;

        /// <summary>
        /// Constructor of NanoleafHubManager
        /// </summary>
        public NanoleafHubManager(ITextLogger logger, IThreadSafeList<NanoleafClient> clients, INanoDeviceDetection nanoDeviceDetection)
        {
            _logger = logger;
            _clients = clients;
            _nanoDeviceDetection = nanoDeviceDetection;
            _nanoDeviceDetection.NanoleafStatusChangedSR += NanoleafStatusChanged;
        }

        public void NanoleafStatusChanged(NanoleafDeviceDetection_EventArgs args)
        {
            _logger.Debug($"NanoleafStatusChanged: sending {args.Status} to {_clients?.Count} clients.");
            _context?.Clients.All.OnNanoleafStatusChanged(args.Status);
        }

        /// <summary>
        /// Methods for client connection manipulation
        /// </summary>
        #region OnConnected | OnDisconnected | OnReconnected
        public void OnConnected(string connectionid)
        {
            _context = GlobalHost.ConnectionManager.GetHubContext<NanoleafHub>();
            _clients?.Add(new NanoleafClient(connectionid));
        }

        public void OnDisconnected(bool stopCalled, string connectionid)
        {
            // Removal passes a newly built client holding the same id, so whether it matches a
            // stored entry depends on how HubClient compares entries.
            _clients?.Remove(new NanoleafClient(connectionid));
        }

        public void OnReconnected(string connectionid)
        {
            _clients?.Add(new NanoleafClient(connectionid));
        }
        #endregion
    }
}
