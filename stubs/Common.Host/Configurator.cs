// Stand-in for the host app's Common.Configurator: configurator base, commands, and the configurator manager.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DeviceDetection;
using Common.Internal;
using Contract.Common;

namespace Common.Configurator
{
    public abstract class BaseConfigurator
    {
        private readonly IThreadSafeList<ConnectedDevice> _connectedDevices;
        protected readonly ITextLogger _logger;

        protected BaseConfigurator(ITextLogger logger, IThreadSafeList<ConnectedDevice> connectedDevices)
        {
            _logger = logger;
            _connectedDevices = connectedDevices;
        }

        public List<Guid> Features { get; } = new List<Guid>();

        public IDeviceInstance DeviceInstance { get; set; }

        /// <summary>The connected devices this configurator's device instance stands for.</summary>
        public IEnumerable<Device> Devices =>
            _connectedDevices.List.Select(x => x.Device).Where(d => d.Product_ID == DeviceInstance?.Product_ID);

        public abstract bool DoCommand<TFeature, TResult>(IConfiguratorCommand<TFeature, TResult> command);
    }

    public interface IConfiguratorCommand<TFeature, TResult>
    {
        bool CanExecute(BaseConfigurator configurator);
        TResult Execute(IFeatureResolver<TFeature> resolver);
        string Error { get; }
    }

    public interface IConfiguratorImpl
    {
        BaseConfigurator Configurator { get; set; }
    }

    public interface IConfiguratorFeatures
    {
        IDeviceInstance DeviceInstance { get; set; }
        IEnumerable<Guid> Features { get; set; }
    }

    public interface IConfiguratorManager
    {
        bool ExecuteCommand<TFeature, TResult>(IConfiguratorCommand<TFeature, TResult> command);
    }

    /// <summary>Hands a command to every registered configurator that can run it.</summary>
    public class ConfiguratorManager : IConfiguratorManager
    {
        private readonly IEnumerable<BaseConfigurator> _configurators;

        public ConfiguratorManager(IEnumerable<BaseConfigurator> configurators) { _configurators = configurators; }

        /// <summary>Each command with the configurators it was handed to.</summary>
        public readonly List<KeyValuePair<object, BaseConfigurator>> Dispatched = new List<KeyValuePair<object, BaseConfigurator>>();

        public bool ExecuteCommand<TFeature, TResult>(IConfiguratorCommand<TFeature, TResult> command)
        {
            var targets = _configurators.Where(c => command.CanExecute(c)).ToList();
            lock (Dispatched)
                Dispatched.AddRange(targets.Select(c => new KeyValuePair<object, BaseConfigurator>(command, c)));
            return targets.Count > 0 && targets.All(c => c.DoCommand(command));
        }
    }

    /// <summary>
    /// A host command for one device and feature: runs the resolver method named Method with Item
    /// (Set, Get, Add, Delete, Count, GetAt, Rename, Duplicate, Import) and keeps its answer.
    /// </summary>
    public class FeatureCommand<TFeature> : IConfiguratorCommand<TFeature, bool>
    {
        public FeatureCommand(Device device, string method, object item, params object[] extra)
        {
            Device = device;
            Method = method;
            Item = item;
            Extra = extra;
        }

        public Device Device { get; }
        public string Method { get; }
        public object Item { get; private set; }
        public object[] Extra { get; }
        public bool Result { get; private set; }
        public string Error { get; protected set; }

        public virtual bool CanExecute(BaseConfigurator configurator) =>
            configurator.DeviceInstance?.Product_ID == Device.Product_ID && configurator.Features.Contains(FeatureId);

        private static bool Fits(System.Reflection.ParameterInfo[] parameters, object[] args) =>
            parameters.Length == args.Length && parameters.Zip(args, (p, a) =>
                (p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).IsInstanceOfType(a)).All(x => x);

        private static Guid FeatureId => (Guid)typeof(TFeature).GetField("_id").GetValue(null);

        public bool Execute(IFeatureResolver<TFeature> resolver)
        {
            if (resolver == null)
            {
                Error = $"{typeof(TFeature).Name} is not resolved";
                return false;
            }
            var args = Extra.Concat(new[] { Item }).ToArray();
            var method = resolver.GetType().GetMethods().FirstOrDefault(m => m.Name == Method && Fits(m.GetParameters(), args));
            if (method == null)
            {
                Error = $"{Method}({typeof(TFeature).Name}) is not resolved";
                return false;
            }
            Result = (bool)method.Invoke(resolver, args);
            Item = args.Last();
            if (!Result)
                Error = $"{Method}({typeof(TFeature).Name}) failed";
            return Result;
        }
    }

    /// <summary>Asks the configurator of a device to apply its settings again (software mode).</summary>
    public class RefreshSettingsCommand : FeatureCommand<Contract.Feature.Mode.FeatureMode>
    {
        public RefreshSettingsCommand(ITextLogger logger, Device device)
            : base(device, "Set", new Contract.Feature.Mode.FeatureMode { Device = device, Mode = Contract.Feature.Mode.DeviceMode.SOFTWARE })
        {
        }
    }
}
