// Part of the game-server stand-in: JSON in and out through the client's own JSON library (JsonFx,
// with the client's VectorConverter), so what the server writes is what the client reads.
using System.Text;
using JsonFx.Json;

namespace NomadsServer
{
	internal static class Json
	{
		public static T Read<T>(string json) {
			JsonReaderSettings settings = new JsonReaderSettings();
			settings.AddTypeConverter(new VectorConverter());
			return new JsonReader(json, settings).Deserialize<T>();
		}

		public static string Write(object value) {
			JsonWriterSettings settings = new JsonWriterSettings();
			settings.AddTypeConverter(new VectorConverter());
			StringBuilder text = new StringBuilder();
			new JsonWriter(text, settings).Write(value);
			return text.ToString();
		}

		/// <summary>A deep copy made by writing the value and reading it back.</summary>
		public static T Copy<T>(T value) {
			return Read<T>(Write(value));
		}
	}
}
