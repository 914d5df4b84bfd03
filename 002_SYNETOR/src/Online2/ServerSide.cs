using System;

namespace SYNETOR.Online2 {
    /// <summary>
    /// The client's copies of server objects hold their state only; their operations run on the
    /// server, through a proxy.
    /// </summary>
    public static class ServerSide {
        public static Exception Only() {
            return new NotSupportedException("Runs on the server, through a proxy");
        }
    }
}
