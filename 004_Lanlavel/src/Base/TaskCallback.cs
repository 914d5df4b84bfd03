/*
 * Callback shapes that deliver zero, one or two results alongside an error.
 */
using Lanlavel.Base.Errors;

namespace Lanlavel.Base {
	public delegate void TaskCallback(IError ex);
	public delegate void TaskCallback<in T>(T result, IError ex);
  public delegate void TaskCallback<in T,in U>(T r1, U r2, IError ex);
}
