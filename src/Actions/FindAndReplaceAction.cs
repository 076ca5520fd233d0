/*
 * Opens the editor's find-and-replace with a mode and a view name, taking both strings from the
 * action parameters in order.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     FindAndReplaceAction
    /// </summary>
    internal class FindAndReplaceAction : IAction
    {
        /// <summary>
        ///     Gets the definition.
        /// </summary>
        /// <value>
        ///     The definition.
        /// </value>
        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Config.FindAndReplace",
                    Parameters =
                        new[]
                        {
                            new ActionParameterDefinition
                            {
                                // These defaults are only declared here. Execute does not apply
                                // them and falls back to empty strings instead.
                                Name = "Mode",
                                DefaultValue = "Find"
                            },
                            new ActionParameterDefinition
                            {
                                Name = "CurrentView",
                                DefaultValue = string.Empty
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
            string mode = string.Empty;
            string currentView = string.Empty;

            // Only an exact count of two is read. Null, one or three parameters all leave mode and
            // view empty, so the editor receives FindAndReplace("", "").
            if (parameters != null && parameters.Count == 2)
            {
                // IReadOnlyCollection has no indexer, so the list gives positional access: index 0
                // is the mode and index 1 the view. A non-string element fails the cast, and a
                // null one stays null.
                var parameterList = parameters.ToList();
                mode = (string)parameterList[0];
                currentView = (string)parameterList[1];
            }

            nodeStore.Editor.FindAndReplace(mode, currentView);

            result = true;
            return true;
        }
    }
}
