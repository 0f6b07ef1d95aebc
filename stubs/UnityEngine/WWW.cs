// Unity engine stand-in: WWW and WWWForm over real HTTP. A request completes inside its
// constructor (a blocking call), so it is done before the frame in which it is yielded ends and runs
// repeat exactly. The game server address the code names is sent to EngineSettings.ServerAddress
// (NOMADS_SERVER) when that is set.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) {
			m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i) {
			AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	public sealed class WWW
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		public string text { get; private set; }
		public string error { get; private set; }

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form) {
			string address = url;
			string server = EngineSettings.ServerAddress;
			if (!string.IsNullOrEmpty(server) && address.StartsWith(EngineSettings.CodeServerAddress))
				address = server.TrimEnd('/') + "/" + address.Substring(EngineSettings.CodeServerAddress.Length);
			try {
				HttpResponseMessage response = form == null
					? s_Client.GetAsync(address).GetAwaiter().GetResult()
					: s_Client.PostAsync(address, new FormUrlEncodedContent(form.m_Fields)).GetAwaiter().GetResult();
				text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				text = "";
				error = e.GetBaseException().Message;
			}
		}

	}
}
