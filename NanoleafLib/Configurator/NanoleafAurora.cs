/*
 * Exposes the Aurora as a configurator. The constructor registers the feature list and device
 * instance with the base class and gives the feature implementation a reference back to this
 * configurator. DoCommand then runs each command against that implementation.
 */
using Common.DeviceDetection;
using Common.Internal;
using Common.Configurator;

namespace NanoleafLib.Configurator
{
    public class NanoleafAurora : BaseConfigurator
    {
        private readonly NanoleafAuroraFeatureImpl _implementation;

        public NanoleafAurora(ITextLogger logger, IThreadSafeList<ConnectedDevice> connectedDevices, NanoleafAuroraDeviceInstance instance, NanoleafAuroraFeatureList features, NanoleafAuroraFeatureImpl implementation)
            : base(logger, connectedDevices)
        {
            Features.AddRange(features);
            DeviceInstance = instance;
            _implementation = implementation;
            _implementation.Configurator = this;
        }

        public override bool DoCommand<TFeature, TResult>(IConfiguratorCommand<TFeature, TResult> command)
        {
            if (command.CanExecute(this))
            {
                // The cast yields null when the implementation does not resolve TFeature, and that
                // null is what Execute receives.
                command.Execute(_implementation as IFeatureResolver<TFeature>);
            }

            // Success is judged only from command.Error, so true also comes back when CanExecute
            // declined and no error was set.
            return string.IsNullOrEmpty(command.Error);
        }
    }
}
