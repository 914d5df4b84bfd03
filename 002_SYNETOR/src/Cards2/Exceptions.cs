/*
 * Defines two exception types derived from InvalidOperationException, each with the usual empty,
 * message, and message-plus-inner constructors. PlayingCard throws InvalidCardException for
 * negative or out-of-range IDs and for unparseable tags.
 */
using System;

namespace SYNETOR.Cards2 {
    public class InvalidCardException : InvalidOperationException {
        public InvalidCardException()
            : base() { }
        public InvalidCardException(string message)
            : base(message) { }
        public InvalidCardException(string message, Exception ex)
            : base(message, ex) { }
    }

    public class InvalidCardSignatureException : InvalidOperationException {
        public InvalidCardSignatureException()
            : base() { }
        public InvalidCardSignatureException(string message)
            : base(message) { }
        public InvalidCardSignatureException(string message, Exception ex)
            : base(message, ex) { }
    }
}
