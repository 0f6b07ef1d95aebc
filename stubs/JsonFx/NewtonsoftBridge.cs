// Stands in for the JsonFx library (namespace JsonFx.Json); the JSON work is handed to Newtonsoft.Json.
// NewtonsoftBridge: the Newtonsoft.Json serializer set up to follow the rules the game relies on:
// - members: public instance fields and public properties with a public get and a public set,
//   matched by exact (case-sensitive) name; JSON keys without a member are skipped; objects are
//   made with their parameterless constructor, so absent keys keep the constructor's defaults;
//   a JSON null for a non-nullable value-type member leaves the member as it is;
// - enums are read from a name (exact case) or a number and written as the name;
// - DateTime is read from ISO text (round-trip kind) and written "yyyy-MM-ddTHH:mm:ss", with "Z"
//   after a conversion to UTC for Utc and Local kinds;
// - a JSON value read into `object` becomes a Dictionary<string, object> (objects), an array
//   (typed string[], Dictionary<string, object>[] ... when every item is a non-null value of one
//   reference type, object[] otherwise; so it is always an object[]), int, long, double, string,
//   bool or null;
// - float and double are written in invariant round-trip form ("1", "0.5");
// - a registered JsonFx JsonConverter is asked about every non-primitive type, at any depth.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
    internal static class NewtonsoftBridge
    {
        internal static readonly MemberContractResolver Resolver = new MemberContractResolver();

        internal static NJ.JsonSerializer CreateSerializer(IList<JsonConverter> converters)
        {
            var serializer = new NJ.JsonSerializer
            {
                ContractResolver = Resolver,
                Culture = CultureInfo.InvariantCulture,
                DateParseHandling = NJ.DateParseHandling.None,
                DateTimeZoneHandling = NJ.DateTimeZoneHandling.RoundtripKind,
                FloatParseHandling = NJ.FloatParseHandling.Double,
                Formatting = NJ.Formatting.None,
                MetadataPropertyHandling = NJ.MetadataPropertyHandling.Ignore,
                MissingMemberHandling = NJ.MissingMemberHandling.Ignore,
                NullValueHandling = NJ.NullValueHandling.Include,
                ObjectCreationHandling = NJ.ObjectCreationHandling.Replace,
                TypeNameHandling = NJ.TypeNameHandling.None,
            };
            // The first converter whose CanConvert accepts a type handles it: the game's own come first.
            foreach (JsonConverter converter in converters)
            {
                serializer.Converters.Add(new GameConverterAdapter(converter));
            }
            serializer.Converters.Add(new PlainValueConverter());
            serializer.Converters.Add(new EnumNameConverter());
            serializer.Converters.Add(new IsoDateTimeConverter());
            serializer.Converters.Add(new RoundTripFloatConverter());
            serializer.Converters.Add(new MemberObjectConverter());
            return serializer;
        }

        /// <summary>Numbers, bool, string, enums (and their nullable forms): never offered to a converter.</summary>
        internal static bool IsScalar(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
        }

        internal static bool IsNonNullableValueType(Type t)
        {
            return t.IsValueType && Nullable.GetUnderlyingType(t) == null;
        }

        /// <summary>A JSON value as plain .NET values (see the rules at the top of this file).</summary>
        internal static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                {
                    var dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                }
                case JTokenType.Array:
                {
                    var array = (JArray)token;
                    var items = new object[array.Count];
                    Type common = null;
                    bool uniform = items.Length > 0;
                    for (int i = 0; i < items.Length; i++)
                    {
                        items[i] = ToPlain(array[i]);
                        Type itemType = items[i] == null ? null : items[i].GetType();
                        if (itemType == null || itemType.IsValueType || (common != null && common != itemType))
                        {
                            uniform = false;
                        }
                        common = itemType;
                    }
                    if (!uniform)
                    {
                        return items;
                    }
                    Array typed = Array.CreateInstance(common, items.Length);
                    Array.Copy(items, typed, items.Length);
                    return typed;
                }
                case JTokenType.Integer:
                {
                    object value = ((JValue)token).Value;
                    if (value is BigInteger big)
                    {
                        return (double)big;
                    }
                    long number = Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    if (number >= int.MinValue && number <= int.MaxValue)
                    {
                        return (int)number;
                    }
                    return number;
                }
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Date:
                    return token.ToString(NJ.Formatting.None).Trim('"');
                default:
                    return ((JValue)token).Value;
            }
        }
    }

    /// <summary>Only public instance fields and public get+set properties, named as declared.</summary>
    internal sealed class MemberContractResolver : DefaultContractResolver
    {
        protected override JsonContract CreateContract(Type objectType)
        {
            JsonContract contract = base.CreateContract(objectType);
            bool frameworkType = objectType.Assembly == typeof(object).Assembly
                || (objectType.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal);
            if (!frameworkType && !(contract is JsonObjectContract) && !(contract is JsonArrayContract)
                && !(contract is JsonDictionaryContract) && !(contract is JsonPrimitiveContract))
            {
                // A project type with a TypeConverter, ISerializable and the like is still read
                // and written member by member.
                return CreateObjectContract(objectType);
            }
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, NJ.MemberSerialization memberSerialization)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            var seen = new HashSet<string>(StringComparer.Ordinal);
            var levels = new List<List<JsonProperty>>();
            // Most derived first, so a member hidden with `new` is the derived class's.
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                var level = new List<JsonProperty>();
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (seen.Add(field.Name))
                    {
                        level.Add(Make(field, memberSerialization, !field.IsInitOnly));
                    }
                }
                foreach (PropertyInfo property in t.GetProperties(flags))
                {
                    if (property.GetIndexParameters().Length == 0 && property.GetGetMethod() != null
                        && property.GetSetMethod() != null && seen.Add(property.Name))
                    {
                        level.Add(Make(property, memberSerialization, true));
                    }
                }
                levels.Add(level);
            }
            var result = new List<JsonProperty>();
            for (int i = levels.Count - 1; i >= 0; i--)
            {
                result.AddRange(levels[i]);
            }
            return result;
        }

        private JsonProperty Make(MemberInfo member, NJ.MemberSerialization memberSerialization, bool writable)
        {
            JsonProperty property = CreateProperty(member, memberSerialization);
            property.PropertyName = member.Name;
            property.Ignored = false;
            property.Readable = true;
            property.Writable = writable;
            property.ShouldSerialize = null;
            property.ShouldDeserialize = null;
            property.GetIsSpecified = null;
            property.SetIsSpecified = null;
            property.Converter = null;
            property.Required = NJ.Required.Default;
            property.NullValueHandling = null;
            property.DefaultValueHandling = null;
            return property;
        }
    }

    /// <summary>Reads classes and structs member by member, matching keys by exact name.</summary>
    internal sealed class MemberObjectConverter : NJ.JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(object) || NewtonsoftBridge.IsScalar(objectType) || objectType.IsAbstract
                || objectType.IsInterface || Nullable.GetUnderlyingType(objectType) != null)
            {
                return false;
            }
            var contract = NewtonsoftBridge.Resolver.ResolveContract(objectType) as JsonObjectContract;
            return contract != null && contract.DefaultCreator != null;
        }

        public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
        {
            var contract = (JsonObjectContract)serializer.ContractResolver.ResolveContract(objectType);
            if (reader.TokenType == NJ.JsonToken.Null)
            {
                return objectType.IsValueType ? contract.DefaultCreator() : null;
            }
            if (reader.TokenType != NJ.JsonToken.StartObject)
            {
                throw new NJ.JsonSerializationException(
                    "Expected a JSON object for " + objectType + ", found " + reader.TokenType + " at " + reader.Path + ".");
            }
            object target = contract.DefaultCreator();
            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case NJ.JsonToken.PropertyName:
                    {
                        string name = (string)reader.Value;
                        if (!reader.Read())
                        {
                            throw new NJ.JsonSerializationException("Unexpected end of JSON after key \"" + name + "\".");
                        }
                        JsonProperty property = contract.Properties.GetProperty(name, StringComparison.Ordinal);
                        if (property == null || property.Ignored || !property.Writable
                            || (reader.TokenType == NJ.JsonToken.Null && NewtonsoftBridge.IsNonNullableValueType(property.PropertyType)))
                        {
                            reader.Skip();
                            break;
                        }
                        object value = serializer.Deserialize(reader, property.PropertyType);
                        property.ValueProvider.SetValue(target, value);
                        break;
                    }
                    case NJ.JsonToken.Comment:
                        break;
                    case NJ.JsonToken.EndObject:
                        return target;
                    default:
                        throw new NJ.JsonSerializationException("Unexpected " + reader.TokenType + " at " + reader.Path + ".");
                }
            }
            throw new NJ.JsonSerializationException("Unexpected end of JSON while reading " + objectType + ".");
        }

        public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>A JSON value read into `object`.</summary>
    internal sealed class PlainValueConverter : NJ.JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object);
        }

        public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
        {
            return NewtonsoftBridge.ToPlain(JToken.ReadFrom(reader));
        }

        public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>Enums from a name (exact case) or a number; written as the name.</summary>
    internal sealed class EnumNameConverter : NJ.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return (Nullable.GetUnderlyingType(objectType) ?? objectType).IsEnum;
        }

        public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
        {
            Type enumType = Nullable.GetUnderlyingType(objectType) ?? objectType;
            switch (reader.TokenType)
            {
                case NJ.JsonToken.Null:
                    return enumType == objectType ? Activator.CreateInstance(enumType) : null;
                case NJ.JsonToken.String:
                    return Enum.Parse(enumType, (string)reader.Value, false);
                case NJ.JsonToken.Integer:
                case NJ.JsonToken.Float:
                    return Enum.ToObject(enumType, Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture));
                default:
                    throw new NJ.JsonSerializationException(
                        "Cannot read " + reader.TokenType + " as " + enumType + " at " + reader.Path + ".");
            }
        }

        public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }

    /// <summary>DateTime as ISO-8601 text.</summary>
    internal sealed class IsoDateTimeConverter : NJ.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case NJ.JsonToken.Null:
                    return objectType == typeof(DateTime) ? (object)default(DateTime) : null;
                case NJ.JsonToken.Date:
                    return (DateTime)reader.Value;
                case NJ.JsonToken.String:
                {
                    DateTime result;
                    if (DateTime.TryParse((string)reader.Value, CultureInfo.InvariantCulture,
                                          DateTimeStyles.RoundtripKind, out result))
                    {
                        return result;
                    }
                    throw new NJ.JsonSerializationException(
                        "\"" + reader.Value + "\" is not a date and time, at " + reader.Path + ".");
                }
                default:
                    throw new NJ.JsonSerializationException(
                        "Cannot read " + reader.TokenType + " as a date and time at " + reader.Path + ".");
            }
        }

        public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
        {
            var time = (DateTime)value;
            if (time.Kind == DateTimeKind.Unspecified)
            {
                writer.WriteValue(time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteValue(time.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "Z");
            }
        }
    }

    /// <summary>float and double written in invariant round-trip form.</summary>
    internal sealed class RoundTripFloatConverter : NJ.JsonConverter
    {
        public override bool CanRead { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(float) || objectType == typeof(double);
        }

        public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
        {
            double number = value is float f ? f : (double)value;
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                writer.WriteValue(number);
                return;
            }
            writer.WriteRawValue(value is float single
                ? single.ToString("R", CultureInfo.InvariantCulture)
                : number.ToString("R", CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Hands the types a game JsonConverter accepts to it, as JsonFx did.</summary>
    internal sealed class GameConverterAdapter : NJ.JsonConverter
    {
        private readonly JsonConverter inner;

        internal GameConverterAdapter(JsonConverter inner)
        {
            this.inner = inner;
        }

        public override bool CanConvert(Type objectType)
        {
            return !NewtonsoftBridge.IsScalar(objectType) && inner.CanConvert(objectType);
        }

        public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, NJ.JsonSerializer serializer)
        {
            if (reader.TokenType == NJ.JsonToken.Null)
            {
                return NewtonsoftBridge.IsNonNullableValueType(objectType) ? Activator.CreateInstance(objectType) : null;
            }
            if (reader.TokenType != NJ.JsonToken.StartObject)
            {
                throw new NJ.JsonSerializationException(
                    "Expected a JSON object for " + objectType + ", found " + reader.TokenType + " at " + reader.Path + ".");
            }
            var values = (Dictionary<string, object>)NewtonsoftBridge.ToPlain(JObject.Load(reader));
            return inner.ReadJson(objectType, values);
        }

        public override void WriteJson(NJ.JsonWriter writer, object value, NJ.JsonSerializer serializer)
        {
            Dictionary<string, object> values = inner.WriteJson(value.GetType(), value);
            if (values == null)
            {
                writer.WriteNull();
                return;
            }
            serializer.Serialize(writer, values);
        }
    }
}
