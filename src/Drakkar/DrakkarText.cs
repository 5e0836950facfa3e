using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Drakkar
{
	/// <summary>
	/// The text tables, read from the text assets under Text/ the first time each is asked for: one
	/// row a line, each value after its key in angle brackets, e.g. "&lt;id&gt;first1 &lt;title&gt;Winner".
	/// </summary>
	public static class DrakkarText
	{
		public static TextTables Tables = new TextTables();

		public static Dictionary<string, string>[] Parse(string text)
		{
			List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
			foreach (string line in text.Split('\n'))
			{
				if (line.Trim() == string.Empty)
					continue;
				Dictionary<string, string> row = new Dictionary<string, string>();
				foreach (Match m in Regex.Matches(line, "(<[^>]+>)([^<]*)"))
					row[m.Groups[1].Value] = m.Groups[2].Value.Trim();
				rows.Add(row);
			}
			return rows.ToArray();
		}
	}

	public class TextTables : Dictionary<string, Dictionary<string, string>[]>
	{
		public new Dictionary<string, string>[] this[string table]
		{
			get
			{
				Dictionary<string, string>[] rows;
				if (!TryGetValue(table, out rows))
				{
					TextAsset asset = Resources.Load<TextAsset>("Text/" + table);
					rows = asset != null ? DrakkarText.Parse(asset.text) : new Dictionary<string, string>[0];
					base[table] = rows;
				}
				return rows;
			}
			set { base[table] = value; }
		}
	}
}
