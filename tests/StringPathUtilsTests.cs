/*
 * Table-driven checks of StringUtils and PathUtils. Each row gives an index or a count with the
 * expected results, covering negative, zero and out-of-range values. The last test creates a
 * folder under the temporary directory and deletes it afterwards.
 */
using System.IO;
using Neurotec.Biometrics.VeriFingerDemo;
using Xunit;

namespace Neurotec.Tests
{
	public class StringPathUtilsTests
	{
		/// <summary>
		/// A negative count drops that many characters from the other side: on abcde, GetLeft(-2)
		/// keeps cde and GetRight(-2) keeps abc. A count past the length keeps everything, or
		/// nothing when it is negative.
		/// </summary>
		[Theory]
		[InlineData(2, "ab", "de")]
		[InlineData(-2, "cde", "abc")]
		[InlineData(9, "abcde", "abcde")]
		[InlineData(-9, "", "")]
		public void LeftAndRight(int count, string left, string right)
		{
			Assert.Equal(left, StringUtils.GetLeft("abcde", count));
			Assert.Equal(right, StringUtils.GetRight("abcde", count));
		}

		/// <summary>
		/// The index starts at 1 (2,3 gives bcd), and a negative index counts from the end (-2,1
		/// gives e). Index 0 gives the whole string, a negative count removes characters (2,-3
		/// gives aef), and an overlong count stops at the end (5,9 gives ef).
		/// </summary>
		[Theory]
		[InlineData(2, 3, "bcd")]
		[InlineData(-2, 1, "e")]
		[InlineData(0, 2, "abcdef")]
		[InlineData(2, -3, "aef")]
		[InlineData(5, 9, "ef")]
		public void Center(int index, int count, string expected)
		{
			Assert.Equal(expected, StringUtils.GetCenter("abcdef", index, count));
		}

		/// <summary>
		/// The digit runs in 12a_b345c6 are 12, 345 and 6. The index picks a run from 1, or from
		/// the end when negative, and RemoveNumber drops that run. Index 0 or 4 gives empty strings
		/// for both.
		/// </summary>
		[Theory]
		[InlineData(2, "345", "12a_bc6")]
		[InlineData(3, "6", "12a_b345c")]
		[InlineData(-3, "12", "a_b345c6")]
		[InlineData(4, "", "")]
		[InlineData(0, "", "")]
		public void NumberRuns(int index, string number, string removed)
		{
			Assert.Equal(number, StringUtils.GetNumber("12a_b345c6", index));
			Assert.Equal(removed, StringUtils.RemoveNumber("12a_b345c6", index));
		}

		/// <summary>
		/// Directory levels of /a/b/f.txt count from 1 at the top and from -1 at the bottom. 0
		/// gives the whole directory part without its leading slash, and levels out of range give
		/// empty.
		/// </summary>
		[Theory]
		[InlineData(1, "a")]
		[InlineData(-1, "b")]
		[InlineData(0, "a/b")]
		[InlineData(3, "")]
		[InlineData(-3, "")]
		public void SubdirectoryName(int index, string expected)
		{
			Assert.Equal(expected, PathUtils.GetSubdirectoryName("/a/b/f.txt", index));
		}

		/// <summary>
		/// Drops index + 1 leading components but never the last one: 0 removes a, -1 removes
		/// nothing and 5 leaves c. In //srv/share/a, srv is the first component.
		/// </summary>
		[Theory]
		[InlineData("a/b/c", 0, "b/c")]
		[InlineData("a/b/c", -1, "a/b/c")]
		[InlineData("a/b/c", 5, "c")]
		[InlineData("//srv/share/a", 0, "share/a")]
		public void RemoveRoot(string path, int index, string expected)
		{
			Assert.Equal(expected, PathUtils.RemoveRoot(path, index));
		}

		[Fact]
		public void RelativePath()
		{
			Assert.Equal("../z/f.txt", PathUtils.GetRelativePath("/x/z/f.txt", "/x/y"));
		}

		/// <summary>
		/// Each path is resolved against /a/b: .. climbs one level, extra .. stop at the root, and
		/// a trailing slash is dropped.
		/// </summary>
		[Theory]
		[InlineData("../c/d.txt", "/a/c/d.txt")]
		[InlineData("../../../d.txt", "/d.txt")]
		[InlineData("c/", "/a/b/c")]
		public void AbsolutePath(string path, string expected)
		{
			Assert.Equal(expected, PathUtils.GetAbsolutePath(path, "/a/b"));
		}

		[Fact]
		public void CreatePathToFileCreatesOnlyTheFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			string file = Path.Combine(folder, "x", "f.txt");
			try
			{
				PathUtils.CreatePathToFile(file);
				Assert.True(Directory.Exists(Path.GetDirectoryName(file)));
				Assert.False(File.Exists(file));
			}
			finally
			{
				// The recursive delete also removes the x folder that CreatePathToFile made.
				Directory.Delete(folder, true);
			}
		}
	}
}
