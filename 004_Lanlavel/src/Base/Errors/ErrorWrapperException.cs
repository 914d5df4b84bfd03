/*
 * An exception that carries an IError, with the error's message prefixed by "Error Wrapper: ".
 */
using System;

namespace Lanlavel.Base.Errors
{
    public class ErrorWrapperException : Exception
    {
        public IError Error { get; private set; }

        public ErrorWrapperException(IError error)
            : base("Error Wrapper: " + error.Message)
        {
            Error = error;
        }
    }
}
