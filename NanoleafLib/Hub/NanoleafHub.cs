/*
 * SignalR hub published to clients under the name NanoleafHub. Each connect, disconnect and
 * reconnect event passes the caller's connection id to the injected INanoleafHubManager and then
 * runs the base SignalR handling. When no manager is injected, the null-conditional calls skip
 * that step and only the base handling runs.
 */
using System.Threading.Tasks;
using Common.Internal;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;

namespace NanoleafLib.Hub
{
    [HubName("NanoleafHub")]
    public class NanoleafHub : Microsoft.AspNet.SignalR.Hub
    {
        private readonly ITextLogger _logger;
        private readonly INanoleafHubManager _manager;

        public NanoleafHub(ITextLogger logger, INanoleafHubManager manager)
        {
            _logger = logger;
            _manager = manager;
        }

        public override Task OnConnected()
        {
            _manager?.OnConnected(Context.ConnectionId);
            return base.OnConnected();
        }

        public override Task OnDisconnected(bool stopCalled)
        {
            _manager?.OnDisconnected(stopCalled, Context.ConnectionId);
            return base.OnDisconnected(stopCalled);
        }

        public override Task OnReconnected()
        {
            _manager?.OnReconnected(Context.ConnectionId);
            return base.OnReconnected();
        }
    }
}
