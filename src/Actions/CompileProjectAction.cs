using System.Collections.Generic;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     Compile the currently active project.
    /// </summary>
    internal class CompileProjectAction : IAction
    {
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Config.Compile",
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
            // Compiles whatever project the explorer treats as active, since no project is passed
            // in, and always reports success.
            nodeStore.Explorer.CompileProject();

            result = true;
            return true;
        }
    }
}
