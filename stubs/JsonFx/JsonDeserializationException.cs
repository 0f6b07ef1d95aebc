// Stands in for the JsonFx library (namespace JsonFx.Json); the JSON work is handed to Newtonsoft.Json.
// JsonDeserializationException: what JsonReader throws when the text is not JSON or does not fit
// the asked type. It is a System.Exception, so the callers' catch (Exception) sees it.
using System;

namespace JsonFx.Json
{
    public class JsonDeserializationException : Exception
    {
        public JsonDeserializationException(string message) : base(message) { }

        public JsonDeserializationException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
