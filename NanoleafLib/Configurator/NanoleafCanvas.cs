/*
 * Ties the Canvas feature list, device instance and feature implementation into one configurator,
 * and runs commands against that implementation.
 */
namespace NanoleafLib.Configurator
{
    using System.Collections.Generic;
    using global::Common.Configurator;
    using global::Common.DeviceDetection;
    using global::Common.Internal;

    public class NanoleafCanvas : BaseConfigurator
    {
        private readonly NanoleafCanvasFeatureImpl _implementation;

        public NanoleafCanvas(ITextLogger logger,
            IThreadSafeList<ConnectedDevice> connectedDevices,
            NanoleafCanvasDeviceInstance instance,
            NanoleafCanvasFeatureList features,
            NanoleafCanvasFeatureImpl implementation)
            : base(logger, connectedDevices)
        {
            Features.AddRange(features);
            DeviceInstance = instance;
            _implementation = implementation;
            // This back link gives the implementation the configurator's devices and device
            // instance, which its mappings-changed handler reads.
            _implementation.Configurator = this;
        }

        public override bool DoCommand<TFeature, TResult>(IConfiguratorCommand<TFeature, TResult> command)
        {
            if (command.CanExecute(this))
            {
                command.Execute(_implementation as IFeatureResolver<TFeature>);
            }
            // Success is judged only by Error, so a command that CanExecute turns away still
            // returns true unless it set an error.
            return string.IsNullOrEmpty(command.Error);
        }
    }
}
