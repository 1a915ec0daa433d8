using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Contract.NanoleafLib;
using Ixtelin.Synapse3.Common;
using ControllerStandIn;
using Microsoft.Win32;
using Tests;
using Xunit;

namespace ViewModel.Tests
{
    /// <summary>
    /// The UI's two links to the service, NanoleafHttpClient and NanoleafHubClient, run here against the service in a
    /// process of its own (ServiceStart, as the host starts it; the UI runs apart from the service) and the controller
    /// stand-in, with the settings pointing both at this machine.
    /// </summary>
    public class ClientTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test has its own client; the
        /// tests reach the service through the ServiceUrlSetting variable.
        /// </summary>
        private readonly NanoleafHttpClient _client = new NanoleafHttpClient();

        private sealed class Service : IDisposable
        {
            public readonly NanoleafDevice Device;
            private readonly Process _process;
            /// <summary>
            /// Set by the output handler once the child reports that it serves.
            /// </summary>
            private readonly ManualResetEventSlim _serving = new ManualResetEventSlim();

            public Service()
            {
                int ssdp = FreePorts.Udp();
                Device = new NanoleafDevice(FreePorts.Tcp(), ssdp, "NL29", new[] { new[] { 11, 0, 0, 0 }, new[] { 22, 100, 0, 60 } });
                // The host machine has the broadcaster installed (the Synapse lighting flag is read only then).
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Ixtelin\Synapse3\IxtelinChromaBroadcaster").Dispose();

                // The child gets its own service URL on a free port and a GUID-named temp folder
                // for data and storage.
                string url = $"http://127.0.0.1:{FreePorts.Tcp()}/", root = Path.Combine(Path.GetTempPath(), "nanoleaf-ui-tests", Guid.NewGuid().ToString("N"));
                // ServiceStart.exe is expected next to the test assembly, found from the
                // assembly's CodeBase path.
                string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ClientTests).Assembly.CodeBase).LocalPath), "ServiceStart.exe");
                // Under Mono the exe is run through the mono command with its quoted path;
                // otherwise it is started directly.
                bool mono = Type.GetType("Mono.Runtime") != null;
                // Standard input is redirected so Dispose can close it; standard output is
                // redirected so the start line can be watched.
                var start = new ProcessStartInfo(mono ? "mono" : exe, mono ? $"\"{exe}\"" : string.Empty)
                {
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                };
                // The child receives its listening URL under the same setting name the clients
                // read.
                start.EnvironmentVariables[NanoleafHttpClient.ServiceUrlSetting] = url;
                start.EnvironmentVariables["NANOLEAF_DATA_DIR"] = Path.Combine(root, "data");
                // The child takes its storage folder from this variable, where Rig passes it to
                // ServiceHost.Start instead.
                start.EnvironmentVariables["NANOLEAF_HOST_STORAGE"] = Path.Combine(root, "storage");
                start.EnvironmentVariables["NANOLEAF_DISCOVERY_ENDPOINT"] = "127.0.0.1:" + ssdp;
                start.EnvironmentVariables["NANOLEAF_CONTROLLER_PORT"] = Device.Port.ToString();
                start.EnvironmentVariables["NANOLEAF_DISCOVERY_MS"] = "500";
                start.EnvironmentVariables["NANOLEAF_POLL_MS"] = "200";
                start.EnvironmentVariables["NANOLEAF_PAIRING_SECONDS"] = "3";
                _process = Process.Start(start);
                // The handler is attached before BeginOutputReadLine, so the start line cannot be
                // missed; e.Data is null when the stream ends, which the ?. check allows.
                _process.OutputDataReceived += (s, e) => { if (e.Data?.StartsWith("Nanoleaf service on") == true) _serving.Set(); };
                _process.BeginOutputReadLine();
                if (!_serving.Wait(60000))
                    throw new TimeoutException("the service did not start");
                // The test process is pointed at the child only once the child serves.
                Environment.SetEnvironmentVariable(NanoleafHttpClient.ServiceUrlSetting, url);
            }

            /// <summary>Enter stops the service.</summary>
            public void Dispose()
            {
                // If the child has not exited 10 s after its input closes, it is killed.
                _process.StandardInput.Close();
                if (!_process.WaitForExit(10000))
                    _process.Kill();
                Device.Dispose();
            }
        }

        /// <summary>Pairs through the client's find-by-address while the power button is held.</summary>
        private async Task Pair(Service service)
        {
            // Pairing mode is turned off again only after a successful pairing.
            service.Device.PairingMode = true;
            Assert.True(await _client.FindController("127.0.0.1"));
            service.Device.PairingMode = false;
        }

        [Fact]
        public async Task DiscoverPairsTheControllerTheSearchFinds()
        {
            using (var service = new Service())
            {
                // Pairing mode is on before Discover, so the search should also pair, leaving
                // exactly one token.
                service.Device.PairingMode = true;
                Assert.True(await _client.Discover());
                Assert.Single(service.Device.Tokens);
            }
        }

        [Fact]
        public async Task PairPairsTheDiscoveredControllerOnceThePowerButtonIsHeld()
        {
            using (var service = new Service())
            {
                // With pairing mode off the pairing cannot finish; Abort ends it, so Pair later
                // starts from nothing.
                await _client.Discover();
                await _client.Abort();
                Assert.Empty(service.Device.Tokens);
                service.Device.PairingMode = true;
                Assert.True(await _client.Pair());
                Assert.Single(service.Device.Tokens);
            }
        }

        [Fact]
        public async Task FindControllerPairsTheControllerAtTheAddress()
        {
            using (var service = new Service())
            {
                service.Device.PairingMode = true;
                Assert.True(await _client.FindController("127.0.0.1"));
                Assert.Single(service.Device.Tokens);
            }
        }

        [Fact]
        public async Task AbortEndsAPairingThatWaitsForThePowerButton()
        {
            using (var service = new Service())
            {
                // With pairing mode off, FindController gives false and the pairing is left
                // waiting for the button.
                Assert.False(await _client.FindController("127.0.0.1"));
                Assert.True(await _client.Abort());
                service.Device.PairingMode = true;
                // Pairing mode is turned on after Abort, and the test waits 1500 ms, several 200
                // ms polls. An empty token list then shows that nothing was still waiting to pair.
                await Task.Delay(1500);
                Assert.Empty(service.Device.Tokens);
            }
        }

        [Fact]
        public async Task GetControllerGivesThePairedControllerAndAnEmptyOneBefore()
        {
            using (var service = new Service())
            {
                // Before any pairing the client gives a controller with an empty DeviceID rather
                // than failing.
                Assert.Equal(string.Empty, _client.GetController().DeviceID);
                await Pair(service);
                var controller = _client.GetController();
                Assert.Equal(service.Device.SerialNo, controller.DeviceID);
                Assert.Equal(new[] { 11, 22 }, controller.Panels.Select(p => p.ID));
            }
        }

        [Fact]
        public async Task QueryStatusGivesTheServiceStatus()
        {
            using (new Service())
            {
                // Only the status that follows is checked, not FindController's result.
                await _client.FindController("127.0.0.1");
                Assert.Equal(NanoleafStatus.PAIRED, await _client.QueryStatus());
            }
        }

        [Fact]
        public async Task LightingFlagsSetByTheClientAreReadBack()
        {
            using (var service = new Service())
            {
                await Pair(service);
                // Each pass sets the two flags to opposite values, so a flag written into the
                // other's place would fail one of the passes.
                foreach (bool on in new[] { true, false })
                {
                    Assert.True(await _client.PutIsControllerLightingEnabled(on));
                    Assert.True(await _client.PutIsSynapseLightingEnabled(!on));
                    var controller = _client.GetController();
                    Assert.Equal(on, controller.IsControllerLightingEnabled);
                    Assert.Equal(!on, controller.IsSynapseLightingEnabled);
                }
            }
        }

        [Fact]
        public async Task UnpairMakesServiceAndControllerForgetThePairing()
        {
            using (var service = new Service())
            {
                await Pair(service);
                Assert.True(await _client.Unpair());
                Assert.Empty(service.Device.Tokens);
                // Unpairing also clears the service's record, so GetController again gives an
                // empty DeviceID.
                Assert.Equal(string.Empty, _client.GetController().DeviceID);
            }
        }

        [Fact]
        public async Task StatusesRaisedOnTheServiceReachTheHubClient()
        {
            using (new Service())
            {
                var received = new List<NanoleafStatus>();
                var paired = new TaskCompletionSource<bool>();
                Action<NanoleafStatus> handler = status =>
                {
                    lock (received) received.Add(status);
                    if (status == NanoleafStatus.PAIRED) paired.TrySetResult(true);
                };
                var hub = NanoleafHubClient.Instance();
                hub.OnNanoleafStatusChanged += handler;
                try
                {
                    // The hub starts before pairing so that the Pairing status raised at its start
                    // is not missed.
                    await hub.Start();
                    await _client.FindController("127.0.0.1");
                    // WhenAny gives back paired.Task only if PAIRED arrived within 10 s; otherwise
                    // it gives back the delay and Assert.Same fails.
                    Assert.Same(paired.Task, await Task.WhenAny(paired.Task, Task.Delay(10000)));
                    // The first two statuses must be Pairing and then PAIRED, in that order.
                    lock (received) Assert.Equal(new[] { NanoleafStatus.Pairing, NanoleafStatus.PAIRED }, received.Take(2).ToArray());
                }
                finally
                {
                    // Removing the handler in finally keeps it from outliving the test on the
                    // object that Instance returns.
                    hub.OnNanoleafStatusChanged -= handler;
                }
            }
        }

        [Fact]
        public async Task WithoutTheServiceTheClientGivesEmptyAnswers()
        {
            // Nothing listens on this free port, so each call below must give an empty or negative
            // answer rather than throw.
            Environment.SetEnvironmentVariable(NanoleafHttpClient.ServiceUrlSetting, $"http://127.0.0.1:{FreePorts.Tcp()}/");
            Assert.Equal(string.Empty, _client.GetController().DeviceID);
            Assert.Equal(NanoleafStatus.NoStatus, await _client.QueryStatus());
            Assert.False(await _client.Discover());
        }
    }
}
