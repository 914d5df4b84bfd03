/*
 * Checkpoint contract holding its source instance, creation time, script JSON and a property bag.
 * Reading these and calling Restore, which takes a new ID and a description, is limited to
 * OrganizerRole, though ScriptJson carries no access attribute.
 */
namespace SYNETOR.Online2.Interfaces {

    using System;
    using System.Collections.Generic;

    using SYNETOR.Online2.Attributes;
    using SYNETOR.Online2.Roles;

    public interface ICheckpoint {
        [ReadAccess(typeof(OrganizerRole))]
        InstanceID Source { get; }

        [ReadAccess(typeof(OrganizerRole))]
        DateTime CreateTime { get; }

        string ScriptJson { get; set; }

        [ReadAccess(typeof(OrganizerRole))]
        Dictionary<string, object> PropertyBag { get; }

        [ExecuteAccess(typeof(OrganizerRole))]
        bool Restore(string newID, string description);
    }
}
