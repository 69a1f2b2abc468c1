// Stand-in for Lantedor.Serialization, which can't be had here. It hands the work to
// Newtonsoft.Json, with the data-contract rules this library relies on.
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Lantedor.Serialization
{
    public static class Serializer
    {
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            // Interface-typed members and roots keep their concrete type.
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ContractResolver = new DataContractResolver()
        };

        public static byte[] Serialize(object value)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(object), s_settings));
        }

        public static T Deserialize<T>(byte[] data)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data), s_settings);
        }

        /// <summary>
        /// Creates objects without running their constructors, as a data contract serializer
        /// does, writes get-only auto-properties through their backing field, and treats a data
        /// contract class as an object even when it is also a collection.
        /// </summary>
        private sealed class DataContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                return objectType.IsClass && objectType.IsDefined(typeof(DataContractAttribute), false)
                    ? CreateObjectContract(objectType)
                    : base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (!objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => FormatterServices.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }

                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (!property.Writable && member is PropertyInfo propertyInfo)
                {
                    var backingField = propertyInfo.DeclaringType.GetField($"<{propertyInfo.Name}>k__BackingField",
                        BindingFlags.Instance | BindingFlags.NonPublic);
                    if (backingField != null)
                    {
                        property.ValueProvider = new ReflectionValueProvider(backingField);
                        property.Writable = true;
                    }
                }

                return property;
            }
        }
    }
}
