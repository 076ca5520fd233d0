using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;

namespace JaldeMex.ConfigBrowseProvider
{
    /// <summary>
    /// EditReportAction
    /// </summary>
    internal class EditReportAction : IAction
    {
        private static readonly ActionDefinition actionDefinition = new ActionDefinition
        {
            Id = "Config.EditReport",
            Name = string.Empty,
            Description = string.Empty,
            Parameters = new[]
            {
                new ActionParameterDefinition
                {
                    Name = "ReportFilePath"
                }
            }
        };

        /// <summary>
        /// Gets the definition.
        /// </summary>
        /// <value>
        /// The definition.
        /// </value>
        public ActionDefinition Definition
        {
            get { return actionDefinition; }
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
            var parameterList = parameters.ToList();
            var reportFilePath = (string)parameterList[0];

            // Passing -1 as the second argument leaves the choice of position to the editor; the
            // path must be the first parameter.
            nodeStore.Editor.GoToReport(reportFilePath, -1);

            result = true;
            return true;
        }
    }
}
