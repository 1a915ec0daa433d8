// Stand-in for the service host's part: builds the SimpleInjector container as the host does (host stand-ins,
// NanoleafPackage.RegisterServices, Verify), creates the registry key the installer creates, raises the host's
// "user settings loaded" event and serves the Web API (api/{controller}/{action}) and SignalR (signalr/...) on a
// loopback URL, bridging System.Net.HttpListener to System.Web.Http's HttpServer, and the host's connected devices
// (host/devices) for the host UI stand-in.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using Common.ChromaSDKLib;
using Common.Configurator;
using Common.DeviceCallbacks;
using Common.DeviceDetection;
using Common.Host;
using Common.Internal;
using Common.IxtelinCentral.Accounts;
using Common.IxtelinCentral.Updates;
using Common.LightingLib;
using Common.MappingsLib;
using Common.ProfileLib;
using Common.Storage;
using Common.Storage.Basic;
using Contract.Central;
using Contract.Feature.Mode;
using Contract.LedBrightnessLib;
using Contract.UISettingsLib;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Infrastructure;
using Microsoft.Win32;
using Newtonsoft.Json;
using NanoleafLib;
using NanoleafLib.Hub;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Integration.WebApi;

namespace ServiceStart
{
    public sealed class ServiceHost : IDisposable
    {
        public const string NanoleafKey = @"SOFTWARE\Ixtelin\Synapse3\IxtelinNanoleaf";

        private readonly HttpListener _listener = new HttpListener();
        private readonly HttpMessageInvoker _webApi;
        private readonly HubDispatcher _hubs;

        private ServiceHost(Container container, HttpConfiguration config, string url)
        {
            Container = container;
            Url = url;
            _webApi = new HttpMessageInvoker(new HttpServer(config));
            _hubs = new HubDispatcher(type => (IHub)container.GetInstance(type), typeof(NanoleafHub));
            _listener.Prefixes.Add(url);
            _listener.Start();
            Task.Run(Serve);
        }

        public Container Container { get; }

        public string Url { get; }

        private static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;

        /// <summary>The container with the host's services and the plug-in's package, verified.</summary>
        public static Container BuildContainer(HttpConfiguration config, string storageRoot)
        {
            var container = new Container();
            var logger = new TextLogger();
            container.RegisterSingleton<ITextLogger>(logger);
            container.RegisterSingleton<IAccounts>(new Accounts());
            container.RegisterSingleton<IUpdates>(new Updates());
            var connected = new ConnectedDeviceList(logger);
            container.RegisterSingleton<IThreadSafeList<ConnectedDevice>>(connected);
            container.RegisterSingleton<IDeviceDetection>(new DeviceDetection(connected));
            container.RegisterSingleton<IConfiguratorManager>(() => new ConfiguratorManager(container.GetAllInstances<BaseConfigurator>()));
            container.RegisterSingleton<IChromaSDKManager>(new ChromaSDKManager());
            container.RegisterSingleton<IChromaLightingState>(new ChromaLightingState());
            container.RegisterSingleton<IChromaLightingManager>(new ChromaLightingManager());
            container.RegisterSingleton<ILightingEffectsManager>(new LightingEffectsManager());
            container.RegisterSingleton<ISystemEvents>(new Common.Host.SystemEvents());
            container.RegisterSingleton(new Utility(storageRoot));
            var writer = new JsonFileWriter();
            container.RegisterSingleton<IServerWriter>(writer);
            container.RegisterSingleton<ILocalWriter>(writer);
            container.RegisterSingleton<IMappingsChecker>(new MappingsChecker());
            container.RegisterSingleton<IMappingCallbackManager>(new MappingCallbackManager());
            // The host's generic resolvers (Id 0), one singleton each, beside which plug-ins append their own.
            void Append<TService, TImpl>() where TImpl : class, TService => container.AppendToCollection(typeof(TService), Lifestyle.Singleton.CreateRegistration<TImpl>(container));
            Append<IDeviceFeatureResolver<FeatureMode>, Resolver.Hardware.DeviceFeatureResolver<FeatureMode>>();
            Append<IDeviceFeatureResolver<LedBrightness>, Resolver.Hardware.DeviceFeatureResolver<LedBrightness>>();
            Append<IDeviceMappingsResolver, Resolver.Hardware.DeviceMappingsResolver>();
            Append<IDataFeatureResolver<UISettings>, Resolver.Storage.FeatureDataResolver<UISettings>>();
            Append<IDataProfileResolver, Resolver.Storage.ProfileLib.ProfileDataResolver>();
            Append<IDataFeatureResolver<LedBrightness>, Resolver.Storage.FeatureDataResolver<LedBrightness>>();
            Append<IDataMappingsResolver, Resolver.Storage.MappingsLib.MappingsDataResolver>();

            new NanoleafPackage().RegisterServices(container);

            container.RegisterWebApiControllers(config);
            container.Verify();
            return container;
        }

        /// <summary>Starts the service as the host does, on url (default: the NANOLEAF_SERVICE_URL setting).</summary>
        public static ServiceHost Start(string url = null, string storageRoot = null)
        {
            Registry.LocalMachine.CreateSubKey(NanoleafKey).Dispose();

            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}");
            var container = BuildContainer(config, storageRoot ?? Setting("NANOLEAF_HOST_STORAGE",
                Path.Combine(Path.GetTempPath(), "nanoleaf-host-storage")));
            config.DependencyResolver = new SimpleInjectorWebApiDependencyResolver(container);
            config.EnsureInitialized();

            var host = new ServiceHost(container, config, url ?? Setting("NANOLEAF_SERVICE_URL", "http://localhost:54235/"));
            ((Accounts)container.GetInstance<IAccounts>()).UserSettingsLoaded(UserSettingsChangedEnum.Login);
            return host;
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            try
            {
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                if (path[0] == "signalr")
                {
                    await _hubs.ProcessRequest(context, path.Last());
                    return;
                }
                if (string.Join("/", path) == "host/devices")
                {
                    // The host's connected devices, which its UI keeps as the plugged-device list.
                    var devices = Container.GetInstance<IThreadSafeList<ConnectedDevice>>().List.Select(d => d.Device);
                    byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(devices));
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(json, 0, json.Length);
                    context.Response.Close();
                    return;
                }

                var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
                if (context.Request.HasEntityBody)
                {
                    request.Content = new StreamContent(context.Request.InputStream);
                    if (context.Request.ContentType != null)
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", context.Request.ContentType);
                }
                using (var response = await _webApi.SendAsync(request, CancellationToken.None))
                {
                    context.Response.StatusCode = (int)response.StatusCode;
                    if (response.Content != null)
                    {
                        context.Response.ContentType = response.Content.Headers.ContentType?.ToString();
                        byte[] body = await response.Content.ReadAsByteArrayAsync();
                        context.Response.OutputStream.Write(body, 0, body.Length);
                    }
                }
                context.Response.Close();
            }
            catch (ObjectDisposedException)
            {
                // The listener has already answered this request itself (411 for a body without its length).
            }
        }

        public void Dispose()
        {
            _listener.Close();
            Container.GetInstance<Contract.NanoleafLib.INanoDeviceDetection>().Stop();
        }

        /// <summary>ServiceStart [url]: serves until Enter is pressed.</summary>
        public static void Main(string[] args)
        {
            using (var host = Start(args.FirstOrDefault()))
            {
                Console.WriteLine($"Nanoleaf service on {host.Url} (Enter stops it)");
                Console.ReadLine();
            }
        }
    }
}
