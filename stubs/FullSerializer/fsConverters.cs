// Replaces FullSerializer's converter bases (fsBaseConverter, fsDirectConverter<T>) and the fsIgnore attribute.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class fsIgnoreAttribute : Attribute
	{
	}

	public abstract class fsBaseConverter
	{
		public fsSerializer Serializer;

		public virtual object CreateInstance(fsData data, Type storageType) { return fsSerializer.CreateObject(storageType); }
		public abstract fsResult TrySerialize(object instance, out fsData serialized, Type storageType);
		public abstract fsResult TryDeserialize(fsData data, ref object instance, Type storageType);

		protected fsResult CheckType(fsData data, fsDataType type)
		{
			if (data.Type != type) return fsResult.Fail(GetType().Name + " expected " + type + " but got " + data.Type + " in " + data);
			return fsResult.Success;
		}
	}

	public abstract class fsDirectConverter : fsBaseConverter
	{
		public abstract Type ModelType { get; }
	}

	public abstract class fsDirectConverter<TModel> : fsDirectConverter
	{
		public override Type ModelType { get { return typeof(TModel); } }

		public sealed override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
		{
			var dict = new Dictionary<string, fsData>();
			var result = DoSerialize((TModel)instance, dict);
			serialized = new fsData(dict);
			return result;
		}

		public sealed override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
		{
			var result = CheckType(data, fsDataType.Object);
			if (result.Failed) return result;
			var model = (TModel)instance;
			result += DoDeserialize(data.AsDictionary, ref model);
			instance = model;
			return result;
		}

		protected abstract fsResult DoSerialize(TModel model, Dictionary<string, fsData> serialized);
		protected abstract fsResult DoDeserialize(Dictionary<string, fsData> data, ref TModel model);

		protected fsResult SerializeMember<T>(Dictionary<string, fsData> data, Type overrideConverterType, string name, T value)
		{
			fsData memberData;
			var result = Serializer.TrySerialize(typeof(T), overrideConverterType, value, out memberData);
			if (result.Succeeded) data[name] = memberData;
			return result;
		}

		protected fsResult DeserializeMember<T>(Dictionary<string, fsData> data, Type overrideConverterType, string name, out T value)
		{
			fsData memberData;
			if (!data.TryGetValue(name, out memberData))
			{
				value = default(T);
				return fsResult.Fail("Unable to find member \"" + name + "\"");
			}
			object storage = null;
			var result = Serializer.TryDeserialize(memberData, typeof(T), overrideConverterType, ref storage);
			value = storage == null ? default(T) : (T)storage;
			return result;
		}
	}
}
