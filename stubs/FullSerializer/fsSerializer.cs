// Replaces FullSerializer's fsSerializer: reflection JSON of public/[SerializeField] fields, enums by name, lists, dictionaries, direct converters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace FullSerializer
{
	public class fsSerializer
	{
		private readonly Dictionary<Type, fsBaseConverter> _converters = new Dictionary<Type, fsBaseConverter>();
		private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		public fsSerializer()
		{
			// Registers every concrete fsDirectConverter (as the library's converter registrar does for its own).
			Assembly own = typeof(fsSerializer).Assembly;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly != own && !assembly.GetReferencedAssemblies().Any(n => n.Name == own.GetName().Name)) continue;
				foreach (Type type in assembly.GetTypes())
				{
					if (!type.IsAbstract && typeof(fsDirectConverter).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
					{
						var converter = (fsDirectConverter)Activator.CreateInstance(type);
						converter.Serializer = this;
						_converters[converter.ModelType] = converter;
					}
				}
			}
		}

		public fsResult TrySerialize<T>(T instance, out fsData data)
		{
			return TrySerialize(typeof(T), null, instance, out data);
		}

		public fsResult TryDeserialize<T>(fsData data, ref T instance)
		{
			object storage = instance;
			var result = TryDeserialize(data, typeof(T), null, ref storage);
			instance = storage == null ? default(T) : (T)storage;
			return result;
		}

		private fsBaseConverter GetConverter(Type type, Type overrideConverterType)
		{
			if (overrideConverterType != null)
			{
				var converter = (fsBaseConverter)Activator.CreateInstance(overrideConverterType);
				converter.Serializer = this;
				return converter;
			}
			fsBaseConverter found;
			return _converters.TryGetValue(type, out found) ? found : null;
		}

		/// <summary>
		/// storageType is not used when writing here, so no "$type" entry is added when the
		/// instance's runtime type differs from it, unlike FullSerializer, which writes one.
		/// </summary>
		public fsResult TrySerialize(Type storageType, Type overrideConverterType, object instance, out fsData data)
		{
			data = new fsData();
			if (instance == null) return fsResult.Success;
			Type type = instance.GetType();
			var converter = GetConverter(type, overrideConverterType);
			if (converter != null) return converter.TrySerialize(instance, out data, storageType);

			if (instance is bool) data = new fsData((bool)instance);
			else if (instance is string) data = new fsData((string)instance);
			else if (type.IsEnum) data = new fsData(instance.ToString());
			else if (instance is float) data = new fsData(double.Parse(((float)instance).ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
			else if (instance is double) data = new fsData((double)instance);
			else if (type.IsPrimitive) data = new fsData(Convert.ToInt64(instance, CultureInfo.InvariantCulture));
			else if (instance is IDictionary)
			{
				var dict = new Dictionary<string, fsData>();
				Type valueType = type.GetGenericArguments()[1];
				var result = fsResult.Success;
				foreach (DictionaryEntry entry in (IDictionary)instance)
				{
					fsData valueData;
					result += TrySerialize(valueType, null, entry.Value, out valueData);
					dict[KeyToString(entry.Key)] = valueData;
				}
				data = new fsData(dict);
				return result;
			}
			else if (instance is IList)
			{
				var list = new List<fsData>();
				Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var result = fsResult.Success;
				foreach (object item in (IList)instance)
				{
					fsData itemData;
					result += TrySerialize(elementType, null, item, out itemData);
					list.Add(itemData);
				}
				data = new fsData(list);
				return result;
			}
			else
			{
				var dict = new Dictionary<string, fsData>();
				var result = fsResult.Success;
				foreach (FieldInfo field in GetFields(type))
				{
					fsData fieldData;
					result += TrySerialize(field.FieldType, null, field.GetValue(instance), out fieldData);
					dict[field.Name] = fieldData;
				}
				data = new fsData(dict);
				return result;
			}
			return fsResult.Success;
		}

		/// <summary>
		/// The object is built from storageType alone, while FullSerializer reads a "$type" entry
		/// so that it can create a derived type.
		/// </summary>
		public fsResult TryDeserialize(fsData data, Type storageType, Type overrideConverterType, ref object instance)
		{
			Type type = storageType;
			if (data.IsNull)
			{
				instance = type.IsValueType ? Activator.CreateInstance(type) : null;
				return fsResult.Success;
			}
			var converter = GetConverter(type, overrideConverterType);
			if (converter != null)
			{
				if (instance == null) instance = converter.CreateInstance(data, type);
				return converter.TryDeserialize(data, ref instance, type);
			}

			if (type == typeof(bool))
			{
				if (!data.IsBool) return Mismatch(data, type);
				instance = data.AsBool;
			}
			else if (type == typeof(string))
			{
				if (!data.IsString) return Mismatch(data, type);
				instance = data.AsString;
			}
			else if (type.IsEnum)
			{
				if (data.IsString) instance = Enum.Parse(type, data.AsString);
				else if (data.IsInt64) instance = Enum.ToObject(type, data.AsInt64);
				else return Mismatch(data, type);
			}
			else if (type.IsPrimitive)
			{
				if (data.IsInt64) instance = Convert.ChangeType(data.AsInt64, type, CultureInfo.InvariantCulture);
				else if (data.IsDouble) instance = Convert.ChangeType(data.AsDouble, type, CultureInfo.InvariantCulture);
				else return Mismatch(data, type);
			}
			else if (typeof(IDictionary).IsAssignableFrom(type))
			{
				if (!data.IsDictionary) return Mismatch(data, type);
				Type[] args = type.GetGenericArguments();
				var dict = (IDictionary)Activator.CreateInstance(type);
				var result = fsResult.Success;
				foreach (var pair in data.AsDictionary)
				{
					object value = null;
					result += TryDeserialize(pair.Value, args[1], null, ref value);
					dict[StringToKey(pair.Key, args[0])] = value;
				}
				instance = dict;
				return result;
			}
			else if (typeof(IList).IsAssignableFrom(type))
			{
				if (!data.IsList) return Mismatch(data, type);
				Type elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				List<fsData> items = data.AsList;
				IList list = type.IsArray ? Array.CreateInstance(elementType, items.Count) : (IList)Activator.CreateInstance(type);
				var result = fsResult.Success;
				for (int i = 0; i < items.Count; i++)
				{
					object value = null;
					result += TryDeserialize(items[i], elementType, null, ref value);
					if (type.IsArray) list[i] = value; else list.Add(value);
				}
				instance = list;
				return result;
			}
			else
			{
				if (!data.IsDictionary) return Mismatch(data, type);
				if (instance == null) instance = CreateObject(type);
				Dictionary<string, fsData> dict = data.AsDictionary;
				var result = fsResult.Success;
				foreach (FieldInfo field in GetFields(type))
				{
					fsData fieldData;
					if (!dict.TryGetValue(field.Name, out fieldData)) continue;
					object value = null;
					result += TryDeserialize(fieldData, field.FieldType, null, ref value);
					field.SetValue(instance, value);
				}
				return result;
			}
			return fsResult.Success;
		}

		internal static object CreateObject(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
		}

		/// <summary>
		/// Only fields are gathered here, while FullSerializer also serializes public
		/// auto-properties and members marked [fsProperty], which this stub ignores.
		/// </summary>
		private static FieldInfo[] GetFields(Type type)
		{
			FieldInfo[] fields;
			lock (_fields)
			{
				if (!_fields.TryGetValue(type, out fields))
				{
					fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), true) && !f.IsDefined(typeof(fsIgnoreAttribute), true)).ToArray();
					_fields[type] = fields;
				}
			}
			return fields;
		}

		private static fsResult Mismatch(fsData data, Type type)
		{
			return fsResult.Fail("Cannot deserialize " + data.Type + " into " + type.FullName);
		}

		private static string KeyToString(object key)
		{
			return key is string || key is Enum ? key.ToString() : Convert.ToString(key, CultureInfo.InvariantCulture);
		}

		private static object StringToKey(string key, Type keyType)
		{
			if (keyType == typeof(string)) return key;
			if (keyType.IsEnum) return Enum.Parse(keyType, key);
			return Convert.ChangeType(key, keyType, CultureInfo.InvariantCulture);
		}
	}
}
