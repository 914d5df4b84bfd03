/*
 * The JSON that client and server exchange: Newtonsoft.Json with type names where the declared
 * type does not tell the type, resolved by name through TypeResolver, and [Serializable] types
 * written by their fields.
 */
using System;
using Lanlavel.Net.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SYNETOR.Online2;

namespace SYNETOR.Client2.Poker
{
	public class ClientJsonHelper : IJsonHelper
	{
		public static readonly ClientJsonHelper Instance = new ClientJsonHelper();

		private readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.Auto,
			SerializationBinder = new TypeResolverBinder(),
			ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false },
		};

		public string SerializeObject(object o)
		{
			return JsonConvert.SerializeObject(o, typeof(object), settings);
		}

		public object DeserializeObject(string json)
		{
			return JsonConvert.DeserializeObject(json, settings);
		}

		public T DeserializeObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		public object DeserializeObject(string json, Type t)
		{
			return JsonConvert.DeserializeObject(json, t, settings);
		}

		private class TypeResolverBinder : ISerializationBinder
		{
			public Type BindToType(string assemblyName, string typeName)
			{
				var type = TypeResolver.ResolveType(typeName);
				if (type == null)
					throw new JsonSerializationException("Unknown type " + typeName);
				return type;
			}

			public void BindToName(Type serializedType, out string assemblyName, out string typeName)
			{
				assemblyName = null;
				typeName = serializedType.FullName;
			}
		}
	}
}
