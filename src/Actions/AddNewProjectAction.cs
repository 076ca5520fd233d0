using System.Collections.Generic;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     Add new project to current project.
    /// </summary>
    internal class AddNewProjectAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Project.AddNewProject",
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
            // Takes no parameters and always reports success; any failure has to surface from the
            // explorer itself, not from this return value.
            nodeStore.Explorer.CreateNewProject();

            result = true;
            return true;
        }
    }
}
