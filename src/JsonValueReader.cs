/*
 * Turns loosely structured JSON from Newtonsoft's JToken model into display text and a plain-text
 * report. ExtractText recursively flattens any token to one string, and ExtractList applies it to
 * each array element. Render builds a header block and three titled sections from the Header,
 * Details, Notes and Tags fields, any of which may be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

internal class JsonValueReader
{
	public JsonValueReader()
	{
	}

	/// <summary>
	/// Returns null for a null token, and also when an object or array yields no non-blank text.
	/// </summary>
	public static string ExtractText(JToken token)
	{
		if (token == null)
		{
			return null;
		}
		List<string> parts = new List<string>();
		JTokenType tokenType = token.Type;
		if (tokenType == JTokenType.Object)
		{
			JObject jobject = (JObject)token;
			// Keys are tried in array order, and the first whose value flattens to non-blank text
			// wins outright: {"summary":" ok ","x":1} returns "ok" and ignores x.
			string[] preferredKeys = JsonValueReader.PreferredKeys;
			for (int i = 0; i < preferredKeys.Length; i++)
			{
				string key = preferredKeys[i];
				JToken jtoken;
				if (jobject.TryGetValue(key, out jtoken))
				{
					string text = JsonValueReader.ExtractText(jtoken);
					if (!string.IsNullOrWhiteSpace(text))
					{
						return text;
					}
				}
			}
			// With no usable preferred key, every property value is flattened and the non-blank
			// results are joined: {"a":"x","b":[1,2]} gives "x | 1 | 2", since b first becomes "1
			// | 2".
			using (IEnumerator<JProperty> enumerator = jobject.Properties().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					JProperty property = enumerator.Current;
					string propertyText = JsonValueReader.ExtractText(property.Value);
					if (!string.IsNullOrWhiteSpace(propertyText))
					{
						parts.Add(propertyText);
					}
				}
			}
			return (parts.Count > 0) ? string.Join(" | ", parts) : null;
		}
		else
		{
			if (tokenType == JTokenType.Array)
			{
				using (IEnumerator<JToken> enumerator = ((IEnumerable<JToken>)token).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						JToken item = enumerator.Current;
						string itemText = JsonValueReader.ExtractText(item);
						if (!string.IsNullOrWhiteSpace(itemText))
						{
							parts.Add(itemText);
						}
					}
				}
				return (parts.Count > 0) ? string.Join(" | ", parts) : null;
			}
			// Numbers, booleans and other scalars use the token's own ToString untrimmed; only
			// strings are trimmed.
			if (tokenType != JTokenType.String)
			{
				return token.ToString();
			}
			return token.ToString().Trim();
		}
	}

	/// <summary>
	/// Never returns null; a null token gives an empty list and a non-array gives at most one
	/// entry.
	/// </summary>
	public static List<string> ExtractList(JToken token)
	{
		List<string> list = new List<string>();
		if (token == null)
		{
			return list;
		}
		if (token.Type != JTokenType.Array)
		{
			string text = JsonValueReader.ExtractText(token);
			if (!string.IsNullOrWhiteSpace(text))
			{
				list.Add(text);
			}
			return list;
		}
		// Only the top level is split into entries: a nested array or object element becomes one
		// joined string, and blank elements are dropped.
		using (IEnumerator<JToken> enumerator = ((IEnumerable<JToken>)token).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				JToken item = enumerator.Current;
				string itemText = JsonValueReader.ExtractText(item);
				if (!string.IsNullOrWhiteSpace(itemText))
				{
					list.Add(itemText);
				}
			}
		}
		return list;
	}

	private bool IsContainer(JToken token)
	{
		return token != null && (token.Type == JTokenType.Object || token.Type == JTokenType.Array);
	}

	/// <summary>
	/// Null or empty items give an empty string, so Render leaves the whole section out; otherwise
	/// the title is underlined with '=' to its own length and a blank line ends the section.
	/// </summary>
	private string FormatSection(string title, IEnumerable<string> items)
	{
		if (items == null || !items.Any<string>())
		{
			return string.Empty;
		}
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendLine(title);
		stringBuilder.AppendLine(new string('=', title.Length));
		foreach (string value in items)
		{
			stringBuilder.AppendLine($"â¢ {value}");
		}
		stringBuilder.AppendLine();
		return stringBuilder.ToString();
	}

	internal string Render()
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (!string.IsNullOrWhiteSpace(this.Header))
		{
			stringBuilder.AppendLine(this.Header);
			stringBuilder.AppendLine("âââââââââââââââââââââââ");
			stringBuilder.AppendLine("â  HEURISTIC REVIEW      â");
			stringBuilder.AppendLine();
		}
		// Sections always appear in this order: Details, Notes, then Tags.
		stringBuilder.Append(this.FormatSection("â¢ AREAS OF PRIMARY CONCERN", this.Details));
		stringBuilder.Append(this.FormatSection("â¢ EDGE CASES AND FAILURE MODES", this.Notes));
		stringBuilder.Append(this.FormatSection("â¢ CALIBRATION AND VALIDATION GAPS", this.Tags));
		return stringBuilder.ToString();
	}

	internal string Header;

	internal List<string> Details;

	internal List<string> Notes;

	internal List<string> Tags;

	/// <summary>
	/// ExtractText stops at the first key in this list that yields non-blank text, so the order
	/// sets precedence.
	/// </summary>
	private static readonly string[] PreferredKeys = new string[]
	{
		"navmesh_rationale",
		"engineering_rationale",
		"critique_summary",
		"summary",
		"assessment",
		"findings",
		"overall_rating"
	};
}
