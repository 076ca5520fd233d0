/*
 * Defines the "Project.UnlinkProjectTree" action. It takes one parameter, the entity for the
 * active project, unlinks the project tree named by that entity's PROJECTNAME field, and then
 * refreshes the explorer.
 */
using JaldeMex.Asb.Operate.ProviderV1;
using System.Collections.Generic;
using System.Linq;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    internal class UnlinkProjectTreeAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.UnlinkProjectTree",
                    Parameters = new[]
                    {
                        new ActionParameterDefinition 
                        { 
                            Name = "ActiveProject"
                        }
                    }
                };
            }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            // Only the first parameter is read, and it must be an IEntity or the cast throws.
            var entity = (IEntity)parameters.ElementAt(0);
            // The result is true only when the SCADA system reports ErrorCode.Success, and any
            // other code gives false.
            result = nodeStore.ScadaSystem.UnlinkProjectTree(entity["PROJECTNAME"].Value.ToString()).ErrorCode == ErrorCode.Success;
            // The explorer is refreshed whether or not the unlink succeeded.
            nodeStore.Explorer.Refresh();

            return (bool)result;
        }
    }
}
