using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     Browses the data sources action.
    /// </summary>
    internal class BrowseDataSourcesAction : IAction
    {
        /// <summary>
        /// One definition is shared by every instance and every caller, so it must never be mutated
        /// after creation.
        /// </summary>
        private static readonly ActionDefinition actionDefinition = new ActionDefinition
        {
            Id = "Config.BrowseDataSources",
            Parameters = new[]
            {
                new ActionParameterDefinition
                {
                    Name = "IODeviceBrowseRec"
                }
            }
        };

        /// <summary>
        ///     Gets the definition.
        /// </summary>
        /// <value>
        ///     The definition.
        /// </value>
        public ActionDefinition Definition
        {
            get { return actionDefinition; }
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
            // FirstOrDefault passes null when no parameter is given, so the editor must cope with
            // a null browse record; a value of another type makes the cast throw.
            nodeStore.Editor.BrowseDataSources((IODeviceBrowseRec)parameters.FirstOrDefault());

            result = true;
            return true;
        }
    }
}
