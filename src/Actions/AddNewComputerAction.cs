using System.Collections.Generic;
using System.Linq;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.SCADASystem;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    /// <summary>
    ///     Add new computer to the project.
    /// </summary>
    public class AddNewComputerAction : IAction
    {
        /// <summary>
        /// Name of the single parameter this action declares; Execute reads it by position, not by
        /// name, so the first value passed must be the bulk update.
        /// </summary>
        private const string UpdateParameter = "Update";

        public ActionDefinition Definition
        {
            get
            {
                return new ActionDefinition
                {
                    Id = "Topology.AddNewComputer",
                    Parameters = new[]
                    {
                        new ActionParameterDefinition
                        {
                            Name = UpdateParameter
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
            // A first value that is not an IBulkUpdate becomes null rather than throwing, and an
            // empty collection makes First throw before any update runs.
            var bulkUpdateParameter = parameters.First() as IBulkUpdate;

            // Perform the bulk update to the data set.
            result = nodeStore.ScadaSystem.UpdateEntities(bulkUpdateParameter, false).ErrorCode == ErrorCode.None;
            
            // Returns true even when the update failed; callers must read the outcome from result,
            // which holds whether the error code was None.
            return true;
        }
    }
}
