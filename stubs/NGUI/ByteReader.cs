// Part of the NGUI stand-in: ByteReader, NGUI's reader of text assets, here only for the
// localization table: ReadDictionary parses "key = value" lines.
using System.Collections.Generic;
using UnityEngine;

public class ByteReader
{
	readonly string mText;

	public ByteReader(TextAsset asset) {
		mText = asset == null ? "" : asset.text ?? "";
	}

	/// <summary>
	/// One entry per "key = value" line: split at the first '=', both sides trimmed; lines starting
	/// with "//", blank lines and lines without '=' are skipped; a written "\n" in a value becomes a
	/// line break. A later line with the same key wins.
	/// </summary>
	public Dictionary<string, string> ReadDictionary() {
		Dictionary<string, string> dict = new Dictionary<string, string>();
		string text = mText;
		if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
		foreach (string raw in text.Split('\n')) {
			string line = raw.TrimEnd('\r');
			string trimmed = line.Trim();
			if (trimmed.Length == 0 || trimmed.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq < 0) continue;
			string key = line.Substring(0, eq).Trim();
			if (key.Length == 0) continue;
			string value = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			dict[key] = value;
		}
		return dict;
	}
}
