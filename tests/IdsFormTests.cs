/*
 * Checks that IdsForm turns file names into IDs with its default macro, and that OK does not close
 * the dialog when the macro fails.
 */
using System.Windows.Forms;
using Neurotec.Biometrics.VeriFingerDemo;
using Xunit;

namespace Neurotec.Tests
{
	public class IdsFormTests
	{
		[Fact]
		public void DefaultMacroGivesNamesWithoutExtensionAndFailingMacroRefusesOk()
		{
			using (IdsForm form = new IdsForm())
			{
				form.FileNames = new[] { "/data/f1.bmp", "/data/x.y/f2.tif" };
				form.Show();
				TextBox macroTextBox = (TextBox)form.Controls["macroTextBox"];
				Button okButton = (Button)form.Controls["okButton"];
				string defaultMacro = macroTextBox.Text;

				macroTextBox.Text = "$(GetLeft(fileName))";
				okButton.PerformClick();
				Assert.Null(form.Ids);
				Assert.NotEqual(DialogResult.OK, form.DialogResult);

				macroTextBox.Text = defaultMacro;
				okButton.PerformClick();
				// The default macro drops both the folder and the extension, even when the folder
				// name x.y contains a dot.
				Assert.Equal(new[] { "f1", "f2" }, form.Ids);
			}
		}
	}
}
