/*
 * Passes the name of the now-current view to the editor's OnCurrentViewChanged.
 */
using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    internal class FindAndReplaceViewChangedAction : IAction
    {
        /// <summary>
        /// This definition is static, so every instance returns the same object.
        /// </summary>
        private static readonly ActionDefinition actionDefinition = new ActionDefinition
        {
            Id = "Config.FindAndReplaceViewChanged",
            Parameters = new[]
            {
                new ActionParameterDefinition
                {
                    Name = "ViewName"
                }
            }
        };

        public ActionDefinition Definition
        {
            get { return actionDefinition; }
        }

        public bool Execute(INodeStore nodeStore, IReadOnlyCollection<object> parameters, out object result)
        {
            string viewName = string.Empty;
            // Null or empty parameters yield an empty view name. When several are given, only the
            // first is used, and it must be a string or null.
            if (parameters != null && parameters.Any())
            {
                viewName = (string)parameters.First();
            }

            // The editor is notified even when the name is empty.
            nodeStore.Editor.OnCurrentViewChanged(viewName);

            result = true;
            return true;
        }
    }
}
