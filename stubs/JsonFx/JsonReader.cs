// Stands in for the JsonFx library (namespace JsonFx.Json); the JSON work is handed to Newtonsoft.Json.
// JsonReader and JsonReaderSettings: read JSON text into the asked type (see NewtonsoftBridge.cs
// for the rules).
using System;
using System.Collections.Generic;
using System.IO;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonReaderSettings
    {
        internal readonly List<JsonConverter> Converters = new List<JsonConverter>();

        public void AddTypeConverter(JsonConverter converter)
        {
            if (converter != null)
            {
                Converters.Add(converter);
            }
        }
    }

    public class JsonReader
    {
        private readonly string input;
        private readonly JsonReaderSettings settings;

        public JsonReader(string input, JsonReaderSettings settings)
        {
            this.input = input;
            this.settings = settings ?? new JsonReaderSettings();
        }

        /// <summary>Reads <paramref name="value"/> with no converter registered.</summary>
        public static T Deserialize<T>(string value)
        {
            return new JsonReader(value, new JsonReaderSettings()).Deserialize<T>();
        }

        public T Deserialize<T>()
        {
            object result = Deserialize(typeof(T));
            return result == null ? default(T) : (T)result;
        }

        /// <summary>Reads the text as <paramref name="type"/>; malformed JSON, text left after the
        /// value, or a value that does not fit the type throws JsonDeserializationException.</summary>
        public object Deserialize(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }
            if (string.IsNullOrWhiteSpace(input))
            {
                throw new JsonDeserializationException("No JSON value to read: the input is empty.");
            }
            try
            {
                NJ.JsonSerializer serializer = NewtonsoftBridge.CreateSerializer(settings.Converters);
                using (var text = new StringReader(input))
                using (var reader = new NJ.JsonTextReader(text))
                {
                    object result = serializer.Deserialize(reader, type);
                    while (reader.Read())
                    {
                        if (reader.TokenType != NJ.JsonToken.Comment)
                        {
                            throw new JsonDeserializationException(
                                "Unexpected text after the JSON value at position " + reader.LinePosition + ".");
                        }
                    }
                    return result;
                }
            }
            catch (JsonDeserializationException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new JsonDeserializationException(e.Message, e);
            }
        }
    }
}
