using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Http;
using Common.Configurator;
using Common.Internal;
using Contract.Common;
using Contract.NanoleafLib;
using ControllerStandIn;
using SimpleInjector;
using ServiceStart;
using Tests;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Configurator.Tests
{
    /// <summary>The container as the service start builds it, on a fresh storage root, beside a Canvas controller stand-in.</summary>
    public sealed class Rig : IDisposable
    {
        public static readonly Device Aurora = new Device { Product_ID = 0x303, Handle = 1 };
        public readonly string Root;
        public readonly NanoleafDevice Controller;
        public readonly Container Container;

        public Rig(string root = null)
        {
            // Without a root, each rig gets its own directory named by a GUID in "N" form (32 hex
            // digits, no hyphens). Passing a root lets a second rig reuse the first one's data and
            // storage.
            Root = root ?? Path.Combine(Path.GetTempPath(), "nanoleaf-configurator-tests", Guid.NewGuid().ToString("N"));
            Controller = new NanoleafDevice(FreePorts.Tcp(), FreePorts.Udp(), "NL29", new[] { new[] { 11, 0, 0, 0 }, new[] { 22, 100, 0, 60 } });
            Environment.SetEnvironmentVariable("NANOLEAF_DATA_DIR", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("NANOLEAF_CONTROLLER_PORT", Controller.Port.ToString());
            Container = ServiceHost.BuildContainer(new HttpConfiguration(), Path.Combine(Root, "storage"));
        }

        public IConfiguratorManager Manager => Container.GetInstance<IConfiguratorManager>();

        public INanoDeviceDetection Detection => Container.GetInstance<INanoDeviceDetection>();

        /// <summary>Pairs the detection with the stand-in as the program does; the Canvas device.</summary>
        public Device Pair()
        {
            // Pairing mode is on only for the PairController call; if pairing fails, the exception
            // leaves it on.
            Controller.PairingMode = true;
            if (!Detection.PairController("127.0.0.1"))
                throw new InvalidOperationException("pairing failed");
            Controller.PairingMode = false;
            return Detection.GetRawDevice();
        }

        /// <summary>Runs a host command through the configurator manager.</summary>
        public FeatureCommand<T> Run<T>(Device device, string method, object item, params object[] extra)
        {
            // The command is returned so the caller can read its Result, Error and Item after
            // ExecuteCommand.
            var command = new FeatureCommand<T>(device, method, item, extra);
            Manager.ExecuteCommand(command);
            return command;
        }

        /// <summary>Runs a host command that must succeed; the item it answers.</summary>
        public TItem Ok<T, TItem>(Device device, string method, TItem item, params object[] extra)
        {
            var command = Run<T>(device, method, item, extra);
            // When Result is false, the test fails with the command's Error as its message; the
            // cast below throws if Item is not a TItem.
            Xunit.Assert.True(command.Result, command.Error);
            return (TItem)command.Item;
        }

        /// <summary>What the host's device resolver of TSent (Id 0) was sent.</summary>
        public List<TSent> Sent<TSent>() => Container.GetAllInstances<IDeviceFeatureResolver<TSent>>()
            .OfType<Resolver.Hardware.DeviceFeatureResolver<TSent>>().Single().Sent;

        /// <summary>
        /// Single throws unless exactly one registered mappings resolver is the hardware type.
        /// </summary>
        public List<object> SentMappings => Container.GetAllInstances<Common.MappingsLib.IDeviceMappingsResolver>()
            .OfType<Resolver.Hardware.DeviceMappingsResolver>().Single().Sent;

        public void Dispose()
        {
            Detection.Stop();
            Controller.Dispose();
        }
    }
}
