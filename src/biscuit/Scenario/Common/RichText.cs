using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace biscuit.Scenario.Common
{
	/// <summary>
	/// Message text with Unity's rich text tags (&lt;b&gt;, &lt;i&gt;, &lt;size=..&gt;, &lt;color=..&gt;):
	/// Length counts only the visible characters, and Substring cuts by them, so the typewriter window
	/// can show a message a character at a time with its tags still balanced.
	/// </summary>
	[Serializable]
	public class RichText
	{
		static readonly Regex Tag = new Regex(@"\G<(/?)(b|i|size|color|material|quad)(=[^<>]*)?>", RegexOptions.IgnoreCase);

		[SerializeField]
		string source;

		public RichText(string source)
		{
			this.source = source ?? string.Empty;
		}

		public int Length
		{
			get
			{
				int n = 0;
				foreach (var part in Parts()) if (part.Value == null) n++;
				return n;
			}
		}

		public string Substring(int start, int length)
		{
			return Substring(start, length, false);
		}

		/// <summary>
		/// The visible characters from start, length of them. With the tags, every tag before the
		/// last character taken is kept and the tags still open are closed at the end; removeTags
		/// gives the plain text.
		/// </summary>
		public string Substring(int start, int length, bool removeTags)
		{
			var s = new StringBuilder();
			var open = new Stack<string>();
			int index = 0;
			foreach (var part in Parts())
			{
				if (index >= start + length) break;
				if (part.Value == null)
				{
					if (index >= start) s.Append(part.Key);
					index++;
				}
				else if (!removeTags)
				{
					s.Append(part.Key);
					if (part.Value.StartsWith("/")) { if (open.Count != 0) open.Pop(); }
					else open.Push(part.Value);
				}
			}
			while (open.Count != 0) s.Append("</").Append(open.Pop()).Append('>');
			return s.ToString();
		}

		/// <summary>Each tag with its name ("/b" for a closing one), each character with null.</summary>
		IEnumerable<KeyValuePair<string, string>> Parts()
		{
			for (int i = 0; i < source.Length; )
			{
				var m = Tag.Match(source, i);
				if (m.Success)
				{
					yield return new KeyValuePair<string, string>(m.Value, m.Groups[1].Value + m.Groups[2].Value.ToLower());
					i += m.Length;
				}
				else
				{
					yield return new KeyValuePair<string, string>(source[i].ToString(), null);
					i++;
				}
			}
		}
	}
}
