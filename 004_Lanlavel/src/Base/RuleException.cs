/*
 * Carries an application rule violation as an exception tagged with an enum code, and keeps that
 * code across serialization.
 */
using System;
using System.Runtime.Serialization;

using Lanlavel.Base.Errors;

namespace Lanlavel.Base {
  /// <summary>
  ///   Generic rule exception for all sort of application rule violations.
  /// </summary>
  [Serializable]
  public class RuleException: Exception{
    /// <summary>
    ///   Default constructor.
    /// </summary>
    public RuleException() {}

    public RuleException(Enum code, string message): base(message) {
      this.code = code;
    }

    public RuleException(Enum code, string message, Exception inner): base(message, inner) {
      this.code = code;
    }

    /// <summary>
    /// Reads the code back under the same key that GetObjectData writes, so the two keys must
    /// change together.
    /// </summary>
    protected RuleException(SerializationInfo info, StreamingContext context): base(info, context) {
      code    = (Enum)info.GetValue("RE_Code", typeof(Enum));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      base.GetObjectData(info, context);

      info.AddValue("RE_Code", code, typeof(Enum));
    }

    public Enum Code {
      get{ return code; }
    }

    /// <summary>
    /// Wraps only the message with the InvalidAction category in a new BaseError and hands it to
    /// ErrorHelper.Throw; the code is dropped.
    /// </summary>
    public void ThrowBaseError() {
      ErrorHelper.Throw(new BaseError(Message, ErrorType.InvalidAction, null));
    }

    protected Enum code;
  }
}
