/*
 * Permission queries over resources named by InstanceID: read and write checks take a property
 * name, execute checks take a method name, and each comes with and without an explicit IRole. Role
 * lookup, grouping of callers by role, and role assignment complete the contract.
 */
namespace SYNETOR.Online2.Interfaces {
    using System.Collections.Generic;

    using SYNETOR.Online2.Roles;

    public interface IAccessManager {
        bool CanRead(InstanceID resource, string propertyName);

        bool CanRead(InstanceID resource, string propertyName, IRole role);

        bool CanWrite(InstanceID resource, string propertyName);

        bool CanWrite(InstanceID resource, string propertyName, IRole role);

        bool CanExecute(InstanceID resource, string methodName);

        bool CanExecute(InstanceID resource, string methodName, IRole role);

        IRole GetAllRoles();

        IRole GetRole(InstanceID resource);

        Dictionary<IRole, List<InstanceID>> GetRoles(
            IEnumerable<InstanceID> callers,
            InstanceID resource);

        void AddRole(InstanceID user, IRole role);
    }
}
