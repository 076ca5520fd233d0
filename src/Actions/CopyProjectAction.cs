/*
 * Copies one project whose name comes from the PROJECTNAME field of the entity given as the first
 * parameter; the explorer performs the copy.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     Copy the currently active project.
    /// </summary>
    internal class CopyProjectAction : IAction
    {
        /// <summary>
        /// A fresh definition is returned on every read, listing one parameter, ActiveProject,
        /// which Execute takes by position rather than by name.
        /// </summary>
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.CopyProject",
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
            // The first parameter must exist and be an IEntity: ElementAt(0) throws on an empty
            // collection and the cast throws on any other type.
            var activeProject = (IEntity)parameters.ElementAt(0);
            nodeStore.Explorer.CopyProject(activeProject["PROJECTNAME"].Value.ToString());

            result = true;
            return true;
        }
    }
}
