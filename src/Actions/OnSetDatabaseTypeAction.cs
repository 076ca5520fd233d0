/*
 * Asks the editor whether default external-link settings can be found for an I/O device record,
 * and reports the answer as both result and return value.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    internal class OnSetDatabaseTypeAction : IAction
    {
        private static readonly ActionDefinition actionDefinition = new ActionDefinition
        {
            Id = "Config.OnSetDatabaseType",
            Parameters = new[]
            {
                new ActionParameterDefinition
                {
                    Name = "IODeviceBrowseRec"
                },
            }
        };

        public ActionDefinition Definition { get { return actionDefinition; } }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            var success = false;
            // Only a first parameter of type IODeviceBrowseRec is tried; an empty list, a null or
            // any other type leaves success false.
            if (parameters.FirstOrDefault() is IODeviceBrowseRec ioDevice)
            {
                if (nodeStore.Editor.TryGetDefaultIoDeviceExternalLinkSettings(ioDevice))
                {
                    success = true;
                }
            }

            result = success;
            return success;
        }
    }
}
