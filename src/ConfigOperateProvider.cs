/*
 * Runs a fixed set of actions against a shared node store and reports each run as an
 * OperationStatus. GetActionDefinitions and ExecuteAction hand their work to the request queue and
 * block until it finishes, with no cancellation. ExecuteAction finds the action by definition id,
 * checks the parameter count, runs it and records submit, start and finish times together with the
 * outcome. The single-definition lookup, listing, status, cancel and non-logging access members
 * throw NotSupportedException, and CheckAccess only asks for an authenticated principal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading;
using JaldeMex.Asb.Core;
using JaldeMex.Asb.Operate.ProviderV1;
using JaldeMex.ConfigBrowseProvider.Interfaces;
using JaldeMex.Common.RequestQueue;

namespace JaldeMex.ConfigBrowseProvider
{
    internal class ConfigOperateProvider : IOperateProvider, IAuthorizationProvider, IDisposable
    {
        public ConfigOperateProvider(IReadOnlyCollection<IAction> actions, INodeStore nodeStore, IRequestQueue requestQueue)
        {
            this.actions = actions;
            this.nodeStore = nodeStore;
            this.requestQueue = requestQueue;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Definitions are read inside the queued delegate and copied into a new array, so callers
        /// get a snapshot in the collection's order.
        /// </summary>
        public IReadOnlyCollection<ActionDefinition> GetActionDefinitions()
        {
            return
                requestQueue.QueueRequestAndWait(() => actions.Select(x => x.Definition).ToArray(),
                CancellationToken.None);
        }

        public ActionDefinition GetActionDefinition(string id) => throw new NotSupportedException();

        /// <summary>
        /// The status is created in the delegate before any check, so a caller gets an id and
        /// SubmittedTime even for ActionNotFound or InvalidParameters, but no start, finish or
        /// result; ActionSucceeded means the action ran, and its own pass or fail lands in
        /// status.Success.
        /// </summary>
        public OperationStartState ExecuteAction(string id, IReadOnlyCollection<object> parameters, out OperationStatus operationStatus)
        {
            OperationStatus status = null;

            OperationStartState result = requestQueue.QueueRequestAndWait(() =>
            {
                status = CreateOperationStatus();

                // The first action whose definition id matches wins, so a later action with a
                // duplicate id is never run.
                IAction action = actions.FirstOrDefault(x => x.Definition.Id == id);
                if (action == null) return OperationStartState.ActionNotFound;

                if(!ParametersValid(action.Definition, parameters)) return OperationStartState.InvalidParameters;

                status.StartTime = DateTimeOffset.Now;
                object actionResult;
                bool success = action.Execute(nodeStore, parameters, out actionResult);
                status.Success = success;
                status.FinishTime = DateTimeOffset.Now;
                status.Result = actionResult;

                return OperationStartState.ActionSucceeded;
            }, CancellationToken.None);

            operationStatus = status;
            return result;
        }

        public IReadOnlyCollection<OperationStatus> GetOperations() => throw new NotSupportedException();

        public OperationStatus GetOperationStatus(Guid id) => throw new NotSupportedException();

        public OperationStatus CancelOperation(Guid id) => throw new NotSupportedException();

        private static OperationStatus CreateOperationStatus()
        {
            return new OperationStatus
            {
                Id = Guid.NewGuid(),
                SubmittedTime = DateTimeOffset.Now
            };
        }

        /// <summary>
        /// Only counts are compared and null counts as empty: two declared parameters with null
        /// passed gives false, while no declared parameters with an empty list gives true.
        /// </summary>
        private static bool ParametersValid(ActionDefinition definition, IReadOnlyCollection<object> parameters)
        {
            if (definition.Parameters == null && parameters == null) return true;
            if (definition.Parameters == null) return parameters.Count == 0;
            if (parameters == null) return definition.Parameters.Count == 0;
            return definition.Parameters.Count == parameters.Count;
        }
		public bool CheckAccess(ClaimsPrincipal principal, string action, string resource)
		{
			// Only a signed-in user may run the actions.
			return principal != null && principal.Identity != null && principal.Identity.IsAuthenticated;
		}

        public bool CheckAccessWithoutLogging(ClaimsPrincipal principal, string action, string resource)
        {
            throw new NotSupportedException();
        }

        private readonly IReadOnlyCollection<IAction> actions;
        private readonly INodeStore nodeStore;
        private readonly IRequestQueue requestQueue;
    }
}
