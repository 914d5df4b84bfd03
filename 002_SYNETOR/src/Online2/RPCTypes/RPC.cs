/*
 * The requests and events that travel between client and server, each written as JSON with its
 * type name. A client names a server object by its ID string and the interface it is reached
 * through; the server pushes an object's whole JSON on subscribe and a Patch on each change.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Lanlavel.Performance;

namespace SYNETOR.Online2.RPCTypes {
    [Serializable]
    public abstract class RPC {
        /// <summary>
        /// Counts the arrival of this kind of request.
        /// </summary>
        public void Received() {
            EventCounter.Get(GetType(), "Received").Increment();
        }
    }

    /// <summary>
    /// Calls Member of the object ObjectID, reached through the interface Interface, with the
    /// argument values in order.
    /// </summary>
    [Serializable]
    public class MethodCallRequest : RPC {
        public string ObjectID;
        public string Interface;
        public string Member;
        public object[] Arguments;
    }

    /// <summary>
    /// Sets the property Member of the object ObjectID, reached through Interface, to Value.
    /// </summary>
    [Serializable]
    public class PropertySetRequest : RPC {
        public string ObjectID;
        public string Interface;
        public string Member;
        public object Value;
    }

    [Serializable]
    public class SubscribePushRequest : RPC {
        public string ObjectID;
        public string TypeName;

        public SubscribePushRequest(string objectID, Type iface) {
            ObjectID = objectID;
            TypeName = iface.ToString();
        }

        /// <summary>
        /// Asks again for the whole object after a patch could not be applied.
        /// </summary>
        public SubscribePushRequest(PushPatchEvent failed) {
            ObjectID = failed.ObjectID;
            TypeName = failed.TypeName;
        }
    }

    [Serializable]
    public class UnsubscribePushRequest : RPC {
        public string ObjectID;
        public string TypeName;

        public UnsubscribePushRequest(string objectID, Type iface) {
            ObjectID = objectID;
            TypeName = iface.ToString();
        }
    }

    [Serializable]
    public class PushEvent : RPC {
        public string Json;
        public string ObjectID;
        public string TypeName;
    }

    [Serializable]
    public class PushPatchEvent : RPC {
        public Patch Patch;
        public string ObjectID;
        public string TypeName;

        public override string ToString() {
            return string.Format("{0} {1} {2} -> {3}", TypeName, ObjectID, Patch.O, Patch.R);
        }
    }

    [Serializable]
    public class Ping : RPC {
        private static int lastID;

        public int ID;
        public long StartTicks;

        public Ping() {
            ID = Interlocked.Increment(ref lastID);
            StartTicks = Stopwatch.GetTimestamp();
        }
    }

    [Serializable]
    public class Pong {
        public DateTime ServerTime;
        public Ping Ping;
    }
}
