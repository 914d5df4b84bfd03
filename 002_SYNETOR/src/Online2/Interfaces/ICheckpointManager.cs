/*
 * Organizer-only queries for the checkpoints of a source instance, returned either as a list of
 * typed IDs or as one CheckpointsDTO.
 */
namespace SYNETOR.Online2.Interfaces {
    using System.Collections.Generic;

    using SYNETOR.Online2.Attributes;
    using SYNETOR.Online2.DTO;
    using SYNETOR.Online2.Roles;

    public interface ICheckpointManager {
        [ExecuteAccess(typeof(OrganizerRole))]
        IList<InstanceID<ICheckpoint>> ListCheckpoints(InstanceID source);

        [ExecuteAccess(typeof(OrganizerRole))]
        CheckpointsDTO GetCheckpointsDTO(InstanceID source);
    }
}
