/*
 * Restores one project through the explorer, using the PROJECTNAME field of the entity passed as
 * the first parameter to pick which one.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     Restore the currently active project.
    /// </summary>
    internal class RestoreProjectAction : IAction
    {
        /// <summary>
        /// Each read builds a new definition with one parameter, ActiveProject, which Execute
        /// consumes by position.
        /// </summary>
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.RestoreProject",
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
        ///     Executes the specified node store.
        /// </summary>
        /// <param name="nodeStore">The node store.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            // At least one parameter is needed and it must be an IEntity; otherwise ElementAt or
            // the cast throws before the explorer is called.
            var activeProject = (IEntity)parameters.ElementAt(0);
            nodeStore.Explorer.RestoreProject(activeProject["PROJECTNAME"].Value.ToString());

            // Both outputs are true once RestoreProject returns, and its outcome is not inspected.
            result = true;
            return true;
        }
    }
}
