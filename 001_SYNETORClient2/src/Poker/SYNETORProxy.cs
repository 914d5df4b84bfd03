/*
 * The client's handle on one server object: its InstanceID, the last state the server pushed for
 * it, and the requests that call its methods or set its properties on the server.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Lanlavel.Base.Errors;
using SYNETOR.Online2;
using SYNETOR.Online2.RPCTypes;

namespace SYNETOR.Client2.Poker
{
	public class SYNETORProxy<T>
	{
		private readonly InstanceID<T> instanceID;
		private object cached;

		public SYNETORProxy(InstanceID<T> instanceID)
		{
			this.instanceID = instanceID;
		}

		public SYNETORProxy(string id, string alias)
			: this(new InstanceID<T>(id, alias))
		{
		}

		public InstanceID<T> GetInstanceID()
		{
			return instanceID;
		}

		public bool HasCachedObject()
		{
			return cached != null;
		}

		public void SetObject(object o)
		{
			cached = o;
		}

		public R GetCached<R>(Func<T, R> getter)
		{
			return getter((T)cached);
		}

		/// <summary>
		/// A request to call the method that the expression calls, with the values of its arguments.
		/// </summary>
		public SYNETORMessage Call<R>(Expression<Func<T, R>> call, Action<R, IError> callback)
		{
			var method = (MethodCallExpression)call.Body;
			var request = new MethodCallRequest
			{
				ObjectID = instanceID.ID,
				Interface = method.Method.DeclaringType.ToString(),
				Member = method.Method.Name,
				Arguments = method.Arguments.Select(a => Expression.Lambda(a).Compile().DynamicInvoke()).ToArray(),
			};
			return new SYNETORMessage(request, typeof(R), callback == null ? null : new RPCResponseAction<R>(callback));
		}

		/// <summary>
		/// A request to set the property that the expression reads.
		/// </summary>
		public SYNETORMessage SetProperty<R>(Expression<Func<T, R>> property, R value, Action<IError> callback)
		{
			var member = ((MemberExpression)property.Body).Member;
			var request = new PropertySetRequest
			{
				ObjectID = instanceID.ID,
				Interface = member.DeclaringType.ToString(),
				Member = member.Name,
				Value = value,
			};
			return new SYNETORMessage(request, null, SYNETORMessage.Untyped(callback));
		}
	}
}
