/*
 * Backs up one project, named by the PROJECTNAME field of the entity passed as the first action
 * parameter, by handing that name to the explorer.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     Backup the currently active project.
    /// </summary>
    internal class BackupProjectAction : IAction
    {
        /// <summary>
        /// Built anew on each read, it declares the single ActiveProject parameter that Execute
        /// reads by position rather than by name.
        /// </summary>
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.BackupProject",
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
            // Requires at least one parameter, and the first must be an IEntity. An empty
            // collection makes ElementAt throw, and any other type fails the cast.
            var activeProject = (IEntity)parameters.ElementAt(0);
            nodeStore.Explorer.BackupProject(activeProject["PROJECTNAME"].Value.ToString());

            result = true;
            return true;
        }
    }
}
