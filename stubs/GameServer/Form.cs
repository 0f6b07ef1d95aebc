// Part of the game-server stand-in: the form fields of a request (the client posts
// application/x-www-form-urlencoded bodies built with WWWForm); a missing or malformed field ends
// the request with a BadRequest error.
using System.Collections.Specialized;
using System.Globalization;
using System.Web;

namespace NomadsServer
{
	internal sealed class Form
	{
		readonly NameValueCollection values;

		public Form(string body) {
			values = HttpUtility.ParseQueryString(body ?? "");
		}

		public string Text(string name) {
			string value = values[name];
			if (value == null) throw ApiError.BadRequest("Missing field " + name + ".");
			return value;
		}

		public string Optional(string name) {
			return values[name];
		}

		public int Int(string name) {
			int value;
			if (!int.TryParse(Text(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				throw ApiError.BadRequest("Field " + name + " is not a whole number.");
			return value;
		}

		/// <summary>A comma-joined list; "" is the empty list.</summary>
		public string[] List(string name) {
			string text = Text(name);
			return text.Length == 0 ? new string[0] : text.Split(',');
		}
	}
}
