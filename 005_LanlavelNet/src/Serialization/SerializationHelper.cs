/*
 * Extension methods that turn objects into JSON text through the static jsonHelper, then into
 * UTF-8 bytes in a ByteBuffer, and back the same way. Call sends either a serialized object or a
 * ready buffer through the connection to ObjectID.Null.
 */
using System;
using System.Text;

using Lanlavel;
using Lanlavel.Base;
using Lanlavel.Net;

namespace Lanlavel.Net.Serialization
{
    public static class SerializationHelper
    {
		/// <summary>
		/// Must be assigned before any conversion method is called, since all of them go through
		/// this field.
		/// </summary>
		public static IJsonHelper jsonHelper;
		
		
        public static void Call(this IConnection conn, object o)
        {
            conn.Call(ObjectID.Null, Serialize(o), null, null);
        }

        public static void Call(this IConnection conn, ByteBuffer b)
        {
            conn.Call(ObjectID.Null, b, null, null);
        }

        public static string ToJson(this object o)
        {
            return jsonHelper.SerializeObject(o);
        }

        public static object ToObject(this string json)
        {
            return jsonHelper.DeserializeObject(json);
        }

        public static T ToObject<T>(this string json)
        {
            return jsonHelper.DeserializeObject<T>(json);
        }

        public static object ToObject(this string json, Type t)
        {
            return jsonHelper.DeserializeObject(json, t);
        }

        public static string BufferToString(this ByteBuffer buffer)
        {
            // Decodes the whole buffer content as UTF-8, the same encoding ToBuffer uses, so text
            // round-trips unchanged.
            return System.Text.Encoding.UTF8.GetString(buffer.ToStream().ToArray());
        }

        public static ByteBuffer ToBuffer(this string json)
        {
            return new ByteBuffer(System.Text.Encoding.UTF8.GetBytes(json));
        }

        public static ByteBuffer Serialize(this object o)
        {
            return ToBuffer(ToJson(o));
        }

        public static object Deserialize(this ByteBuffer buffer)
        {
            return ToObject(BufferToString(buffer));
        }

        public static object Deserialize(this ByteBuffer buffer, Type t)
        {
            return ToObject(BufferToString(buffer), t);
        }

        public static T Deserialize<T>(this ByteBuffer buffer)
        {
            return ToObject<T>(BufferToString(buffer));
        }
    }
}
