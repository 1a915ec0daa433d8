/*
 * Registers the Nanoleaf library's services with a SimpleInjector container, all as singletons.
 * Plain interface-to-type mappings cover the manager, device detection, storage and hub pieces.
 * The storage resolvers, device instances, feature lists and configurators are appended to
 * collections that can hold several registrations. For each of the two device families, one
 * Registration object is reused for the concrete type and for every collection it joins, so all of
 * those lookups resolve to the same instance.
 */
using Contract.NanoleafLib;
using SimpleInjector;
using SimpleInjector.Advanced;
using SimpleInjector.Packaging;
using NanoleafLib.Configurator;
using NanoleafLib.Common;
using NanoleafLib.Hub;
using NanoleafLib.Storage;

namespace NanoleafLib
{
    /// <summary>
    /// Dll information that inherited from IPackage
    /// </summary>
    public class NanoleafPackage : IPackage
    {
        public void RegisterServices(Container container)
        {
            /// Common interface
            container.Register<INanoManager, NanoleafManager>(Lifestyle.Singleton);
            container.Register<INanoDeviceDetection, NanoleafDeviceDetection>(Lifestyle.Singleton);

            /// Storage interface
            container.Register<INanoStorage, NanoleafDataResolver>(Lifestyle.Singleton);
            // The Canvas resolvers are appended to collections rather than registered alone, so
            // several resolvers can coexist for DefaultMappings and for mappings.
            container.AppendToCollection(typeof(global::Common.Internal.IDataFeatureResolver<Contract.DefaultMappingsLib.DefaultMappings>), Lifestyle.Singleton.CreateRegistration<NanoCanvasDefaultMappingsDataResolver>(container));
            container.AppendToCollection(typeof(global::Common.MappingsLib.IDataMappingsResolver), Lifestyle.Singleton.CreateRegistration<NanoCanvasMappingsDataResolver>(container));

            /// HubClient and HubManager interface
            container.Register<global::Common.Internal.IThreadSafeList<NanoleafClient>, NanoleafClientList>(Lifestyle.Singleton);
            // The hub manager and the client list are both singletons, so the manager's event
            // subscription and the list it fills live as long as the container and are shared
            // wherever they are injected.
            container.Register<INanoleafHubManager, NanoleafHubManager>(Lifestyle.Singleton);

            ///Nanoleaf Aurora Configurator Interface
            Registration nanoauroraregistration = Lifestyle.Singleton.CreateRegistration<NanoleafAuroraDeviceInstance>(container);
            // Registering the same Registration under its concrete type and appending it to
            // IDeviceInstance and ISupportedBasicEffectInstance makes all three lookups return one
            // Aurora instance.
            container.AddRegistration(typeof(NanoleafAuroraDeviceInstance), nanoauroraregistration);
            container.AppendToCollection(typeof(global::Common.Internal.IDeviceInstance), nanoauroraregistration);
            container.AppendToCollection(typeof(global::Common.Internal.ISupportedBasicEffectInstance), nanoauroraregistration);

            // feature and impl
            Registration nanoaurorafeaturelistregistration = Lifestyle.Singleton.CreateRegistration<NanoleafAuroraFeatureList>(container);
            // The feature list follows the same pattern: one instance is resolvable directly and
            // is also listed among IConfiguratorFeatures.
            container.AddRegistration(typeof(NanoleafAuroraFeatureList), nanoaurorafeaturelistregistration);
            container.AppendToCollection(typeof(global::Common.Configurator.IConfiguratorFeatures), nanoaurorafeaturelistregistration);
            // The feature implementation helpers are registered only as concrete singleton types,
            // not behind interfaces.
            container.Register<NanoleafAuroraFeatureImpl>(Lifestyle.Singleton);
            container.Register<NanoleafAuroraProfileToDevice>(Lifestyle.Singleton);
            container.Register<DeviceNanoleafAuroraFeatureImpl>(Lifestyle.Singleton);
            container.Register<DataNanoleafAuroraFeatureImpl>(Lifestyle.Singleton);

            // The configurator gets its own singleton registration, appended to the
            // BaseConfigurator collection.
            container.AppendToCollection(typeof(global::Common.Configurator.BaseConfigurator), Lifestyle.Singleton.CreateRegistration<NanoleafAurora>(container));

            ///Nanoleaf Canvas Configurator Interface
            Registration nanocanvasregistration = Lifestyle.Singleton.CreateRegistration<NanoleafCanvasDeviceInstance>(container);
            // The Canvas block mirrors the Aurora block type for type, using the Canvas classes.
            container.AddRegistration(typeof(NanoleafCanvasDeviceInstance), nanocanvasregistration);
            container.AppendToCollection(typeof(global::Common.Internal.IDeviceInstance), nanocanvasregistration);
            container.AppendToCollection(typeof(global::Common.Internal.ISupportedBasicEffectInstance), nanocanvasregistration);

            // feature and impl
            Registration nanocanvasfeaturelistregistration = Lifestyle.Singleton.CreateRegistration<NanoleafCanvasFeatureList>(container);
            container.AddRegistration(typeof(NanoleafCanvasFeatureList), nanocanvasfeaturelistregistration);
            container.AppendToCollection(typeof(global::Common.Configurator.IConfiguratorFeatures), nanocanvasfeaturelistregistration);
            container.Register<NanoleafCanvasFeatureImpl>(Lifestyle.Singleton);
            container.Register<NanoleafCanvasProfileToDevice>(Lifestyle.Singleton);
            container.Register<DeviceNanoleafCanvasFeatureImpl>(Lifestyle.Singleton);
            container.Register<DataNanoleafCanvasFeatureImpl>(Lifestyle.Singleton);

            container.AppendToCollection(typeof(global::Common.Configurator.BaseConfigurator), Lifestyle.Singleton.CreateRegistration<NanoleafCanvas>(container));
        }
    }
}
