// Stand-in for the host app's Common.Internal: logger, thread-safe lists, hub clients, device instances, feature resolvers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Internal
{
    public interface ITextLogger
    {
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string format, params object[] args);
    }

    /// <summary>Writes to the console and keeps every line.</summary>
    public class TextLogger : ITextLogger
    {
        public readonly List<string> Lines = new List<string>();
        private void Write(string level, string message)
        {
            lock (Lines) Lines.Add($"{level} {message}");
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} {message}");
        }
        public void Debug(string message) => Write("DEBUG", message);
        public void Info(string message) => Write("INFO", message);
        public void Warn(string message) => Write("WARN", message);
        public void Error(string message) => Write("ERROR", message);
        public void Error(string format, params object[] args) => Write("ERROR", string.Format(format, args));
    }

    public interface IThreadSafeList<T>
    {
        IEnumerable<T> List { get; }
        int Count { get; }
        void Add(T item);
        bool Remove(T item);
    }

    public abstract class ThreadSafeList<T> : IThreadSafeList<T>
    {
        private readonly List<T> _items = new List<T>();
        protected readonly ITextLogger _logger;

        protected ThreadSafeList(ITextLogger logger) { _logger = logger; }

        protected abstract string Name { get; }

        public IEnumerable<T> List { get { lock (_items) return _items.ToList(); } }
        public int Count { get { lock (_items) return _items.Count; } }
        public void Add(T item) { lock (_items) _items.Add(item); }
        public bool Remove(T item) { lock (_items) return _items.Remove(item); }
    }

    public class HubClient : IEquatable<HubClient>
    {
        public HubClient(string connectionId) { ConnectionId = connectionId; }
        public string ConnectionId { get; }
        public bool Equals(HubClient other) => other != null && ConnectionId == other.ConnectionId;
        public override bool Equals(object obj) => Equals(obj as HubClient);
        public override int GetHashCode() => ConnectionId?.GetHashCode() ?? 0;
    }

    public interface IHubManager<T> { }

    public static class Constants
    {
        public const uint IXTELIN_VID = 0x0E1A;
    }

    public interface IDeviceInstance
    {
        uint Edition_ID { get; }
        uint Product_ID { get; }
        string SKU_ID { get; }
        uint Vendor_ID { get; }
        uint Base_Product_ID { get; }
        string Name { get; }
        uint Type { get; }
        bool IsWireless { get; }
    }

    public interface ISupportedBasicEffectInstance
    {
        List<string> SupportedBasicEffects { get; }
    }

    /// <summary>Marker: commands reach the resolver's methods by their signatures.</summary>
    public interface IFeatureResolver<T> { }

    public interface IDataFeatureResolver<T>
    {
        uint Id { get; }
        bool Add(ref T item);
        bool Delete(T item);
        bool Get(ref T item);
        bool Set(T item);
    }

    public interface IDeviceFeatureResolver<T>
    {
        uint Id { get; }
        bool Set(T item);
    }
}
