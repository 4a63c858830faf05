/*
 * Checks the macro expander. Run builds a Macro with one string variable and four functions bound
 * through reflection, sets the code and returns the text that Execute produces. Each test compares
 * that text, or the index and message of the innermost MacroException thrown.
 */
using System.IO;
using Neurotec.Biometrics.VeriFingerDemo;
using Xunit;

namespace Neurotec.Tests
{
	public class MacroTests
	{
		public static string Types(string s, int i, char c, bool b) { return string.Format("{0}|{1}|{2}|{3}", s, i, c, b); }

		public static string Zero() { return "z"; }

		private static string Run(string code)
		{
			Macro macro = new Macro();
			MacroVariable fileName = new MacroVariable("fileName", typeof(string));
			fileName.Value = "/data/left.index.bmp";
			macro.Variables.Add(fileName);
			macro.Functions.Add(new MacroFunction("Types", typeof(MacroTests).GetMethod("Types")));
			macro.Functions.Add(new MacroFunction("Zero", typeof(MacroTests).GetMethod("Zero")));
			macro.Functions.Add(new MacroFunction("GetLeft", typeof(StringUtils).GetMethod("GetLeft")));
			// Path.GetFileName is overloaded, so the single string parameter type picks one
			// overload; GetMethod given only the name would be ambiguous.
			macro.Functions.Add(new MacroFunction("GetFileName", typeof(Path).GetMethod("GetFileName", new[] { typeof(string) })));
			macro.Code = code;
			return macro.Execute();
		}

		[Fact]
		public void LiteralsArePassedWithTheirTypes()
		{
			// The quoted literal holds a comma and parentheses yet stays one argument, and -3, ','
			// and true reach Types as int, char and bool.
			Assert.Equal("a, (b)|-3|,|True", Run("$(Types(\"a, (b)\", -3, ',', true))"));
		}

		[Fact]
		public void NestedFunctionsAndVariables()
		{
			// The variable holds /data/left.index.bmp; GetFileName gives left.index.bmp, and
			// GetLeft with 4 keeps left.
			Assert.Equal("id-left", Run("id-$(GetLeft(GetFileName(fileName), 4))"));
		}

		/// <summary>
		/// By these rows, a lone / becomes a backslash, // gives one slash, $$ gives one dollar
		/// sign, and a backslash before / leaves one backslash.
		/// </summary>
		[Theory]
		[InlineData("a/b//c$$", "a\\b/c$")]
		[InlineData("a\\/b", "a\\b")]
		[InlineData("$$(1)", "$(1)")]
		public void DollarAndSlashRules(string code, string expected)
		{
			Assert.Equal(expected, Run(code));
		}

		[Fact]
		public void EmptyArgumentListCallsFunctionWithoutParameters()
		{
			Assert.Equal("z", Run("$(Zero())"));
		}

		[Theory]
		[InlineData("$(GetLeft(\"abc\"))", 15, "Too few")]
		[InlineData("$(GetLeft(\"abc\", 1, 2))", 18, "Too many")]
		[InlineData("$(Zero(1))", 7, "No parameters")]
		[InlineData("$(GetLeft(1, 2))", 10, "Incompatible")]
		[InlineData("$(GetLeft(\"abc\", 'x'))", 17, "Incompatible")]
		public void ArgumentErrorsGiveTheirIndex(string code, int index, string message)
		{
			// Index is the character position in the code: in $(GetLeft("abc")) it is 15, the
			// closing parenthesis where a second argument was due, and in $(GetLeft(1, 2)) it is
			// 10, the first argument.
			MacroException e = Assert.Throws<MacroException>(() => Run(code));
			while (e.InnerException is MacroException) e = (MacroException)e.InnerException;
			Assert.Equal(index, e.Index);
			Assert.StartsWith(message, e.Message);
		}
	}
}
