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

	public static string ExtractText(JToken token)
	{
		if (token == null)
		{
			return null;
		}
		List<string> parts = new List<string>();
		JTokenType type = token.Type;
		JTokenType jtokenType = type;
		if (jtokenType == JTokenType.Object)
		{
			JObject jobject = (JObject)token;
			string[] array = JsonValueReader.PreferredKeys;
			for (int i = 0; i < array.Length; i++)
			{
				string key = array[i];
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
			using (IEnumerator<JProperty> enumerator = jobject.Properties().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					JProperty property = enumerator.Current;
					string text2 = JsonValueReader.ExtractText(property.Value);
					if (!string.IsNullOrWhiteSpace(text2))
					{
						parts.Add(text2);
					}
				}
			}
			return (parts.Count > 0) ? string.Join(" | ", parts) : null;
		}
		else
		{
			if (jtokenType == JTokenType.Array)
			{
				using (IEnumerator<JToken> enumerator2 = ((IEnumerable<JToken>)token).GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						JToken item = enumerator2.Current;
						string text3 = JsonValueReader.ExtractText(item);
						if (!string.IsNullOrWhiteSpace(text3))
						{
							parts.Add(text3);
						}
					}
				}
				return (parts.Count > 0) ? string.Join(" | ", parts) : null;
			}
			if (jtokenType != JTokenType.String)
			{
				return token.ToString();
			}
			return token.ToString().Trim();
		}
	}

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
		using (IEnumerator<JToken> enumerator = ((IEnumerable<JToken>)token).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				JToken item = enumerator.Current;
				string text2 = JsonValueReader.ExtractText(item);
				if (!string.IsNullOrWhiteSpace(text2))
				{
					list.Add(text2);
				}
			}
		}
		return list;
	}

	private bool IsContainer(JToken token)
	{
		return token != null && (token.Type == JTokenType.Object || token.Type == JTokenType.Array);
	}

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
		stringBuilder.Append(this.FormatSection("â¢ AREAS OF PRIMARY CONCERN", this.Details));
		stringBuilder.Append(this.FormatSection("â¢ EDGE CASES AND FAILURE MODES", this.Notes));
		stringBuilder.Append(this.FormatSection("â¢ CALIBRATION AND VALIDATION GAPS", this.Tags));
		return stringBuilder.ToString();
	}

	internal string Header;

	internal List<string> Details;

	internal List<string> Notes;

	internal List<string> Tags;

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
