/*
 * Converts object graphs to and from JSON text in which every typed value is an object carrying a
 * ".type" name. Serialize walks a value recursively by type test. It writes bare JSON for null,
 * strings, booleans and int, and a wrapper object for everything else: ".type" plus "value",
 * "values", or one property per dictionary entry, serialization entry or field. Deserialize parses
 * the whole text with JSON.Parse and reverses this: it resolves ".type" through BindType, picks a
 * branch by the resolved type, and recurses into nested values. Binder limits which named types
 * may be read, and Context is handed to ISerializable objects in both directions.
 */
using System;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Lanlavel.Net.JavaScript;

namespace Lanlavel.Net
{
	public class JSONFormatter : System.Runtime.Serialization.IFormatter
	{
		private System.Runtime.Serialization.SerializationBinder
		m_Binder;
		
		private System.Runtime.Serialization.StreamingContext
		m_StreamingContext;
		
		private System.Runtime.Serialization.ISurrogateSelector
		m_SurrogateSelector;
		
		public JSONFormatter()
		{
			// Defaults to all streaming states; this Context is passed to ISerializable
			// constructors when reading and to GetObjectData when writing.
			Context = new System.Runtime.Serialization.StreamingContext(System.Runtime.Serialization.StreamingContextStates.All);
		}
		
		public System.Runtime.Serialization.SerializationBinder
		Binder
		{
			get
			{
				return m_Binder;
			}
			
			set
			{
				m_Binder = value;
			}
		}
		
		public System.Runtime.Serialization.StreamingContext
		Context
		{
			get
			{
				return m_StreamingContext;
			}
			
			set
			{
				m_StreamingContext = value;
			}
		}
		
		public System.Runtime.Serialization.ISurrogateSelector
		SurrogateSelector
		{
			get
			{
				return m_SurrogateSelector;
			}
			
			set
			{
				m_SurrogateSelector = value;
			}
		}
		
		public object
		Deserialize(Stream serializationStream)
		{
			// The stream is decoded as UTF-8 and read to its end; the reader is not disposed, so
			// the caller keeps ownership of the stream.
			return Deserialize(new StreamReader(serializationStream, System.Text.Encoding.UTF8));
		}
		
		public object
		Deserialize(TextReader reader)
		{
			// The entire input is read and parsed in one step, then handed to the JSONValue
			// overload.
			return Deserialize(JSON.Parse(reader.ReadToEnd()));
		}

        #region Nested type: KeyConverter

        /// <summary>
        /// Turns a JSON property name, which is always a string, back into a key of the
        /// dictionary's key type.
        /// </summary>
        public delegate object KeyConverter(string s);

        #endregion

        /// <summary>
        /// Objects are dispatched on their resolved type and scalars on their JSON kind; anything
        /// else ends in NotSupportedException. Example: {".type":"System.Int64","value":"5"}
        /// resolves through BindType to Int64, which is primitive, so Int64.Parse("5") returns 5L.
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.SerializationFormatter)]
        public object Deserialize(JSONValue value)
        {
            if (value is JSONObject)
            {
                var obj = value as JSONObject;
                // ".type" is the discriminator the serializer writes first in every wrapper
                // object; a plain JSON object without it is read as Dictionary<string, object>.
                string typestr = obj.GetString(".type", null);

                Type type;

                if (typestr == null)
                {
                    type = typeof (Dictionary<string, object>);
                }
                else
                {
                    switch (typestr)
                    {
                        // These short names are the ones Serialize writes for ObjectID and
                        // VersionID, so they are mapped directly instead of going through
                        // BindType.
                        case "Lanlavel.ObjectID":
                            type = typeof (Lanlavel.Base.ObjectID);
                            break;
                        case "Lanlavel.VersionID":
                            type = typeof (Lanlavel.Base.VersionID);
                            break;
                        default:
                            type = BindType(typestr);
                            break;
                    }
                }


#region SystemTypes
				
				// Each numeric "value" is read as text and parsed with the invariant culture, so
				// decimal points do not depend on the machine's locale.
				if(type == typeof(sbyte))
				{
					return SByte.Parse(obj.GetString("value", null), CultureInfo.InvariantCulture);
				}

				if(type == typeof(byte))
				{
					return Byte.Parse(obj.GetString("value", null), CultureInfo.InvariantCulture);
				}

				if(type == typeof(System.Int16))
				{
					return Int16.Parse(obj.GetString("value", null), CultureInfo.InvariantCulture);
				}

				if(type == typeof(System.UInt16))
				{
					return UInt16.Parse(obj.GetString("value", null), CultureInfo.InvariantCulture);
				}
				
				if(type == typeof(int))
				{
					return Int32.Parse(obj.GetString("value", null) , CultureInfo.InvariantCulture);
				}

				if(type == typeof(uint))
				{
					return UInt32.Parse(obj.GetString("value", null) , CultureInfo.InvariantCulture);
				}
				
				if(type == typeof(System.Int64))
				{
					return Int64.Parse(obj.GetString("value", null), CultureInfo.InvariantCulture);
				}

				if(type == typeof(System.UInt64))
				{
					return UInt64.Parse(obj.GetString("value", null), CultureInfo.InvariantCulture);
				}
				
				if(type == typeof(float))
				{
					return Single.Parse(obj.GetString("value", null), CultureInfo.InvariantCulture);
				}

				if(type == typeof(double))
				{
					return Double.Parse(obj.GetString("value", null), CultureInfo.InvariantCulture);
				}
				
				if(type == typeof(decimal))
				{
					return Decimal.Parse(obj.GetString("value", null), CultureInfo.InvariantCulture);
				}

				if(type == typeof(System.TimeSpan))
				{
					// Reads the constant format written by TimeSpan.ToString(); for example, 1
					// day, 2 hours, 3 minutes and 4 seconds is "1.02:03:04".
					return TimeSpan.Parse(obj.GetString("value", null));
				}

				if(type == typeof(System.DateTime))
				{
					// Parses the round-trip "o" text written by Serialize. AssumeUniversal treats
					// text without an offset as UTC, and ToUniversalTime makes the result's Kind
					// Utc in every case.
					return System.DateTime.ParseExact(obj.GetString("value", null), "o", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeUniversal).ToUniversalTime();
				}
				#endregion
#region Enums

				if(type.IsEnum)
				{
					// Only the numeric "value" is used; the "description" name written beside it
					// is ignored, and a missing value falls back to the 0 passed here.
					return Enum.ToObject(type, obj.GetInt("value", 0));
				}

#endregion

#region Arrays
				
				if(type.IsArray)
				{
					// The element type comes from the bound ".type". Each item in "values" is
					// deserialized on its own and stored by position, so every item must be
					// assignable to that element type or SetValue throws.
					JSONArray json_values = (JSONArray)obj.Get("values", null);
					Array values = Array.CreateInstance(type.GetElementType(), json_values.Count);
					
					int index = 0;
					foreach(JSONValue v in json_values)
					{
						values.SetValue(Deserialize(v), index++);
					}

					return values;
				}

				if(type == typeof(Lanlavel.Base.ObjectID))
				{
					return new Lanlavel.Base.ObjectID(obj.GetString("value", null));
				}

				if(type == typeof(Lanlavel.Base.VersionID))
				{
					return new Lanlavel.Base.VersionID(obj.GetString("value", null));
				}

#endregion
				
#region Dictionary Types

				// This is checked before ISerializable because Dictionary<,> implements both. It
				// needs a public parameterless constructor. Example: a Dictionary<int, object>
				// gets IntConverter, so property "42" becomes key 42, while ".type" is skipped as
				// metadata.
				if(typeof(System.Collections.IDictionary).IsAssignableFrom(type))
				{
					var res = (System.Collections.IDictionary)Activator.CreateInstance(type);
					
					System.Type[] genericTypes = null;
					
					// Keys stay strings unless the dictionary is generic with an int, ObjectID or
					// VersionID key type; genericTypes[0] is that key type.
					KeyConverter converter = NullConverter;
					
					if(type.IsGenericType)
					{
						genericTypes = type.GetGenericArguments();
						
						if(genericTypes[0] == typeof(int))
						{
							converter = IntConverter;
						}
		
						if(genericTypes[0] == typeof(Lanlavel.Base.ObjectID))
						{
							converter = ObjectIDConverter;
						}
						
						if(genericTypes[0] == typeof(Lanlavel.Base.VersionID))
						{
							converter = VersionIDConverter;
						}
					}
                    
					foreach(KeyValuePair<string, Lanlavel.Net.JavaScript.JSONValue> kv in obj)
					{
						if(kv.Key == ".type")
							continue;

						// Add throws when two names convert to the same key, e.g. "1" and "01"
						// both become 1 through IntConverter.
						res.Add(converter(kv.Key), Deserialize(kv.Value));
					}
					return res;
				}				

#endregion
#region ISerializable

				// Every entry except ".type" is deserialized into a SerializationInfo. The type's
				// (SerializationInfo, StreamingContext) constructor, public or not, is then
				// invoked with this formatter's Context, mirroring what GetObjectData produced
				// when writing.
				if(typeof(System.Runtime.Serialization.ISerializable).IsAssignableFrom(type))
				{
					var info = new System.Runtime.Serialization.SerializationInfo(type, new System.Runtime.Serialization.FormatterConverter());
					
					foreach(KeyValuePair<string, Lanlavel.Net.JavaScript.JSONValue> kv in obj)
					{
						if(kv.Key == ".type")
							continue;
						info.AddValue(kv.Key, Deserialize(kv.Value));
					}
					
					var ctor = type.GetConstructor(BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.CreateInstance, null, new Type[] {
						typeof(System.Runtime.Serialization.SerializationInfo),
						typeof(System.Runtime.Serialization.StreamingContext)
					}, null);
					object res = ctor.Invoke(new object[] { info, Context });
					
					// OnDeserialization is raised right after this one object is built, with a
					// null sender, rather than once after the whole graph.
					if(res is System.Runtime.Serialization.IDeserializationCallback)
					{
						((System.Runtime.Serialization.IDeserializationCallback)res).OnDeserialization(null);
					}
					
					return res;
				}
				
#endregion
#region fields
				
				// This is the last resort for [Serializable] types: a parameterless constructor
				// builds the instance, then each property name is matched to an instance field by
				// name, and names with no such field are skipped.
				if(type.IsSerializable)
				{
					object res = Activator.CreateInstance(type);
					
					foreach(KeyValuePair<string, Lanlavel.Net.JavaScript.JSONValue> kv in obj)
					{
						if(kv.Key == ".type")
							continue;
						
						FieldInfo field = type.GetField(kv.Key, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
						
						if(field != null)
						{
							field.SetValue(res, Deserialize(kv.Value));
						}
						
					}
					
					return res;
				}

#endregion
			}
			else
			{

#region Base Types
				// Scalars carry no ".type"; each JSON kind is returned through its own JSONValue
				// accessor, and JSON null becomes null.
				if(value is JSONString)
					return value.ToJSONString();
				
				if(value is JSONBoolean)
					return value.ToJSONBoolean();

				if(value is JSONInt)
					return value.ToJSONInteger();
				
				if(value is JSONDouble)
					return value.ToJSONDouble();
				
				if(value is JSONNull)
					return null;

#endregion
			}
			// Reached by a bare JSONArray, an unhandled JSONValue kind, or a typed object that
			// matches none of the branches above.
			throw new System.NotSupportedException();
		}

        // A named type is read only if it is one of the formatter's own value types, an enum, an array
        // or a Dictionary<,>, or if the Binder admits it.
        private Type BindType(string typestr)
        {
            // throwOnError is true, so an unresolvable name raises an exception instead of
            // returning null. A name without an assembly part resolves only from the calling
            // assembly or the core library.
            Type type = System.Type.GetType(typestr, true);
            if (type.IsPrimitive || type.IsEnum || type.IsArray || type == typeof(decimal) || type == typeof(TimeSpan) || type == typeof(DateTime)
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
                return type;
            // The Binder must map the name back to this same Type object; with no Binder set, only
            // the kinds listed above are accepted.
            if (m_Binder != null && m_Binder.BindToType(type.Assembly.FullName, type.FullName) == type)
                return type;
            throw new System.Runtime.Serialization.SerializationException("Type not admitted by the binder: " + typestr);
        }

        private static object NullConverter(string v)
        {
            return v;
        }

        private static object IntConverter(string v)
        {
            // Example: "42" gives 42; text that is not an integer makes int.Parse throw.
            return int.Parse(v);
        }

        private static object ObjectIDConverter(string v)
        {
            return new Lanlavel.Base.ObjectID(v);
        }

        private static object VersionIDConverter(string v)
        {
            return new Lanlavel.Base.VersionID(v);
        }
		
		/// <summary>
		/// Output is UTF-8. The writer is flushed in finally so text written before an exception
		/// still reaches the stream, and it is not disposed, leaving the stream open for the
		/// caller.
		/// </summary>
		public void
		Serialize(Stream serializationStream, object graph)
		{
			var stream = new StreamWriter(serializationStream, System.Text.Encoding.UTF8);
			
			try
			{
				Serialize(stream, graph);
			}
			finally
			{
				stream.Flush();
			}
		}
		
		
		/// <summary>
		/// Branches are tested in order, and the order matters: Delegate and both dictionary tests
		/// come before ISerializable because those types also implement it. Example: (long)5 is
		/// written as {".type":"System.Int64","value":"5"}, while (int)5 is written as 5.
		/// </summary>
		public void
		Serialize(TextWriter writer, object graph)
		{
			if(graph == null)
			{
				// Null
				writer.Write("null");
			}
			else
			                         
#region Strings
			                         
			if(graph is string)
			{
				// Primitive Type
				writer.Write(JSONString.ToJSON(graph.ToString()));
			}
			else
			                         
#endregion
#region Base Types

			if(graph is bool)
			{
				writer.Write((bool)graph ? "true" : "false");
			}
			else
			
#endregion
#region System Types

			if(graph is DateTime)
			{
				// The round-trip "o" format keeps full tick precision and the offset, which
				// Deserialize reads back with ParseExact.
				writer.Write("{\".type\":\"System.DateTime\",\"value\":\"");
				writer.Write(((System.DateTime)graph).ToString("o")); writer.Write("\"}");
			}
			else
			if(graph is TimeSpan)
			{
				writer.Write("{\".type\":\"System.TimeSpan\",\"value\":\"");
				writer.Write(((System.TimeSpan)graph).ToString()); writer.Write("\"}");
			}
			else
				
			if(graph is byte)
			{
				writer.Write("{\".type\":\"System.Byte\",\"value\":"); writer.Write(((byte)graph).ToString(CultureInfo.InvariantCulture)); writer.Write("}"); 
			}
			else if(graph is sbyte)
			{
				writer.Write("{\".type\":\"System.SByte\",\"value\":"); writer.Write(((sbyte)graph).ToString(CultureInfo.InvariantCulture)); writer.Write("}"); 
			}
			           
			else if(graph is ushort)
			{
				writer.Write("{\".type\":\"System.UInt16\",\"value\":"); writer.Write(((ushort)graph).ToString(CultureInfo.InvariantCulture)); writer.Write("}"); 
			}
			
			else if(graph is short)
			{
				writer.Write("{\".type\":\"System.Int16\",\"value\":"); writer.Write(((short)graph).ToString(CultureInfo.InvariantCulture)); writer.Write("}"); 
			}

			else if(graph is uint)
			{
				writer.Write("{\".type\":\"System.UInt32\",\"value\":\"");
				writer.Write(((uint)graph).ToString(CultureInfo.InvariantCulture)); writer.Write("\"}");
			}
			
			else if(graph is int)
			{
				// An int is written as a bare JSON number with no wrapper; it is read back by the
				// JSONInt branch of Deserialize.
				writer.Write(((int)graph).ToString(CultureInfo.InvariantCulture)); 
			}
			
			else if(graph is ulong)
			{
				writer.Write("{\".type\":\"System.UInt64\",\"value\":\"");
				writer.Write(((ulong)graph).ToString(CultureInfo.InvariantCulture)); writer.Write("\"}");
			}
			
			else if(graph is long)
			{
				writer.Write("{\".type\":\"System.Int64\",\"value\":\"");
				writer.Write(((long)graph).ToString(CultureInfo.InvariantCulture)); writer.Write("\"}");
			}
			
			else if(graph is float)
			{
				// "R" keeps enough digits for the text to parse back to the same value; it is
				// quoted so Deserialize reads it as a string.
				writer.Write("{\".type\":\"System.Single\",\"value\":\""); writer.Write(((float)graph).ToString("R", CultureInfo.InvariantCulture)); writer.Write("\"}"); 
			}
			
			else if(graph is double)
			{
				writer.Write("{\".type\":\"System.Double\",\"value\":\""); writer.Write(((double)graph).ToString("R", CultureInfo.InvariantCulture)); writer.Write("\"}");
			}

			else if(graph is decimal)
			{
				writer.Write("{\".type\":\"System.Decimal\",\"value\":\"");
				writer.Write(((decimal)graph).ToString(CultureInfo.InvariantCulture)); writer.Write("\"}");
			}

#endregion
#region Enums
			else if(graph is Enum)
			{
				writer.Write("{\".type\":\"");
				// The assembly-qualified name lets Type.GetType find the enum outside this
				// assembly, and BindType admits enums without consulting the Binder.
				writer.Write(graph.GetType().AssemblyQualifiedName);
				writer.Write("\",\"description\":");
				writer.Write(JSONString.ToJSON(graph.ToString()));
				writer.Write(",\"value\":");
				// Convert.ToInt64 widens the underlying value; for example, a byte-backed member
				// with value 3 writes "value":3 next to its name.
				writer.Write(Convert.ToInt64(graph, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
				writer.Write("}");
			}
#endregion
#region Equatable Types

			else if(graph is Lanlavel.Base.ObjectID)
			{
				// These short names match the switch in Deserialize that maps them back without
				// BindType.
				writer.Write("{\".type\":\"Lanlavel.ObjectID\",\"value\":\""); writer.Write(graph.ToString()); writer.Write("\"}");
			}
			
			else if(graph is Lanlavel.Base.VersionID)
			{
				writer.Write("{\".type\":\"Lanlavel.VersionID\",\"value\":\""); writer.Write(graph.ToString()); writer.Write("\"}");
			}
#endregion
#region Reflected or ISerializable
			
			else if(graph is Delegate)
			{
				// Delegates are rejected here, before the ISerializable test they would otherwise
				// pass.
				throw new Exception("Unsupported object type: " + graph.GetType());
			}
			else
			if(graph is System.Collections.Generic.IDictionary<string, object>)
			{
				// Written as an object whose first property is ".type", followed by one property
				// per entry, which the IDictionary branch of Deserialize reads back.
				writer.Write("{\".type\":\"");
				writer.Write(graph.GetType().AssemblyQualifiedName);
				writer.Write("\"");
				
				foreach(var kv in (System.Collections.Generic.IDictionary<string, object>)graph)
				{
					writer.Write(",");
					writer.Write(JSONString.ToJSON(kv.Key));
					writer.Write(":");
					
					Serialize(writer, kv.Value);
				}
				writer.Write("}");
			}
			else 
			if(graph is IDictionary)
			{
				writer.Write("{\".type\":\""); writer.Write(graph.GetType().AssemblyQualifiedName);
				writer.Write("\"");
				IDictionaryEnumerator enumerator = ((IDictionary)graph).GetEnumerator();

				while(enumerator.MoveNext())
				{
					writer.Write(",");
					// Keys become property names through invariant Convert.ToString; for example,
					// int key 42 becomes "42", which IntConverter turns back into 42 when reading.
					writer.Write(JSONString.ToJSON(Convert.ToString(enumerator.Key, CultureInfo.InvariantCulture)));
					writer.Write(":");
					Serialize(writer, enumerator.Value);
				}
				writer.Write("}");
			}
			else
			if(graph is Array)
			{
				// Elements go under "values"; count only controls the separators, so three
				// elements write two commas.
				writer.Write("{\".type\":\""); writer.Write(graph.GetType().AssemblyQualifiedName); writer.Write("\", \"values\":[");
				IEnumerator enumerator = ((IEnumerable)graph).GetEnumerator();

				int count = 0;
				while(enumerator.MoveNext())
				{
					if(count++ > 0)
					{
						writer.Write(",");
					}

					Serialize(writer, enumerator.Current);
				}
				writer.Write("]}");
			}
			else 
			if(graph is System.Runtime.Serialization.ISerializable)
			{
				// The object writes its own entries through GetObjectData with this Context. Each
				// entry becomes a property that Deserialize feeds back to the (SerializationInfo,
				// StreamingContext) constructor.
				var info = new System.Runtime.Serialization.SerializationInfo(graph.GetType(), new System.Runtime.Serialization.FormatterConverter());
				  
				((System.Runtime.Serialization.ISerializable)graph).GetObjectData(info, Context);
				var enumerator = info.GetEnumerator();

				writer.Write("{\".type\":\""); writer.Write(graph.GetType().AssemblyQualifiedName); writer.Write("\"");
				while(enumerator.MoveNext())
				{
					writer.Write(",");
					writer.Write(JSONString.ToJSON(enumerator.Name));
					writer.Write(":");

					Serialize(writer, enumerator.Value);
				}
				writer.Write("}");
			}
			else
			if(graph.GetType().IsSerializable)
			{
				var type = graph.GetType();
				// Fields of every visibility are written except those marked [NonSerialized]. The
				// property names are the raw field names, which the reading side matches with
				// GetField.
				var fields = type.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);

				writer.Write("{\".type\":\""); writer.Write(type.AssemblyQualifiedName); writer.Write("\"");
				foreach(var field in fields)
				{
					if (field.IsNotSerialized)
					{
						continue;
					}	

					writer.Write(",");
					writer.Write(JSONString.ToJSON(field.Name));
					writer.Write(":");

					Serialize(writer, field.GetValue(graph));
				}
				writer.Write("}");
			}
			else
			{
				// Types that are not [Serializable] and fit none of the shapes above are rejected.
				throw new Exception(string.Format("Class {0} is not serializable", graph.GetType()));
			}
#endregion			
		}
	}
}
