// Stands in for the JsonFx library (namespace JsonFx.Json); the JSON work is handed to Newtonsoft.Json.
// JsonConverter: the base of the game's VectorConverter. A converter registered with
// AddTypeConverter is asked, through CanConvert, about every non-primitive expected type at any
// depth; when it accepts, the reader hands it the JSON object as a Dictionary<string, object> and
// the writer writes the dictionary that WriteJson returns.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace JsonFx.Json
{
    public abstract class JsonConverter
    {
        public abstract bool CanConvert(Type t);

        /// <summary>Builds a value of <paramref name="type"/> from a JSON object read as a dictionary
        /// (numbers are int, long or double; nested objects are Dictionary&lt;string, object&gt;).</summary>
        public abstract object ReadJson(Type type, Dictionary<string, object> value);

        /// <summary>Gives the members to write for <paramref name="value"/>, whose runtime type is
        /// <paramref name="type"/>.</summary>
        public abstract Dictionary<string, object> WriteJson(Type type, object value);

        /// <summary>Converts a number read from JSON (int, long, double, or numeric text) to float.</summary>
        public float CastFloat(object o)
        {
            return Convert.ToSingle(o, CultureInfo.InvariantCulture);
        }
    }
}
