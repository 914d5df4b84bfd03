/*
 * The client's one connection to the server. Messages leave in the order they are added, from a
 * worker that first opens the connection ("host:port"). Answers reach their callbacks on the
 * thread that opened the connection when it has a SynchronizationContext (Unity's main thread
 * has one), else on the connection's thread. Pushes go to MessageProcessor's callbacks as they
 * arrive.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Lanlavel.Base.Errors;
using Lanlavel.Base.Interfaces;
using Lanlavel.Net;
using Lanlavel.Net.Serialization;
using SYNETOR.Online2;
using SYNETOR.Online2.DTO;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.RPCTypes;

namespace SYNETOR.Client2.Poker
{
	public static class SYNETORMessageQueue
	{
		private static readonly object outboxLock = new object();
		private static Task outbox = Task.FromResult(true);
		private static IConnection connection;
		private static IError connectionError;
		private static SynchronizationContext mainThread;
		private static volatile bool lostConnection;

		public static void Login(string server, string user, string password, ILogger logger, Action<InstanceID<IPlayer>, IError> callback, Action<PushEvent> pushCallback, Action<PushPatchEvent> patchCallback)
		{
			var world = Connect(server, logger, pushCallback, patchCallback);
			var passwordBytes = Encoding.UTF8.GetBytes(password);
			AddToOutbox(world.Call(w => w.Login(user, passwordBytes), callback));
		}

		public static void CreateUser(string server, string user, string password, PlayerContactInfoDTO contactInfo, ILogger logger, Action<InstanceID<IPlayer>, IError> callback, Action<PushEvent> pushCallback, Action<PushPatchEvent> patchCallback)
		{
			var world = Connect(server, logger, pushCallback, patchCallback);
			var passwordBytes = Encoding.UTF8.GetBytes(password);
			AddToOutbox(world.Call(w => w.CreateUser(user, passwordBytes, contactInfo), callback));
		}

		public static void ResetPassword(string server, string user, ILogger logger, Action<bool, IError> callback, Action<PushEvent> pushCallback, Action<PushPatchEvent> patchCallback)
		{
			var world = Connect(server, logger, pushCallback, patchCallback);
			AddToOutbox(world.Call(w => w.PasswordResetViaEmail(user), callback));
		}

		/// <summary>
		/// Drops any earlier connection and opens a new one to "host:port" before the next message
		/// leaves.
		/// </summary>
		private static SYNETORProxy<IWorld> Connect(string server, ILogger logger, Action<PushEvent> pushCallback, Action<PushPatchEvent> patchCallback)
		{
			ClearConnection();
			mainThread = SynchronizationContext.Current;
			SerializationHelper.jsonHelper = ClientJsonHelper.Instance;
			Enqueue(() =>
			{
				try
				{
					var separator = server.LastIndexOf(':');
					var opened = new StreamConnection(logger, new MessageProcessor(pushCallback, patchCallback),
						server.Substring(0, separator).Trim(), int.Parse(server.Substring(separator + 1).Trim()));
					opened.Disposed += closed => { if (closed == connection) lostConnection = true; };
					connection = opened;
				}
				catch (Exception ex)
				{
					connectionError = ex.ToError();
				}
			});
			return new SYNETORProxy<IWorld>(ID.Global<IWorld>());
		}

		public static void AddToOutbox(SYNETORMessage message)
		{
			Enqueue(() =>
			{
				if (connection == null)
					Dispatch(() => message.Fail(connectionError ?? new BaseError("Not connected", ErrorType.NotInitialized)));
				else
					message.Send(connection, Dispatch);
			});
		}

		public static void ClearConnection()
		{
			Enqueue(() =>
			{
				var old = connection;
				connection = null;
				connectionError = null;
				lostConnection = false;
				if (old != null)
					old.Dispose();
			});
		}

		public static bool CheckLostConnection()
		{
			return lostConnection;
		}

		private static void Enqueue(Action action)
		{
			lock (outboxLock)
				outbox = outbox.ContinueWith(t => action(), TaskScheduler.Default);
		}

		private static void Dispatch(Action answer)
		{
			var context = mainThread;
			if (context == null)
				answer();
			else
				context.Post(state => answer(), null);
		}
	}
}
