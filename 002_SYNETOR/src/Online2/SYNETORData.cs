namespace SYNETOR.Online2 {
    /// <summary>
    /// Named by the client scripts; holds nothing they use.
    /// </summary>
    public static class SYNETORData {
    }
}
