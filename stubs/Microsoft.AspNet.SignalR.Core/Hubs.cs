// Stand-in for the SignalR 2 server's hub model (Microsoft.AspNet.SignalR): Hub, HubName, GlobalHost and hub contexts.
// A hub context's Clients.All.X(args) queues the invocation {H, M, A} on every connection of that hub.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Hubs;
using Microsoft.AspNet.SignalR.Infrastructure;

namespace Microsoft.AspNet.SignalR
{
    public interface IHub : IDisposable
    {
        HubCallerContext Context { get; set; }
        Task OnConnected();
        Task OnDisconnected(bool stopCalled);
        Task OnReconnected();
    }

    /// <summary>
    /// Unlike SignalR's Hub, this one has no Clients or Groups properties.
    /// </summary>
    public abstract class Hub : IHub
    {
        public HubCallerContext Context { get; set; }
        public virtual Task OnConnected() => Task.FromResult(0);
        public virtual Task OnDisconnected(bool stopCalled) => Task.FromResult(0);
        public virtual Task OnReconnected() => Task.FromResult(0);
        /// <summary>
        /// Dispose does nothing and offers no protected virtual Dispose(bool), unlike SignalR's
        /// Hub, whose Dispose calls that overridable method.
        /// </summary>
        public void Dispose() { }
    }

    public class HubCallerContext
    {
        public HubCallerContext(string connectionId) { ConnectionId = connectionId; }
        public string ConnectionId { get; }
    }

    public interface IHubContext
    {
        IHubConnectionContext<dynamic> Clients { get; }
    }

    public static class GlobalHost
    {
        public static IConnectionManager ConnectionManager { get; } = new ConnectionManager();
    }
}

namespace Microsoft.AspNet.SignalR.Hubs
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HubNameAttribute : Attribute
    {
        public HubNameAttribute(string hubName) { HubName = hubName; }
        public string HubName { get; }
    }

    public interface IHubConnectionContext<T>
    {
        T All { get; }
    }

    /// <summary>A hub invocation as it goes to a client.</summary>
    public class ClientHubInvocation
    {
        public string H { get; set; }
        public string M { get; set; }
        public object[] A { get; set; }
    }
}

namespace Microsoft.AspNet.SignalR.Infrastructure
{
    public interface IConnectionManager
    {
        IHubContext GetHubContext<T>() where T : IHub;
    }

    /// <summary>One client connection: the hubs it joined and the invocations waiting for it.</summary>
    public class Connection
    {
        public Connection(string id, IEnumerable<string> hubs) { Id = id; Hubs = new HashSet<string>(hubs, StringComparer.OrdinalIgnoreCase); }
        public string Id { get; }
        public HashSet<string> Hubs { get; }
        public BlockingCollection<ClientHubInvocation> Pending { get; } = new BlockingCollection<ClientHubInvocation>();
    }

    public class ConnectionManager : IConnectionManager
    {
        public ConcurrentDictionary<string, Connection> Connections { get; } = new ConcurrentDictionary<string, Connection>();

        public static string HubName(Type hub) => hub.GetCustomAttribute<HubNameAttribute>()?.HubName ?? hub.Name;

        public IHubContext GetHubContext<T>() where T : IHub => new HubContext(this, HubName(typeof(T)));

        private class HubContext : IHubContext, IHubConnectionContext<object>
        {
            public HubContext(ConnectionManager manager, string hub) { All = new ClientProxy(manager, hub); }
            public IHubConnectionContext<dynamic> Clients => this;
            public object All { get; }
        }

        private class ClientProxy : DynamicObject
        {
            private readonly ConnectionManager _manager;
            private readonly string _hub;
            public ClientProxy(ConnectionManager manager, string hub) { _manager = manager; _hub = hub; }

            public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
            {
                foreach (var c in _manager.Connections.Values.Where(c => c.Hubs.Contains(_hub)))
                    c.Pending.Add(new ClientHubInvocation { H = _hub, M = binder.Name, A = args });
                result = Task.FromResult(0);
                return true;
            }
        }
    }
}
