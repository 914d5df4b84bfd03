/*
 * Holds an error's kind, message and optional exception text, and formats them as one string for
 * display or logging.
 */
using System;
using System.Linq;

namespace Lanlavel.Base.Errors
{
    public class BaseError : IError
    {
        private ErrorType _type;
        private string _message;
        private string _details;
        public ErrorType Type
        {
            get { return _type; }
            set { _type = value; }
        }
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
        public string Details
        {
            get { return _details; }
            set { _details = value; }
        }
        public BaseError(string message, ErrorType type, Exception exception = null)
        {
            Type = type;
            Message = message;
            // Details stays null when no exception is given, and the concatenation in ToString
            // then renders it as empty text.
            if (exception != null) Details = exception.ToString();
        }

        public override string ToString()
        {
            // Type prints as its enum name, and the details always follow a newline, even when
            // they are empty.
            return "Error! " + string.Join(", ", new string[]{ "Type: " + Type,
                "Message: " + Message })
                + "\nDetails: " + Details;
        }

    }
}
