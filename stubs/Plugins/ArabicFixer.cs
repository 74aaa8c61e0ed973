// Stand-in for ArabicSupport's ArabicFixer (not the real library): reorders Arabic runs for a left-to-right renderer, drops tashkeel unless kept and writes Hindu digits when asked; letter joining (contextual forms) is NOT done.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public class ArabicFixer
	{
		/// <summary>
		/// Prepares text for a renderer that draws left to right. Each line that holds Arabic letters is
		/// laid out right to left when its first strong letter is Arabic (its runs in reverse order, Latin
		/// words and numbers kept readable), otherwise only its Arabic runs are reversed in place.
		/// Tashkeel (U+064B..U+0652, U+0670) is dropped unless showTashkeel; with useHinduNumbers the digits
		/// 0-9 become Arabic-Indic digits (U+0660..U+0669). Letters keep their isolated forms.
		/// </summary>
		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			if (string.IsNullOrEmpty(str)) return str;
			var sb = new StringBuilder(str.Length);
			foreach (char c in str)
			{
				if (!showTashkeel && IsTashkeel(c)) continue;
				sb.Append(useHinduNumbers && c >= '0' && c <= '9' ? (char)(0x0660 + (c - '0')) : c);
			}
			string[] lines = sb.ToString().Split('\n');
			for (int i = 0; i < lines.Length; i++) lines[i] = FixLine(lines[i]);
			return string.Join("\n", lines);
		}

		const int L = 0, R = 1, N = 2;

		static string FixLine(string line)
		{
			string tail = line.EndsWith("\r") ? "\r" : "";
			if (tail.Length > 0) line = line.Substring(0, line.Length - 1);

			// Clusters: a base character with the marks (and low surrogate) that follow it.
			var clusters = new List<string>();
			var dirs = new List<int>();
			bool hasArabic = false;
			for (int i = 0; i < line.Length; )
			{
				int start = i++;
				if (char.IsHighSurrogate(line[start]) && i < line.Length && char.IsLowSurrogate(line[i])) i++;
				while (i < line.Length && IsMark(line[i]) && !IsMark(line[start])) i++;
				int dir = Direction(line[start]);
				if (dir == R) hasArabic = true;
				clusters.Add(line.Substring(start, i - start));
				dirs.Add(dir);
			}
			if (!hasArabic) return line + tail;

			int paragraph = N;
			foreach (int d in dirs) if (d != N) { paragraph = d; break; }

			// Neutrals take the direction of the strong letters on both sides when these agree,
			// otherwise the paragraph's.
			for (int i = 0; i < dirs.Count; )
			{
				if (dirs[i] != N) { i++; continue; }
				int j = i;
				while (j < dirs.Count && dirs[j] == N) j++;
				int before = i > 0 ? dirs[i - 1] : paragraph;
				int after = j < dirs.Count ? dirs[j] : paragraph;
				int resolved = before == after ? before : paragraph;
				for (int k = i; k < j; k++) dirs[k] = resolved;
				i = j;
			}

			// Runs of one direction; right-to-left runs are reversed (brackets mirrored).
			var runs = new List<string>();
			for (int i = 0; i < clusters.Count; )
			{
				int j = i;
				var run = new StringBuilder();
				if (dirs[i] == R)
				{
					while (j < clusters.Count && dirs[j] == R) j++;
					for (int k = j - 1; k >= i; k--) run.Append(Mirror(clusters[k]));
				}
				else
				{
					while (j < clusters.Count && dirs[j] == L) run.Append(clusters[j++]);
				}
				runs.Add(run.ToString());
				i = j;
			}
			if (paragraph == R) runs.Reverse();
			return string.Concat(runs) + tail;
		}

		static int Direction(char c)
		{
			if (IsArabicLetter(c)) return R;
			if (char.IsLetterOrDigit(c) || char.IsSurrogate(c)) return L;
			return N;
		}

		static bool IsArabicLetter(char c)
		{
			if (c >= 0x0660 && c <= 0x0669) return false; // Arabic-Indic digits read left to right
			if (c >= 0x06F0 && c <= 0x06F9) return false;
			return (c >= 0x0600 && c <= 0x06FF) || (c >= 0x0750 && c <= 0x077F) || (c >= 0x08A0 && c <= 0x08FF)
				|| (c >= 0xFB50 && c <= 0xFDFF) || (c >= 0xFE70 && c <= 0xFEFF);
		}

		static bool IsTashkeel(char c)
		{
			return (c >= 0x064B && c <= 0x0652) || c == 0x0670;
		}

		static bool IsMark(char c)
		{
			return IsTashkeel(c) || char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.NonSpacingMark;
		}

		static string Mirror(string cluster)
		{
			if (cluster.Length != 1) return cluster;
			switch (cluster[0])
			{
				case '(': return ")";
				case ')': return "(";
				case '[': return "]";
				case ']': return "[";
				case '{': return "}";
				case '}': return "{";
				case '<': return ">";
				case '>': return "<";
				case '\u00AB': return "\u00BB";
				case '\u00BB': return "\u00AB";
				default: return cluster;
			}
		}
	}
}
