// Stands in for the Etcetera plugin's Android calls (EtceteraAndroid): a device's web view. There
// is no device here; what it was asked to show is recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public static class EtceteraAndroid
{
	static readonly List<string> s_WebViewUrls = new List<string>();

	/// <summary>Every URL showWebView was asked to show, in order.</summary>
	public static IReadOnlyList<string> webViewUrls {
		get { return s_WebViewUrls.AsReadOnly(); }
	}

	public static void showWebView(string url) {
		s_WebViewUrls.Add(url);
		Debug.Log("EtceteraAndroid.showWebView: " + url);
	}
}
