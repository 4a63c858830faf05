/*
 * Cuts substrings using signed counts and 1-based signed positions, and finds or removes runs of
 * decimal digits counted from either end. Every method returns null for a null string. Counts
 * larger than the string are clamped to its length.
 */
using System;
using System.Linq;

namespace Neurotec.Biometrics.VeriFingerDemo
{
	public static class StringUtils
	{
		public static string GetLeft(string str, int count)
		{
			if (str == null) return null;

			int len = str.Length;
			if (Math.Abs(count) > len) count = Math.Sign(count) * len;
			// A negative count drops that many leading characters: GetLeft("abcdef", -2) is
			// "cdef".
			if (count < 0)
			{
				return str.Substring(-count);
			}
			else
			{
				return str.Substring(0, count);
			}
		}

		public static string GetRight(string str, int count)
		{
			if (str == null) return null;

			int len = str.Length;
			if (Math.Abs(count) > len) count = Math.Sign(count) * len;
			// A negative count drops that many trailing characters: GetRight("abcdef", -2) is
			// "abcd".
			if (count < 0)
			{
				return str.Substring(0, len + count);
			}
			else
			{
				return str.Substring(len - count);
			}
		}

		public static string GetCenter(string str, int index, int count)
		{
			if (str == null) return null;

			int len = str.Length;
			// Index 0 means the whole string; positive indexes are 1-based from the start, and
			// negative ones count back from the end, so -2 on "abcdef" starts at "e".
			if (index == 0) return str;
			if (index < 0)
			{
				index = len + index;
				if (index < 0) index = 0;
			}
			else
			{
				--index;
				if (index > len) index = len;
			}
			if (count < 0)
			{
				// A negative count cuts that many characters out at the position: "abcdef" with
				// index 2 and count -2 gives "adef".
				return str.Substring(0, index) + str.Substring(Math.Min(index - count, len));
			}
			else
			{
				return str.Substring(index, Math.Min(count, len - index));
			}
		}

		public static string GetNumber(string str, int index)
		{
			if (str == null) return null;

			int len = str.Length;
			if (index > 0)
			{
				int start = -1;
				// A digit run is counted once a non-digit or the end of the string follows it;
				// "a12b345" with index 1 yields "12".
				for (int i = 0; i <= len + 1; ++i)
				{
					if (i < len && Char.IsDigit(str[i]))
					{
						if (start == -1)
						{
							start = i;
						}
					}
					else
					{
						if (start != -1)
						{
							index = index - 1;
							if (index == 0)
							{
								return str.Substring(start, i - start);
							}
							start = -1;
						}
					}
				}
			}
			else if (index < 0)
			{
				int end = -1;
				// Scans backward so index -1 finds the last run, "345" in "a12b345"; i reaching -1
				// closes a run that starts the string.
				for (int i = len - 1; i >= -1; --i)
				{
					if (i >= 0 && Char.IsDigit(str[i]))
					{
						if (end == -1)
						{
							end = i;
						}
					}
					else
					{
						if (end != -1)
						{
							index = index + 1;
							if (index == 0)
							{
								return str.Substring(i + 1, end - i);
							}
							end = -1;
						}
					}
				}
			}
			// Index 0, or fewer runs than requested, gives an empty string.
			return String.Empty;
		}

		public static string RemoveNumber(string str, int index)
		{
			if (str == null) return null;

			int len = str.Length;
			if (index > 0)
			{
				int start = -1;
				for (int i = 0; i <= len + 1; ++i)
				{
					if (i < len && Char.IsDigit(str[i]))
					{
						if (start == -1)
						{
							start = i;
						}
					}
					else
					{
						if (start != -1)
						{
							index = index - 1;
							if (index == 0)
							{
								// Joins the text on both sides of the run: index 1 on "a12b345"
								// gives "ab345".
								return str.Substring(0, start) + str.Substring(i);
							}
							start = -1;
						}
					}
				}
			}
			else if (index < 0)
			{
				int end = -1;
				for (int i = len - 1; i >= -1; --i)
				{
					if (i >= 0 && Char.IsDigit(str[i]))
					{
						if (end == -1)
						{
							end = i;
						}
					}
					else
					{
						if (end != -1)
						{
							index = index + 1;
							if (index == 0)
							{
								return str.Substring(0, i + 1) + str.Substring(end + 1);
							}
							end = -1;
						}
					}
				}
			}
			// When no matching run exists the result is empty, not the input.
			return String.Empty;
		}

	}
}
