using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using ControllerStandIn;
using Contract.NanoleafLib;
using Microsoft.Win32;
using ServiceStart;
using Tests;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Service.Tests
{
    /// <summary>A controller stand-in and the service started as the host starts it, on free loopback ports.</summary>
    public sealed class Rig : IDisposable
    {
        /// <summary>
        /// A fresh GUID folder per rig keeps the data and storage of one rig apart from another;
        /// nothing here deletes it.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "nanoleaf-tests", Guid.NewGuid().ToString("N"));
        public readonly NanoleafDevice Device;
        public readonly ServiceHost Service;
        public readonly List<NanoleafStatus> Statuses = new List<NanoleafStatus>();
        private readonly HttpClient _http = new HttpClient();

        public Rig(string model = "NL29", bool broadcaster = true)
        {
            // Passing false lets the delete pass quietly when the key is absent, so every rig
            // starts without values an earlier rig left under it.
            Registry.LocalMachine.DeleteSubKeyTree(ServiceHost.NanoleafKey, false);
            // The broadcaster argument decides whether the broadcaster key exists, so a test can
            // run the service both with and without it.
            if (broadcaster)
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Ixtelin\Synapse3\IxtelinChromaBroadcaster").Dispose();
            else
                Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Ixtelin\Synapse3\IxtelinChromaBroadcaster", false);
            int ssdp = FreePorts.Udp();
            Device = new NanoleafDevice(FreePorts.Tcp(), ssdp, model, new[] { new[] { 11, 0, 0, 0 }, new[] { 22, 100, 0, 60 } });
            // These variables must be set before ServiceHost.Start so that the service picks them
            // up when it starts.
            Environment.SetEnvironmentVariable("NANOLEAF_DATA_DIR", Path.Combine(Root, "data"));
            Environment.SetEnvironmentVariable("NANOLEAF_DISCOVERY_ENDPOINT", "127.0.0.1:" + ssdp);
            Environment.SetEnvironmentVariable("NANOLEAF_CONTROLLER_PORT", Device.Port.ToString());
            Environment.SetEnvironmentVariable("NANOLEAF_DISCOVERY_MS", "500");
            Environment.SetEnvironmentVariable("NANOLEAF_POLL_MS", "200");
            Environment.SetEnvironmentVariable("NANOLEAF_PAIRING_SECONDS", "3");
            // The service listens on a second free TCP port; the URL ends in "/", which Call
            // relies on when it appends the path.
            Service = ServiceHost.Start($"http://127.0.0.1:{FreePorts.Tcp()}/", Path.Combine(Root, "storage"));
            var detection = Get<INanoDeviceDetection>();
            // Both events feed one list under a lock, because handlers can run on other threads
            // while Saw reads the list.
            detection.NanoleafStatusChanged += a => { lock (Statuses) Statuses.Add(a.Status); };
            detection.NanoleafStatusChangedSR += a => { lock (Statuses) Statuses.Add(a.Status); };
        }

        /// <summary>
        /// Resolves T from the running service's container, so tests reach the same instances the
        /// service uses.
        /// </summary>
        public T Get<T>() where T : class => (T)Service.Container.GetInstance(typeof(T));

        /// <summary>Sends verb to api/nanoleaf/action; the status code and the body.</summary>
        public (HttpStatusCode, string) Call(string verb, string action)
        {
            var request = new HttpRequestMessage(new HttpMethod(verb), Service.Url + "api/nanoleaf/" + action);
            // A PUT is sent with an empty body, not none.
            if (verb == "PUT")
                request.Content = new StringContent(string.Empty);
            // Blocks on the async calls, so Call is synchronous.
            using (var response = _http.SendAsync(request).Result)
                return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        public string Put(string action) => Call("PUT", action).Item2;

        /// <summary>Pairs through putfindcontroller while the stand-in is in pairing mode.</summary>
        public void Pair()
        {
            Device.PairingMode = true;
            // The service answers "true" on success; any other body throws, and pairing mode then
            // stays on.
            if (Put("putfindcontroller?ip=127.0.0.1") != "true")
                throw new InvalidOperationException("pairing failed");
            Device.PairingMode = false;
        }

        public bool Saw(NanoleafStatus status, int milliseconds = 3000)
        {
            // Checks every 20 ms until the deadline, about 150 checks with the default 3000.
            // Statuses is never cleared, so a status raised earlier in the rig's life also counts.
            for (var end = DateTime.UtcNow.AddMilliseconds(milliseconds); DateTime.UtcNow < end; Thread.Sleep(20))
                lock (Statuses)
                    if (Statuses.Contains(status))
                        return true;
            return false;
        }

        public void Dispose()
        {
            Service.Dispose();
            Device.Dispose();
            _http.Dispose();
        }
    }
}
