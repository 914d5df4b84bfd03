/*
 * Defines the error categories and the read-only shape of an error, pairing a category with a
 * message and details.
 */
using System;

namespace Lanlavel.Base.Errors {
  public enum ErrorType {
    InternalServerError,
    IllegalAccess,
    InvalidUserName,
    InvalidPassword,
    ActorNotFound,
    TargetNotFound,
    UnknownType,
    AlreadyExists,
    NotInitialized,
    InvalidAction
  }

  public interface IError {
    ErrorType Type {get;}
    string    Message {get;}
    string    Details {get;}
  }
}
