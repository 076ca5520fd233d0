using System.Collections.Generic;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    /// EquipGenAction
    /// </summary>
    internal class EquipGenAction : IAction
    {
        /// <summary>
        /// Gets the definition.
        /// </summary>
        /// <value>
        /// The definition.
        /// </value>
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Config.EquipGen",
                    Name = string.Empty,
                    Description = string.Empty,
                    Parameters = new ActionParameterDefinition[] { }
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
            // Takes no parameters and always reports success, whatever the editor does.
            nodeStore.Editor.EquipGen();

            result = true;
            return true;
        }
    }
}
