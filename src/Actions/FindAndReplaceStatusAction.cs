using System.Collections.Generic;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     FindAndReplaceStatusAction
    /// </summary>
    internal class FindAndReplaceStatusAction : IAction
    {
        private static readonly ActionDefinition actionDefinition = new ActionDefinition
        {
            Id = "Config.FindAndReplaceStatus",
            Parameters = new ActionParameterDefinition[] {}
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
            // The return value always reports the call as handled; the find and replace state
            // travels in result.
            result = nodeStore.Editor.IsFindAndReplaceActive();
            return true;
        }
    }
}
