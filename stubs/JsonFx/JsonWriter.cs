// Stands in for the JsonFx library (namespace JsonFx.Json); the JSON work is handed to Newtonsoft.Json.
// JsonWriter and JsonWriterSettings: write a value, as its runtime type, as compact JSON into a
// StringBuilder (see NewtonsoftBridge.cs for the rules).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonWriterSettings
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

    public class JsonWriter
    {
        private readonly StringBuilder output;
        private readonly JsonWriterSettings settings;

        public JsonWriter(StringBuilder output, JsonWriterSettings settings)
        {
            this.output = output;
            this.settings = settings ?? new JsonWriterSettings();
        }

        public void Write(object value)
        {
            NJ.JsonSerializer serializer = NewtonsoftBridge.CreateSerializer(settings.Converters);
            using (var text = new StringWriter(output, CultureInfo.InvariantCulture))
            {
                var writer = new NJ.JsonTextWriter(text) { Formatting = NJ.Formatting.None };
                serializer.Serialize(writer, value);
                writer.Flush();
            }
        }
    }
}
