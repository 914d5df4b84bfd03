/*
 * Holds per-message identity and connection state behind IContext, plus a lazily created
 * associative container. Both constructors set StringUserID and UserID together: one hashes the
 * string into an ObjectID, the other stores the ObjectID's text. Dispose releases the container
 * and drops the connection reference.
 */
using System;
using System.Threading;
using System.Net;

using Lanlavel;
using Lanlavel.Base;
using Lanlavel.Base.Collections;

namespace Lanlavel.Net
{
	public class MessageContext :
		IContext, IDisposable
	{
		private IConnection connection;
		private int contextID;
		private IPEndPoint origin;
		private ObjectID userID;
		private ObjectID groupID;
		private ObjectID sessionID;
		private AssociativeContainer container;
		private ObjectID[] groups;

        private string m_StringUserID;

        private object m_UserInstanceID;

		public MessageContext (IConnection connection, int contextID, IPEndPoint origin, string userID, ObjectID groupID, ObjectID sessionID, ObjectID[] groups)
		{
			this.connection = connection;
			this.contextID = contextID;
			this.origin = origin;
			this.StringUserID = userID;
			// The string is kept as given and also hashed with the fixed argument 123 into UserID,
			// so both forms describe the same user.
			this.userID = ObjectID.Hash(userID, 123);
			this.groupID = groupID;
			this.sessionID = sessionID;
			this.groups = groups;
		}

        public MessageContext(IConnection connection, int contextID, IPEndPoint origin, ObjectID userID, ObjectID groupID, ObjectID sessionID, ObjectID[] groups)
        {
            this.connection = connection;
            this.contextID = contextID;
            this.origin = origin;
            this.userID = userID;
            this.StringUserID = userID.ToString();
            this.groupID = groupID;
            this.sessionID = sessionID;
            this.groups = groups;
        }

		public IConnection Connection {
			get {
				return connection;
			}
			set {
				connection = value;
			}
		}

		public IPEndPoint Origin {
			get {
				return origin;
			}
			set {
				origin = value;
			}
		}

		public string StringUserID {
			get {
				return m_StringUserID;
			}
			set {
				m_StringUserID = value;
			}
		}

		public ObjectID UserID {
			get {
				return userID;
			}
			set {
				userID = value;
			}
		}

		public ObjectID GroupID {
			get {
				return groupID;
			}
			set {
				groupID = value;
			}
		}

		public ObjectID SessionID {
			get {
				return sessionID;
			}
			set {
				sessionID = value;
			}
		}

		public int ContextID {
			get {
				return contextID;
			}
			set {
				contextID = value;
			}
		}

		public ObjectID[] Groups
		{
			get
			{
				return groups;
			}
			set
			{
				groups = value;
			}
		}

		public object 
		UserInstanceID
		{
		    get
		    {
		        return m_UserInstanceID;
		    }
		
		    set
		    {
		        m_UserInstanceID = value;
		    }
		}


		public IAssociativeContainer AssociativeContainer {
			get {
				if(container == null) {
					// CompareExchange installs the new container only if the field is still null,
					// so concurrent first calls all return one instance; a losing thread's
					// container is simply dropped.
					Interlocked.CompareExchange(ref container, new AssociativeContainer(), null);
				}
				return container;
			}
		}
		
		public void Dispose() {
			if(container != null) {
				container.Dispose();
				// Clears the field only if it still holds the instance just disposed; a later
				// AssociativeContainer read creates a fresh one.
				Interlocked.CompareExchange(ref container, null, container);
			}
			connection = null;
		}
	}
}
