// Stands in for the RTL/Arabic text fixer (RTLService.RTL): shapes Arabic letters to their presentation forms and puts right-to-left text in visual order.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace RTLService
{
	public static class RTL
	{
		// Visual: digits and left-to-right words keep their reading order inside right-to-left text.
		public enum NumberFormat { Visual }

		// Number of presentation forms of each letter from U+0621 to U+064A, in the order the U+FE80 block lists them.
		static readonly int[] _counts = new int[42];
		static readonly int[] _firstForm = new int[42];

		static RTL()
		{
			const string counts = "12222424244444" + "2222" + "44444444" + "000000" + "4444444224";
			int form = 0xFE80;
			for (int i = 0; i < counts.Length; i++)
			{
				_counts[i] = counts[i] - '0';
				_firstForm[i] = form;
				form += _counts[i];
			}
		}

		public static string Convert(string text, NumberFormat format, bool showTashkeel)
		{
			if (string.IsNullOrEmpty(text)) return text;
			string[] lines = text.Replace("\r", string.Empty).Split('\n');
			for (int i = 0; i < lines.Length; i++) lines[i] = Reorder(Shape(showTashkeel ? lines[i] : StripTashkeel(lines[i])));
			return string.Join("\n", lines);
		}

		// Breaks each line at spaces so no line has more than maxChars characters, then converts each line.
		public static string ConvertCharacterWordWrapping(string text, int maxChars, NumberFormat format, bool showTashkeel)
		{
			if (string.IsNullOrEmpty(text)) return text;
			List<string> wrapped = new List<string>();
			foreach (string line in text.Replace("\r", string.Empty).Split('\n'))
			{
				StringBuilder current = new StringBuilder();
				foreach (string word in line.Split(' '))
				{
					if (current.Length > 0 && current.Length + 1 + word.Length > maxChars)
					{
						wrapped.Add(current.ToString());
						current.Length = 0;
					}
					if (current.Length > 0) current.Append(' ');
					current.Append(word);
				}
				wrapped.Add(current.ToString());
			}
			for (int i = 0; i < wrapped.Count; i++) wrapped[i] = Convert(wrapped[i], format, showTashkeel);
			return string.Join("\n", wrapped);
		}

		static bool IsMark(char c)
		{
			return CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark;
		}

		static string StripTashkeel(string text)
		{
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text) if (!((c >= '\u064B' && c <= '\u065F') || c == '\u0670')) sb.Append(c);
			return sb.ToString();
		}

		static int Count(char c)
		{
			return c >= '\u0621' && c <= '\u064A' ? _counts[c - 0x621] : 0;
		}

		static bool JoinsNext(char c) { return Count(c) == 4 || c == '\u0640'; }

		static bool JoinsPrevious(char c) { return Count(c) >= 2 || c == '\u0640'; }

		static int Neighbour(string s, int i, int step)
		{
			for (i += step; i >= 0 && i < s.Length; i += step) if (!IsMark(s[i])) return i;
			return -1;
		}

		static int LamAlef(char c)
		{
			switch (c)
			{
				case '\u0622': return 0xFEF5;
				case '\u0623': return 0xFEF7;
				case '\u0625': return 0xFEF9;
				case '\u0627': return 0xFEFB;
			}
			return 0;
		}

		// Contextual forms: isolated, final, initial, medial; lam followed by alef becomes one ligature.
		static string Shape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				int count = Count(c);
				if (count == 0) { sb.Append(c); continue; }
				int p = Neighbour(s, i, -1), n = Neighbour(s, i, 1);
				bool joinsPrevious = count >= 2 && p >= 0 && JoinsNext(s[p]);
				if (c == '\u0644' && n >= 0 && LamAlef(s[n]) != 0)
				{
					sb.Append((char)(LamAlef(s[n]) + (joinsPrevious ? 1 : 0)));
					sb.Append(s, i + 1, n - i - 1);
					i = n;
					continue;
				}
				bool joinsNext = count == 4 && n >= 0 && JoinsPrevious(s[n]);
				int form = joinsPrevious && joinsNext ? 3 : joinsPrevious ? 1 : joinsNext ? 2 : 0;
				sb.Append((char)(_firstForm[c - 0x621] + form));
			}
			return sb.ToString();
		}

		static bool IsRightToLeft(char c)
		{
			return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
		}

		static char Mirror(char c)
		{
			const string pairs = "()[]{}<>«»";
			int i = pairs.IndexOf(c);
			return i < 0 ? c : pairs[i ^ 1];
		}

		// One line from logical to visual order (Unicode rule L2 on resolved levels), keeping combining marks after their letter.
		static string Reorder(string line)
		{
			List<string> clusters = new List<string>();
			List<int> types = new List<int>(); // 1 right-to-left, 0 left-to-right (letters and digits), -1 neutral
			for (int i = 0; i < line.Length; i++)
			{
				int end = i + 1;
				while (end < line.Length && IsMark(line[end])) end++;
				char c = line[i];
				clusters.Add(line.Substring(i, end - i));
				types.Add(IsRightToLeft(c) ? 1 : char.IsLetterOrDigit(c) ? 0 : -1);
				i = end - 1;
			}

			int firstStrong = types.FindIndex(t => t >= 0);
			int paragraph = firstStrong < 0 ? 1 : types[firstStrong];
			int[] levels = new int[clusters.Count];
			int maxLevel = 0;
			for (int i = 0; i < clusters.Count; i++)
			{
				int type = types[i];
				if (type < 0)
				{
					int before = paragraph, after = paragraph;
					for (int j = i - 1; j >= 0; j--) if (types[j] >= 0) { before = types[j]; break; }
					for (int j = i + 1; j < types.Count; j++) if (types[j] >= 0) { after = types[j]; break; }
					type = before == after ? before : paragraph;
				}
				levels[i] = paragraph == 1 ? (type == 1 ? 1 : 2) : (type == 1 ? 1 : 0);
				if (levels[i] % 2 == 1 && clusters[i].Length == 1) clusters[i] = Mirror(clusters[i][0]).ToString();
				if (levels[i] > maxLevel) maxLevel = levels[i];
			}

			for (int level = maxLevel; level >= 1; level--)
			{
				for (int i = 0; i < clusters.Count; i++)
				{
					if (levels[i] < level) continue;
					int end = i;
					while (end + 1 < clusters.Count && levels[end + 1] >= level) end++;
					clusters.Reverse(i, end - i + 1);
					System.Array.Reverse(levels, i, end - i + 1);
					i = end;
				}
			}
			return string.Concat(clusters);
		}
	}
}
