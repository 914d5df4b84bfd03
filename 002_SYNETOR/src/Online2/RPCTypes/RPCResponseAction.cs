/*
 * Lets code holding only an untyped reply invoke a two-argument callback through
 * IRPCResponseAction; both Act overloads forward to the same stored delegate.
 */
using System;

using Lanlavel.Base;
using Lanlavel.Base.Errors;

namespace SYNETOR.Online2.RPCTypes
    {
    public class RPCResponseAction<T> : IRPCResponseAction
        {
        private Action<T, IError> action;

        public RPCResponseAction(Action<T, IError> action)
            {
            this.action = action;
            }

        public void Act(IError error)
            {
            // With no reply, the callback receives default(T), such as null or 0.
            action(default(T), error);
            }

        public void Act(object response, IError error)
            {
            try
                {
                // A mismatched reply type, or null when T is a non-nullable value type, makes this
                // cast throw, landing in the catch below.
                action((T) response, error);
                }
            catch (Exception e)
                {
                Logger.Error("Exception caught during RPCResponseAction<{0}>.Act(object response, IError error).", typeof(T).Name);

                if (response == null)
                    Logger.Error("Response is Null!");
                else
                    Logger.Error("Response is of type {0}!", response.GetType().Name);

                if (error == null)
                    Logger.Error("Error is Null!");
                else
                    Logger.Error("Error is of type {0}!", error.GetType().Name);

                Logger.Error("{0}", e);

                // Bare throw keeps the original stack trace.
                throw;
                }
            }
        }
    }
