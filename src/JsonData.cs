/*
 * Gives data classes JSON conversion through JsonFx with VectorConverter registered on both the
 * reader and the writer. Unity vectors therefore travel as objects with x/y/z/w keys. toJson
 * serializes the runtime object, so subclass fields are included.
 */
using JsonFx.Json;

public class JsonData <T>
{
    public static T convertFromJson(string json)
    {
		JsonReaderSettings jsonReaderSettings = new JsonReaderSettings ();
		jsonReaderSettings.AddTypeConverter (new VectorConverter ());
		JsonReader jsonReader = new JsonReader (json, jsonReaderSettings);
        return jsonReader.Deserialize<T>();
    }

    public string toJson()
    {
		JsonWriterSettings jsonWriterSettings = new JsonWriterSettings ();
		jsonWriterSettings.AddTypeConverter (new VectorConverter ());
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		JsonWriter jsonWriter = new JsonWriter (sb, jsonWriterSettings);
        jsonWriter.Write(this);
        return sb.ToString();
    }
}
