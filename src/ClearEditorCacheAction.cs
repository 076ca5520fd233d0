using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider
{
    /// <summary>
    /// ClearEditorCacheAction
    /// </summary>
    internal class ClearEditorCacheAction : IAction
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
                    Id = "Config.ClearEditorCache",
                    Name = string.Empty,
                    Description = string.Empty,
                    Parameters = new[]
                    {
                        new ActionParameterDefinition
                        {
                            // The form title identifies which cached editor content is cleared; it
                            // is the only value this action accepts.
                            Name = "FormTitle",
                        },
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
            // parameter having the form title.
            var parameter = (string)parameters.First();
            
            // An empty parameter collection makes First throw before this call, and a non-string
            // value makes the cast throw.
            nodeStore.Editor.ClearEditorCache(parameter);

            result = true;
            return true;
        }
    }
}
