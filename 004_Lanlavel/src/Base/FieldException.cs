/*
 * An exception that carries the name of the field it concerns alongside its message. The field
 * name survives binary serialization because GetObjectData stores it under a key that the
 * protected constructor reads back. ThrowBaseError passes ErrorHelper.Throw a BaseError whose text
 * is the field and message joined by a colon, with ErrorType.InvalidAction.
 */
#region Using Directives

using Lanlavel.Base;
using Lanlavel.Base.Errors;

using System;
using System.Text;
using System.Runtime.Serialization;

#endregion

namespace Lanlavel.Base
{
    [Serializable]
    public class FieldException : Exception
    {
        #region Protected Fields

        protected string field;

        #endregion


        #region Constructors

        public FieldException() { }
        public FieldException(string field, string message) : base(message) { this.field = field; }
        public FieldException(string field, string message, Exception inner) : base(message, inner) { this.field = field; }

        protected FieldException(SerializationInfo info, StreamingContext context) : base(info, context) { field = info.GetString("FE_Field"); }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // This key must match the one read by the serialization constructor, or the field
            // comes back wrong after deserialization.
            info.AddValue("FE_Field", field, typeof(string));
        }

        #endregion

        #region Public Methods

        public string Field { get { return field; } }

        public void ThrowBaseError()
        {
            ErrorHelper.Throw(
                new BaseError(field + ": " + Message, ErrorType.InvalidAction, null));
        }
        #endregion
    }
}
