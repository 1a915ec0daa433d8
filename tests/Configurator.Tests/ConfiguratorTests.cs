/*
 * Drives the Nanoleaf Aurora and Canvas configurators through Rig calls that name a device, a data
 * type and a verb. Each test checks both what a call returns and what Rig records as sent to the
 * device. Every test but the last opens its own Rig in a using block, and state carries over only
 * in the mappings test, which reopens the first Rig's storage root. Canvas tests pair a controller
 * first, and its panels 11 and 22 become the default mappings the assertions expect. The last test
 * builds the feature implementations by hand to see which resolver a Set reaches.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Configurator;
using Common.DeviceCallbacks;
using Common.Internal;
using Common.MappingsLib;
using Contract.Common;
using Contract.DefaultMappingsLib;
using Contract.Feature.Mode;
using Contract.LedBrightnessLib;
using Contract.MappingsLib;
using Contract.MappingStateLib;
using Contract.UISettingsLib;
using NanoleafLib.Configurator;
using Xunit;

namespace Configurator.Tests
{
    /// <summary>The host drives the Aurora and Canvas configurators with commands through its configurator manager.</summary>
    public class ConfiguratorTests
    {
        /// <summary>
        /// Builds a custom-input mapping for one panel id, on the HyperShift layer when hyperShift
        /// is set.
        /// </summary>
        private static Mapping M(int panel, bool hyperShift = false) =>
            new Mapping { IDInput = { ID = panel }, IsHyperShift = hyperShift, InputType = InputType.Custom };

        /// <summary>
        /// Renders a mapping list in order as panel ids, with an h marking HyperShift ones. Panel
        /// 11, panel 22 and HyperShift 22 give "11,22,22h", so the assertions check order as well
        /// as content.
        /// </summary>
        private static string Ids(IEnumerable<Mapping> list) => string.Join(",", list.Select(m => m.IDInput.ID + (m.IsHyperShift ? "h" : "")));

        /// <summary>
        /// A Mappings request for the canvas whose profile carries only the device. Tests use it to
        /// read mappings right after adding a profile or pairing, without naming a profile id.
        /// </summary>
        private static Mappings Active(Device canvas) => new Mappings { Device = canvas, Profile = new Profile { Device = canvas } };

        /// <summary>
        /// Refreshing settings on a freshly paired Canvas must leave exactly one profile and send
        /// one brightness and the default mappings 11,22. Of the later DRIVER and OFF mode
        /// requests, only DRIVER reaches the device.
        /// </summary>
        [Fact]
        public void Canvas_software_mode_adds_the_default_profile_and_pushes_it_driver_goes_to_the_device_off_does_nothing()
        {
            using (var rig = new Rig())
            {
                var canvas = rig.Pair();
                Assert.True(rig.Manager.ExecuteCommand(new RefreshSettingsCommand(rig.Container.GetInstance<ITextLogger>(), canvas)));
                Assert.Equal(1, rig.Ok<Profile, int>(canvas, "Count", 0, canvas));
                Assert.Single(rig.Sent<LedBrightness>());
                Assert.Equal("11,22", Ids(((Mappings)rig.SentMappings.Single()).MappingList));

                rig.Ok<FeatureMode, FeatureMode>(canvas, "Set", new FeatureMode { Device = canvas, Mode = DeviceMode.DRIVER });
                rig.Ok<FeatureMode, FeatureMode>(canvas, "Set", new FeatureMode { Device = canvas, Mode = DeviceMode.OFF });
                // After the OFF request the sent modes still hold DRIVER alone.
                Assert.Equal(new[] { DeviceMode.DRIVER }, rig.Sent<FeatureMode>().Select(f => f.Mode));
            }
        }

        /// <summary>
        /// For the Aurora, setting FirmwareMode itself adds the default profile and sends its
        /// brightness but sends no mode: afterwards the sent modes hold only HardwareMode.
        /// </summary>
        [Fact]
        public void Aurora_firmware_mode_adds_the_default_profile_and_pushes_its_brightness_hardware_goes_to_the_device()
        {
            using (var rig = new Rig())
            {
                var aurora = Rig.Aurora;
                rig.Ok<FeatureMode, FeatureMode>(aurora, "Set", new FeatureMode { Device = aurora, Mode = (uint)FeatureModeModes.FirmwareMode });
                Assert.Equal(1, rig.Ok<Profile, int>(aurora, "Count", 0, aurora));
                Assert.Single(rig.Sent<LedBrightness>());

                rig.Ok<FeatureMode, FeatureMode>(aurora, "Set", new FeatureMode { Device = aurora, Mode = (uint)FeatureModeModes.HardwareMode });
                Assert.Equal(new[] { (uint)FeatureModeModes.HardwareMode }, rig.Sent<FeatureMode>().Select(f => f.Mode));
            }
        }

        /// <summary>
        /// 0x306 runs the Canvas path with a paired controller, and any other value, here 0x303,
        /// uses the Aurora, so the same profile steps are checked on both.
        /// </summary>
        [Theory]
        [InlineData(0x303u)]
        [InlineData(0x306u)]
        public void Profiles_add_set_rename_duplicate_import_count_get_at_and_delete(uint pid)
        {
            using (var rig = new Rig())
            {
                var device = pid == 0x306 ? rig.Pair() : Rig.Aurora;
                // On the Canvas each new profile gets its stored mappings record.
                System.Func<Profile, bool> mapped = p =>
                    pid != 0x306 || File.Exists(Path.Combine(rig.Root, "storage", "774", p.ProfileId.ToString(), Mappings._id + ".json"));
                var a = rig.Ok<Profile, Profile>(device, "Add", new Profile { Device = device, Name = "A" });
                var b = rig.Ok<Profile, Profile>(device, "Add", new Profile { Device = device, Name = "B" });
                Assert.True(mapped(b));
                // B becomes the selected profile, so a Get naming only the device must return it.
                rig.Ok<Profile, Profile>(device, "Set", b);
                Assert.Equal("B", rig.Ok<Profile, Profile>(device, "Get", new Profile { Device = device }).Name);
                b.Name = "C";
                // B was added second, so after the rename GetAt index 1 must show the new name C.
                rig.Ok<Profile, Profile>(device, "Rename", b);
                Assert.Equal("C", rig.Ok<Profile, Profile>(device, "GetAt", new Profile { Device = device }, 1).Name);

                // Before A is duplicated it gets brightness 40 and, on the Canvas, an extra
                // HyperShift mapping on panel 11. The copy must therefore carry brightness 40 and
                // mappings 11,22,11h.
                rig.Ok<LedBrightness, LedBrightness>(device, "Set", new LedBrightness { Device = device, Profile = a, Brightness = 40 });
                if (pid == 0x306)
                {
                    var mappings = rig.Ok<Mappings, Mappings>(device, "Get", new Mappings { Device = device, Profile = a });
                    mappings.MappingList.Add(M(11, true));
                    rig.Ok<Mappings, Mappings>(device, "Set", mappings);
                }
                var copy = rig.Ok<Profile, Profile>(device, "Duplicate", a);
                Assert.NotEqual(a.ProfileId, copy.ProfileId);
                Assert.Equal(40, rig.Ok<LedBrightness, LedBrightness>(device, "Get", new LedBrightness { Device = device, Profile = copy }).Brightness);
                if (pid == 0x306)
                    Assert.Equal("11,22,11h", Ids(rig.Ok<Mappings, Mappings>(device, "Get", new Mappings { Device = device, Profile = copy }).MappingList));

                // Import must give the new profile a stored brightness, because its Get succeeds,
                // and on the Canvas a mappings record.
                var imported = rig.Ok<Profile, Profile>(device, "Import", new Profile { Device = device, Name = "I" });
                Assert.True(rig.Run<LedBrightness>(device, "Get", new LedBrightness { Device = device, Profile = imported }).Result);
                Assert.True(mapped(imported));
                // Four profiles: A, B (now named C), the copy of A and the imported I.
                Assert.Equal(4, rig.Ok<Profile, int>(device, "Count", 0, device));

                // Deleting B, the selected profile, moves the selection to A and leaves three
                // profiles.
                rig.Run<Profile>(device, "Delete", b);
                Assert.Equal(a.ProfileId, rig.Ok<Profile, Profile>(device, "Get", new Profile { Device = device }).ProfileId);
                Assert.Equal(3, rig.Ok<Profile, int>(device, "Count", 0, device));
            }
        }

        /// <summary>
        /// A brightness Set must reach both the device and the store, so the last sent value and a
        /// later Get both read 70.
        /// </summary>
        [Fact]
        public void Led_brightness_set_goes_to_the_device_and_the_store()
        {
            using (var rig = new Rig())
            {
                var aurora = Rig.Aurora;
                var profile = rig.Ok<Profile, Profile>(aurora, "Add", new Profile { Device = aurora });
                rig.Ok<LedBrightness, LedBrightness>(aurora, "Set", new LedBrightness { Device = aurora, Profile = profile, Brightness = 70 });
                Assert.Equal(70, rig.Sent<LedBrightness>().Last().Brightness);
                Assert.Equal(70, rig.Ok<LedBrightness, LedBrightness>(aurora, "Get", new LedBrightness { Device = aurora, Profile = profile }).Brightness);
            }
        }

        /// <summary>
        /// Settings stored by Add and replaced by Set read back as the last value, and after Delete
        /// the Get reports failure.
        /// </summary>
        [Fact]
        public void Ui_settings_add_set_get_and_delete()
        {
            using (var rig = new Rig())
            {
                var aurora = Rig.Aurora;
                rig.Ok<UISettings, UISettings>(aurora, "Add", new UISettings { Device = aurora, Settings = "tab=home" });
                rig.Ok<UISettings, UISettings>(aurora, "Set", new UISettings { Device = aurora, Settings = "tab=lighting" });
                Assert.Equal("tab=lighting", rig.Ok<UISettings, UISettings>(aurora, "Get", new UISettings { Device = aurora }).Settings);
                rig.Ok<UISettings, UISettings>(aurora, "Delete", new UISettings { Device = aurora });
                Assert.False(rig.Run<UISettings>(aurora, "Get", new UISettings { Device = aurora }).Result);
            }
        }

        /// <summary>
        /// Mappings first read as the panel defaults 11,22. Adding HyperShift 22 and setting them
        /// sends 11,22,22h. A second Rig opened on the same storage root reads that list back, so
        /// the Set also reached storage.
        /// </summary>
        [Fact]
        public void Canvas_mappings_default_per_panel_set_to_device_and_store_state_to_device_read_back_from_storage()
        {
            string root;
            using (var rig = new Rig())
            {
                root = rig.Root;
                var canvas = rig.Pair();
                rig.Ok<Profile, Profile>(canvas, "Add", new Profile { Device = canvas });
                var mappings = rig.Ok<Mappings, Mappings>(canvas, "Get", Active(canvas));
                Assert.Equal("11,22", Ids(mappings.MappingList));
                mappings.MappingList.Add(M(22, true));
                rig.Ok<Mappings, Mappings>(canvas, "Set", mappings);
                Assert.Equal("11,22,22h", Ids(((Mappings)rig.SentMappings.Last()).MappingList));
                // Setting a MappingState through the Mappings configurator sends the state object
                // itself. SentMappings holds both kinds, hence the casts.
                rig.Ok<Mappings, MappingState>(canvas, "Set", new MappingState { Device = canvas, Enabled = true });
                Assert.IsType<MappingState>(rig.SentMappings.Last());
            }
            using (var rig = new Rig(root))
            {
                // The reopened Rig gets the canvas from detection instead of pairing it again.
                var canvas = rig.Detection.GetRawDevice();
                Assert.Equal("11,22,22h", Ids(rig.Ok<Mappings, Mappings>(canvas, "Get", Active(canvas)).MappingList));
            }
        }

        /// <summary>
        /// Panel 99 is not among the controller's panels 11 and 22. After a mappings-updated event
        /// for handle 0, the resent list drops it and is back to 11,22.
        /// </summary>
        [Fact]
        public void A_mappings_updated_event_resends_the_repaired_canvas_mappings()
        {
            using (var rig = new Rig())
            {
                var canvas = rig.Pair();
                rig.Ok<Profile, Profile>(canvas, "Add", new Profile { Device = canvas });
                var mappings = rig.Ok<Mappings, Mappings>(canvas, "Get", Active(canvas));
                mappings.MappingList.Add(M(99));
                rig.Ok<Mappings, Mappings>(canvas, "Set", mappings);
                var checker = (MappingsChecker)rig.Container.GetInstance<IMappingsChecker>();
                checker.MappingsUpdated(0);
                Assert.Equal("11,22", Ids(((Mappings)rig.SentMappings.Last()).MappingList));

                // An event about the controller's own handle resends to it too.
                rig.Ok<Mappings, Mappings>(canvas, "Set", mappings);
                var sent = rig.SentMappings.Count;
                checker.MappingsUpdated(canvas.Handle);
                Assert.Equal(sent + 1, rig.SentMappings.Count);
                Assert.Equal(canvas.Handle, ((Mappings)rig.SentMappings.Last()).Device.Handle);
            }
        }

        /// <summary>
        /// An unpaired Canvas id has no default mappings. Once paired, each panel of the controller
        /// gives one Custom mapping. Pairing again after the panel list changes replaces both the
        /// defaults and the mappings read for the active profile.
        /// </summary>
        [Fact]
        public void Canvas_default_mappings_follow_the_panels_of_the_paired_controller()
        {
            using (var rig = new Rig())
            {
                var unpaired = new Device { Product_ID = 774 };
                Assert.False(rig.Run<DefaultMappings>(unpaired, "Get", new DefaultMappings { Device = unpaired }).Result);
                var canvas = rig.Pair();
                var defaults = rig.Ok<DefaultMappings, DefaultMappings>(canvas, "Get", new DefaultMappings { Device = canvas });
                Assert.Equal("11,22", Ids(defaults.MappingList));
                Assert.All(defaults.MappingList, m => Assert.Equal(InputType.Custom, m.InputType));

                // One panel entry, for which the expected list "33" holds a single mapping.
                rig.Controller.Panels = new List<int[]> { new[] { 33, 0, 0, 0 } };
                canvas = rig.Pair();
                Assert.Equal("33", Ids(rig.Ok<DefaultMappings, DefaultMappings>(canvas, "Get", new DefaultMappings { Device = canvas }).MappingList));
                Assert.Equal("33", Ids(rig.Ok<Mappings, Mappings>(canvas, "Get", Active(canvas)).MappingList));
            }
        }

        /// <summary>
        /// The Canvas data resolver's Set takes 11, 11h, 11, 22, 22h, and a Get returns 22,22h,11.
        /// The repeated plain 11 collapses to one, 11h is not kept, and panel 22's pair comes
        /// first.
        /// </summary>
        [Fact]
        public void Reconciliation_keeps_at_most_a_normal_and_a_hypershift_mapping_per_panel()
        {
            using (var rig = new Rig())
            {
                var canvas = rig.Pair();
                var profile = rig.Ok<Profile, Profile>(canvas, "Add", new Profile { Device = canvas });
                // Picked by Id 774, the Canvas product id, so this call goes straight to that
                // resolver rather than through a configurator command.
                var resolver = rig.Container.GetAllInstances<IDataMappingsResolver>().Single(r => r.Id == 774);
                Assert.True(resolver.Set(new Mappings { Device = canvas, Profile = profile, MappingList = { M(11), M(11, true), M(11), M(22), M(22, true) } }));
                var read = Active(canvas);
                Assert.True(resolver.Get(ref read));
                Assert.Equal("22,22h,11", Ids(read.MappingList));
            }
        }

        /// <summary>
        /// A mode resolver that claims the Canvas product id 774, accepts every mode it is handed
        /// and records it.
        /// </summary>
        private class OwnModeResolver : IDeviceFeatureResolver<FeatureMode>
        {
            public readonly List<FeatureMode> Sent = new List<FeatureMode>();
            public uint Id => 774;
            public bool Set(FeatureMode item) { Sent.Add(item); return true; }
        }

        /// <summary>
        /// The host's fallback resolver is listed first, yet the Canvas implementation sends to the
        /// 774 resolver and the Aurora one to the fallback. Each resolver gets one mode. When the
        /// Aurora is given only the 774 resolver, it finds none to use and Set fails.
        /// </summary>
        [Fact]
        public void A_resolver_with_the_product_id_comes_before_the_id_0_fallback()
        {
            var logger = new TextLogger();
            var host = new Resolver.Hardware.DeviceFeatureResolver<FeatureMode>();
            var own = new OwnModeResolver();
            var modes = new IDeviceFeatureResolver<FeatureMode>[] { host, own };
            var none = new IDeviceFeatureResolver<LedBrightness>[0];
            Assert.True(new DeviceNanoleafCanvasFeatureImpl(logger, new NanoleafCanvasDeviceInstance(), new MappingCallbackManager(),
                modes, none, new IDeviceMappingsResolver[0]).Set(new FeatureMode()));
            Assert.True(new DeviceNanoleafAuroraFeatureImpl(logger, new NanoleafAuroraDeviceInstance(), modes, none).Set(new FeatureMode()));
            Assert.Single(own.Sent);
            Assert.Single(host.Sent);
            Assert.False(new DeviceNanoleafAuroraFeatureImpl(logger, new NanoleafAuroraDeviceInstance(), new[] { own }, none).Set(new FeatureMode()));
        }
    }
}
