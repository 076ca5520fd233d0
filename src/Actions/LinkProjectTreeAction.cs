/*
 * Asks the SCADA system to link the project tree for a project name, refreshes the explorer, and
 * reports success from the returned error code.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     Link project tree.
    /// </summary>
    internal class LinkProjectTreeAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.LinkProjectTree",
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

        /// <summary>
        /// Executes the specified node store.
        /// </summary>
        /// <param name="nodeStore">The node store.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            // Unlike the sibling project actions, the first parameter here is the project name as
            // a string, not an entity.
            var activeProject = (string)parameters.ElementAt(0);
            // The returned object becomes the action result, including on failure.
            result = nodeStore.ScadaSystem.LinkProjectTree(activeProject);
            // Refresh runs before the check, so the explorer is refreshed whether or not linking
            // succeeded.
            nodeStore.Explorer.Refresh();

            return ((IError)result).ErrorCode == ErrorCode.None;
        }
    }
}
