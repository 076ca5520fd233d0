/*
 * Defines the "Config.RefreshAllTags" action, which takes no parameters and asks the node store's
 * editor to refresh when required.
 */
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using System.Collections.Generic;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    internal class RefreshAllLinkedTagsAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Config.RefreshAllTags",
                    Parameters = new ActionParameterDefinition[] {}
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            nodeStore.Editor.RefreshAllWhenRequired();
            // Unless the editor call throws, the result and the return value are always true,
            // because nothing is checked here.
            result = true;
            return true;
        }
    }
}
