using System.Collections.Generic;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     Add new project link to current project.
    /// </summary>
    internal class AddProjectLinkAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.AddProjectLink",
                    Parameters = new ActionParameterDefinition[] { }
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
            // Takes no parameters; the explorer decides where the link goes, and result is always
            // true whatever the explorer does.
            nodeStore.Explorer.AddNewProjectLink();

            result = true;
            return true;
        }
    }
}
