/*
 * Extension methods that turn an exception into an IError and carry an IError through exception
 * handling by wrapping it in ErrorWrapperException.
 */
using System;

namespace Lanlavel.Base.Errors
{
    public static class ErrorHelper
    {
        /// <summary>
        /// The error type defaults to InternalServerError; the exception and its message are both
        /// kept.
        /// </summary>
        public static IError ToError(this Exception e, ErrorType type = ErrorType.InternalServerError)
        {
            return new BaseError(e.Message, type, e);
        }

        public static ErrorWrapperException Wrap(this IError error)
        {
            return new ErrorWrapperException(error);
        }

        public static void Throw(this IError error)
        {
            throw new ErrorWrapperException(error);
        }
    }
}
