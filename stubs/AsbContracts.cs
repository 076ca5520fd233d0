// Stand-in for the host's service-bus contracts (JaldeMex.Asb.*): the plain types the plug-in
// implements or hands back to the host. Only the members the plug-in uses are declared.
using System;
using System.Collections.Generic;
using System.Security.Claims;

namespace JaldeMex.Asb.Core
{
    public interface IEntity
    {
        string Id { get; set; }
        string RowVersion { get; set; }
    }

    public interface IRepositoryConnectionFactory<out T>
    {
        T OpenConnection();
    }

    public interface IAuthorizationProvider
    {
        bool CheckAccess(ClaimsPrincipal principal, string action, string resource);
        bool CheckAccessWithoutLogging(ClaimsPrincipal principal, string action, string resource);
    }
}

namespace JaldeMex.Asb.Operate.ProviderV1
{
    public class ActionDefinition
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Group { get; set; }
        public int Order { get; set; }
        public IReadOnlyCollection<ActionParameterDefinition> Parameters { get; set; }
    }

    public class ActionParameterDefinition
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string DefaultValue { get; set; }
    }

    public enum OperationStartState
    {
        ActionSucceeded,
        ActionNotFound,
        InvalidParameters
    }

    public class OperationStatus
    {
        public Guid Id { get; set; }
        public DateTimeOffset SubmittedTime { get; set; }
        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset FinishTime { get; set; }
        public bool Success { get; set; }
        public object Result { get; set; }
    }

    public interface IOperateProvider
    {
        IReadOnlyCollection<ActionDefinition> GetActionDefinitions();
        ActionDefinition GetActionDefinition(string id);
        OperationStartState ExecuteAction(string id, IReadOnlyCollection<object> parameters, out OperationStatus operationStatus);
        IReadOnlyCollection<OperationStatus> GetOperations();
        OperationStatus GetOperationStatus(Guid id);
        OperationStatus CancelOperation(Guid id);
    }
}

namespace JaldeMex.Asb.Deployment.Core.Model
{
    public class PackageFileEntity
    {
        public string Tags { get; set; }
    }
}
