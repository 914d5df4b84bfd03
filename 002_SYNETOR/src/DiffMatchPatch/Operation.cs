/*
 * Kinds of edit a diff step records: removed, added or unchanged text.
 */
namespace DiffMatchPatch {
    public enum Operation { DELETE, INSERT, EQUAL }
}
