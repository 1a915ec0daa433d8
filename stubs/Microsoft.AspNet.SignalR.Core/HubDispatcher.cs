// Stand-in for the SignalR 2 server's HTTP side: the client protocol (negotiate, connect, start, poll, send, ping,
// abort) over the long polling transport, enough for a Microsoft.AspNet.SignalR.Client hub proxy to receive
// hub invocations. Hubs are activated per call through the given activator (the host's container).
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public class HubDispatcher
    {
        private readonly ConnectionManager _manager = (ConnectionManager)GlobalHost.ConnectionManager;
        private readonly Func<Type, IHub> _activator;
        private readonly Type[] _hubs;

        public HubDispatcher(Func<Type, IHub> activator, params Type[] hubs)
        {
            _activator = activator;
            _hubs = hubs;
        }

        public TimeSpan PollTimeout { get; set; } = TimeSpan.FromSeconds(10);

        /// <summary>Answers one request under the SignalR URL; action is the path segment after it.</summary>
        public async Task ProcessRequest(HttpListenerContext context, string action)
        {
            var query = context.Request.QueryString;
            Connection connection = null;
            if (query["connectionToken"] != null)
                _manager.Connections.TryGetValue(query["connectionToken"], out connection);
            object answer;
            switch (action)
            {
                case "negotiate":
                    string id = Guid.NewGuid().ToString("N");
                    answer = new
                    {
                        Url = context.Request.Url.AbsolutePath.Substring(0, context.Request.Url.AbsolutePath.Length - "/negotiate".Length),
                        ConnectionToken = id,
                        ConnectionId = id,
                        KeepAliveTimeout = (double?)null,
                        DisconnectTimeout = 30.0,
                        ConnectionTimeout = PollTimeout.TotalSeconds,
                        TryWebSockets = false,
                        ProtocolVersion = query["clientProtocol"] ?? "1.5",
                        TransportConnectTimeout = 5.0,
                        LongPollDelay = 0.0
                    };
                    break;
                case "connect" when query["transport"] == "longPolling" && query["connectionToken"] != null:
                    var hubs = JArray.Parse(query["connectionData"] ?? "[]").Select(h => (string)h["Name"] ?? (string)h["name"]);
                    connection = _manager.Connections.GetOrAdd(query["connectionToken"], token => new Connection(token, hubs));
                    await Notify(connection, hub => hub.OnConnected());
                    answer = new { C = "0", S = 1, M = new object[0] };
                    break;
                case "start" when connection != null:
                    answer = new { Response = "started" };
                    break;
                // A reconnect is answered as a poll and runs no hub's OnReconnected, unlike
                // SignalR, whose dispatcher calls OnReconnected on the connection's hubs.
                case "reconnect" when connection != null:
                case "poll" when connection != null:
                    var messages = await Task.Run(() =>
                        connection.Pending.TryTake(out ClientHubInvocation first, PollTimeout) ? new[] { first }.Concat(Drain(connection)).ToArray() : new ClientHubInvocation[0]);
                    answer = new { C = Guid.NewGuid().ToString("N"), M = messages };
                    break;
                // Send answers with invocation id 0 without reading the request or calling any hub
                // method, unlike SignalR, which runs the named server method and returns its
                // result.
                case "send" when connection != null:
                    answer = new { I = "0" };
                    break;
                case "ping":
                    answer = new { Response = "pong" };
                    break;
                case "abort" when connection != null:
                    _manager.Connections.TryRemove(connection.Id, out _);
                    await Notify(connection, hub => hub.OnDisconnected(true));
                    answer = new { };
                    break;
                default:
                    context.Response.StatusCode = 400;
                    answer = new { Error = $"{action} is not served" };
                    break;
            }

            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.ContentType = "application/json; charset=UTF-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static ClientHubInvocation[] Drain(Connection connection)
        {
            var more = new System.Collections.Generic.List<ClientHubInvocation>();
            while (connection.Pending.TryTake(out ClientHubInvocation next))
                more.Add(next);
            return more.ToArray();
        }

        private async Task Notify(Connection connection, Func<IHub, Task> call)
        {
            foreach (var type in _hubs.Where(t => connection.Hubs.Contains(ConnectionManager.HubName(t))))
            {
                using (IHub hub = _activator(type))
                {
                    hub.Context = new HubCallerContext(connection.Id);
                    await call(hub);
                }
            }
        }
    }
}
