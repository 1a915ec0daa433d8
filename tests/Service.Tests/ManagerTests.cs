/*
 * Exercises how NanoleafManager reacts to controller statuses, lighting flags and host events,
 * using services resolved from the service start's container through a Rig. Host gathers those
 * services, casting some to concrete classes that record their calls: connects, dispatched
 * commands and effect refreshes. Each case begins from a paired controller with Synapse lighting
 * on. It then raises statuses or host events, or sets manager properties, and checks the host
 * device list, the SDK path and state, the recorded calls, the registry flags under the Nanoleaf
 * key and the controller file. The last case rebuilds a container over the same storage to check
 * the login path by itself.
 */
using System.IO;
using System.Linq;
using Common.ChromaSDKLib;
using Common.Configurator;
using Common.DeviceDetection;
using Common.Host;
using Common.Internal;
using Common.IxtelinCentral.Accounts;
using Common.IxtelinCentral.Updates;
using Common.LightingLib;
using Contract.Central;
using Contract.NanoleafLib;
using Microsoft.Win32;
using NanoleafLib.Configurator;
using ServiceStart;
using Xunit;

namespace Service.Tests
{
    /// <summary>NanoleafManager's reactions, driven through the service start's container and the stand-ins.</summary>
    public class ManagerTests
    {
        /// <summary>
        /// Typed shortcuts over the Rig's container; each property resolves its service again on
        /// every read.
        /// </summary>
        private sealed class Host
        {
            public readonly Rig Rig;
            public Host(Rig rig) { Rig = rig; }
            public INanoDeviceDetection Detection => Rig.Get<INanoDeviceDetection>();
            public INanoManager Manager => Rig.Get<INanoManager>();
            public ChromaSDKManager Sdk => (ChromaSDKManager)Rig.Get<IChromaSDKManager>();
            public ChromaLightingManager Lighting => (ChromaLightingManager)Rig.Get<IChromaLightingManager>();
            public ChromaLightingState State => (ChromaLightingState)Rig.Get<IChromaLightingState>();
            public LightingEffectsManager Effects => (LightingEffectsManager)Rig.Get<ILightingEffectsManager>();
            public ConfiguratorManager Configurators => (ConfiguratorManager)Rig.Get<IConfiguratorManager>();
            public IThreadSafeList<ConnectedDevice> Devices => Rig.Get<IThreadSafeList<ConnectedDevice>>();
            /// <summary>
            /// Null before anything is recorded, otherwise the bool key of the newest Connects
            /// entry: true after pairing and false after Busy in the first case.
            /// </summary>
            public bool? LastConnect => State.Connects.Count == 0 ? (bool?)null : State.Connects.Last().Key;
            /// <summary>
            /// Only RefreshSettingsCommand dispatches aimed at a NanoleafCanvas count, so refreshes
            /// for other configurators are ignored.
            /// </summary>
            public int SettingsRefreshes => Configurators.Dispatched.Count(d => d.Key is RefreshSettingsCommand && d.Value is NanoleafCanvas);
            /// <summary>
            /// Feeds a status straight into the detection's handler without involving the
            /// controller.
            /// </summary>
            public void Raise(NanoleafStatus status) => Detection.StatusChanged(status);
        }

        /// <summary>
        /// Synapse lighting is enabled before pairing, so the device reaches the host list; the
        /// caller owns and disposes the Rig.
        /// </summary>
        private static Host PairedWithHostLighting()
        {
            var rig = new Rig();
            var host = new Host(rig);
            host.Lighting.SynapseLightingEnabled = true;
            rig.Pair();
            return host;
        }

        /// <summary>
        /// Reads a value under the Nanoleaf key in HKLM, defaulting to 0 when the value is absent;
        /// Convert accepts a DWORD returned as int.
        /// </summary>
        private static uint Flag(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(ServiceHost.NanoleafKey))
                return System.Convert.ToUInt32(key.GetValue(name, 0));
        }

        [Fact]
        public void ControllerStatusesAddRefreshAndRemoveTheHostDevice()
        {
            var host = PairedWithHostLighting();
            using (host.Rig)
            {
                // Created by pairing: file path to the SDK, device added, lighting toggled with settings.
                host.Detection.GetControllerFilePath(out string file);
                Assert.Equal(file, host.Sdk.NanoleafPath);
                ConnectedDevice added = host.Devices.List.Single();
                Assert.Equal(774u, added.Device.Product_ID);
                Assert.True(host.LastConnect);
                Assert.Equal(1, host.SettingsRefreshes);

                // A repeated Created keeps the same ConnectedDevice object but refreshes effects
                // and settings again, bringing effects to 2 and settings from 1 to 2.
                host.Raise(NanoleafStatus.Created);
                Assert.Same(added, host.Devices.List.Single());
                Assert.Equal(2, host.Effects.Refreshed.Count);
                Assert.Equal(2, host.SettingsRefreshes);

                // PIN_CHANGED instead replaces the entry with a new ConnectedDevice.
                host.Raise(NanoleafStatus.PIN_CHANGED);
                Assert.NotSame(added, host.Devices.List.Single());

                // Busy turns the SDK's Nanoleaf state off and records a disconnect. A following On
                // by itself does not undo that; only the Off then On sequence restores the state
                // and records a connect.
                host.Raise(NanoleafStatus.Busy);
                Assert.False(host.Sdk.NanoleafState);
                Assert.False(host.LastConnect);
                host.Raise(NanoleafStatus.On);
                Assert.False(host.LastConnect);

                host.Raise(NanoleafStatus.Off);
                host.Raise(NanoleafStatus.On);
                Assert.True(host.Sdk.NanoleafState);
                Assert.True(host.LastConnect);

                // Deleted empties the host list.
                host.Raise(NanoleafStatus.Deleted);
                Assert.Empty(host.Devices.List);

                // The flag is set to 1 first so that the reset to 0 by Unpaired can be seen.
                Registry.LocalMachine.OpenSubKey(ServiceHost.NanoleafKey, true).SetValue("IsControllerLightingEnabled", 1u);
                host.Raise(NanoleafStatus.Unpaired);
                Assert.Equal(0u, Flag("IsControllerLightingEnabled"));

                // After this sequence the controller holds no tokens and detection reports no
                // controller.
                host.Raise(NanoleafStatus.NETWORK_DISCONNECTED);
                Assert.Empty(host.Rig.Device.Tokens);
                Assert.False(host.Detection.GetController(out _));
            }
        }

        [Fact]
        public void LightingFlagsAreStoredAndToggleLighting()
        {
            var host = PairedWithHostLighting();
            using (host.Rig)
            {
                // Turning controller lighting on stores 1 and records a disconnect with no
                // settings refresh; turning it off records a connect and one refresh.
                int refreshes = host.SettingsRefreshes;
                host.Manager.IsControllerLightingEnabled = true;
                Assert.Equal(1u, Flag("IsControllerLightingEnabled"));
                Assert.False(host.Sdk.NanoleafState);
                Assert.False(host.LastConnect);
                Assert.Equal(refreshes, host.SettingsRefreshes);

                host.Manager.IsControllerLightingEnabled = false;
                Assert.True(host.Sdk.NanoleafState);
                Assert.True(host.LastConnect);
                Assert.Equal(refreshes + 1, host.SettingsRefreshes);

                // Enabling Synapse lighting stores its own flag, records a disconnect and
                // refreshes once more, so the count reaches the baseline plus 2.
                host.Manager.SynapseLighting = true;
                Assert.Equal(1u, Flag("IsSynapseLightingEnabled"));
                Assert.False(host.LastConnect);
                Assert.Equal(refreshes + 2, host.SettingsRefreshes);
            }
        }

        [Fact]
        public void HostEventsDisconnectRemoveReconnectAndToggle()
        {
            var host = PairedWithHostLighting();
            using (host.Rig)
            {
                var accounts = (Accounts)host.Rig.Get<IAccounts>();
                // While host lighting is active, AppChanged refreshes effects once; after the
                // logout below, the same call refreshes nothing.
                int toggles = host.Effects.Refreshed.Count;
                ((ChromaSDKManager)host.Sdk).AppChanged();
                Assert.Equal(toggles + 1, host.Effects.Refreshed.Count);

                host.Rig.Put("putiscontrollerlightingenabled?controllerlighting=false");
                // With controller lighting off, PreChromaSDKUpdate records a connect; once the
                // manager turns it on, the same call records none.
                int connects = host.State.Connects.Count;
                host.Lighting.PreChromaSDKUpdate();
                Assert.Equal(connects + 1, host.State.Connects.Count);
                host.Manager.IsControllerLightingEnabled = true;
                connects = host.State.Connects.Count;
                host.Lighting.PreChromaSDKUpdate();
                Assert.Equal(connects, host.State.Connects.Count);

                ((Common.Host.SystemEvents)host.Rig.Get<ISystemEvents>()).PowerStatusChanged(PowerModes.Suspend);
                // A suspend removes the host device, and the detection then counts zero connected
                // controllers.
                Assert.Empty(host.Devices.List);
                Assert.Equal(0u, host.Detection.GetConnectedControllerCount());

                // Created re-adds the device, so the logout that follows has something to remove.
                host.Raise(NanoleafStatus.Created);
                accounts.Logout();
                Assert.Empty(host.Devices.List);
                toggles = host.Effects.Refreshed.Count;
                host.Sdk.AppChanged();
                Assert.Equal(toggles, host.Effects.Refreshed.Count);

                var updates = (Updates)host.Rig.Get<IUpdates>();
                host.Detection.GetControllerFilePath(out string file);
                // Only a completed uninstall named "Nanoleaf plug-in" removes the controller file
                // and blanks the SDK path. A failed one, or one for another module, leaves the
                // file in place.
                updates.UninstallationCompleted("Nanoleaf plug-in", false);
                Assert.True(File.Exists(file));
                updates.UninstallationCompleted("Other module", true);
                Assert.True(File.Exists(file));
                updates.UninstallationCompleted("Nanoleaf plug-in", true);
                Assert.False(File.Exists(file));
                Assert.Equal("", host.Sdk.NanoleafPath);
            }
        }

        [Fact]
        public void UserSettingsLoadedStartsDetectionAndReconnectsTheKnownController()
        {
            var host = PairedWithHostLighting();
            using (host.Rig)
            {
                // The Rig's service is disposed and a second container is built over the same
                // storage folder, so login has to rely on the stored pairing alone.
                host.Rig.Service.Dispose();
                var container = ServiceHost.BuildContainer(new System.Web.Http.HttpConfiguration(), Path.Combine(host.Rig.Root, "storage"));
                var accounts = (Accounts)container.GetInstance<IAccounts>();
                var devices = container.GetInstance<IThreadSafeList<ConnectedDevice>>();
                var detection = container.GetInstance<INanoDeviceDetection>();
                try
                {
                    // Application termination loads no devices.
                    accounts.UserSettingsLoaded(UserSettingsChangedEnum.ApplicationTermination);
                    Assert.Empty(devices.List);

                    var statuses = new System.Collections.Generic.List<NanoleafStatus>();
                    detection.NanoleafStatusChangedSR += a => statuses.Add(a.Status);
                    // Login must search again, reconnect the stored controller without raising
                    // Pairing, and restore its device and panel IDs 11 and 22.
                    int searches = host.Rig.Device.Searches;
                    accounts.UserSettingsLoaded(UserSettingsChangedEnum.Login);
                    Assert.True(host.Rig.Device.Searches > searches);
                    Assert.DoesNotContain(NanoleafStatus.Pairing, statuses);
                    Assert.Equal(774u, devices.List.Single().Device.Product_ID);
                    Assert.Equal(new[] { 11, 22 }, container.GetInstance<INanoManager>().GetPanels().Select(p => p.ID));
                }
                finally
                {
                    // The finally block stops the detection this container started, even when an
                    // assert fails.
                    detection.Stop();
                }
            }

            // A fresh Rig with no pairing yields no panels.
            using (var rig = new Rig())
                Assert.Empty(rig.Get<INanoManager>().GetPanels());
        }
    }
}
