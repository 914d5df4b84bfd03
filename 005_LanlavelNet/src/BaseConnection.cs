/*
 * Abstract connection base that pairs requests with replies: a subclass registers a callback to
 * get a nonzero ID, sends that ID with the request, and later passes the reply or error with the
 * same ID to a Callback overload, which removes the entry and invokes it once. Time adds a stored
 * offset to the current UTC time. Disposal releases the lazily created associative container and
 * sets the status to Disposed, and CallDisposed notifies Disposed listeners before doing so.
 */
using Lanlavel;
using Lanlavel.Base;
using Lanlavel.Base.Collections;
using Lanlavel.Base.Errors;
using Lanlavel.Base.Interfaces;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

namespace Lanlavel.Net
{
  public abstract class BaseConnection : IConnection
  {
    protected ILogger logger;
    protected IMessageHandler handler;
    protected IContext defaultContext;
    protected ConnectionStatus status;
    protected DateTime localTime;
    protected DateTime remoteTime;
    protected TimeSpan deltaTime;
    /// <summary>
    /// Pending replies keyed by ID; every access locks this dictionary.
    /// </summary>
    private Dictionary<uint, Action<ByteBuffer, IError>> callbacks = new Dictionary<uint, Action<ByteBuffer, IError>>();
    private uint callbackCount = 0;
    public BaseConnection(ILogger logger, IMessageHandler handler)
    {
      this.logger = logger;
      this.handler = handler;
      status = ConnectionStatus.Opened;
    }
    protected uint RegisterCallbackID(Action<ByteBuffer, IError> callback)
    {
      // A null callback gets ID 0, meaning no reply is awaited; both Callback overloads ignore ID
      // 0.
      if (callback == null)
        return 0;
      lock (callbacks)
      {
        // IDs start at 1 and rise by one per registration, so the first two calls return 1 and 2.
        ++callbackCount;
        callbacks.Add(callbackCount, callback);
        return callbackCount;
      }
    }
    protected void Callback(uint callbackID, ByteBuffer result)
    {
      if (callbackID == 0)
        return;
      Action<ByteBuffer, IError> callback;
      // The entry is removed under the lock and invoked outside it, so an unknown or repeated ID
      // finds nothing and each callback runs at most once.
      lock (callbacks)
      {
        if (callbacks.TryGetValue(callbackID, out callback))
        {
          callbacks.Remove(callbackID);
        }
      }
      if(callback!=null)
        callback(result, null);
    }
    protected void Callback(uint callbackID, IError ex)
    {
      if (callbackID == 0)
        return;
      Action<ByteBuffer,IError> callback;
      lock (callbacks)
      {
        if (callbacks.TryGetValue(callbackID, out callback))
        {
          callbacks.Remove(callbackID);
        }
      }
      if (callback != null)
        callback(default(ByteBuffer), ex);
    }
    /// <summary>
    /// With deltaTime at its default of zero this is plain UTC now; an offset of +2 seconds gives
    /// UtcNow plus 2 seconds.
    /// </summary>
    public virtual DateTime Time { get { return (DateTime.UtcNow + deltaTime); } }
    public abstract void Call(ObjectID destination, ByteBuffer message, Action<ByteBuffer, IError> result, IContext context = null);
    public abstract ConnectionType Type { get; }
    public IMessageHandler Handler { get { return handler; } }
    public IContext DefaultContext { get { return defaultContext; } }
    public void Dispose() { Dispose(true); }
    ~BaseConnection() { Dispose(false); }
    public event ConnectionDisposedDelegate Disposed
    {
      // Retries until no other thread swapped the list between the read and the CompareExchange,
      // so concurrent subscriptions are not lost.
      add { for (; ; ) { var t = disposedHandlers; var u = (ConnectionDisposedDelegate)Delegate.Combine(t, value); if (Interlocked.CompareExchange(ref disposedHandlers, u, t) == t) break; } }
      remove { for (; ; ) { var t = disposedHandlers; var u = (ConnectionDisposedDelegate)Delegate.Remove(t, value); if (Interlocked.CompareExchange(ref disposedHandlers, u, t) == t) break; } }
    }
    private ConnectionDisposedDelegate disposedHandlers;
    protected virtual void Dispose(bool disposing)
    {
      if(disposing)
      {
        lock(this)
        {
          if (container != null)
          {
            container.Dispose();
            Interlocked.CompareExchange(ref container, null, container);
          }
        }
        status = ConnectionStatus.Disposed;
      }
    }
    protected void CallDisposed()
    {
      // Listeners are called before Dispose, so they see the connection while its container still
      // exists.
      if(disposedHandlers!=null)
      {
        disposedHandlers(this);
        disposedHandlers = null;
      }
      Dispose(true);
    }
    public ConnectionStatus Status { get { return status; } }
    protected IAssociativeContainer container;
    public IAssociativeContainer AssociativeContainer
    {
      get
      {
        // If two threads race, CompareExchange keeps the first stored container and the other new
        // instance is discarded.
        if (container == null)
          Interlocked.CompareExchange(ref container, new AssociativeContainer(), null);
        return container;
      }
    }
  }
}
