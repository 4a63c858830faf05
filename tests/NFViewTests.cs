/*
 * Drives NFView's non-public mouse handlers through reflection, using the engine fixture's record.
 * Pressing on minutia 0 selects it, and moving over one of its neighbours sets the hovered index
 * and a tooltip with the ridge count.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Gui;
using Xunit;

namespace Neurotec.Tests
{
	public class NFViewTests : IClassFixture<EngineFixture>
	{
		private readonly EngineFixture f;

		public NFViewTests(EngineFixture fixture)
		{
			f = fixture;
		}

		private static void Mouse(NFView view, string handler, NFMinutia minutia)
		{
			// The handler is found by name and gets a left-button event at the minutia's own
			// coordinates.
			typeof(NFView).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, minutia.X, minutia.Y, 0) });
		}

		[Fact]
		public void ClickSelectsAMinutiaAndHoveringANeighbourShowsTheRidgeCount()
		{
			using (var view = new NFView())
			{
				view.Template = f.Record;
				// A neighbour with Index -1 is skipped, because the index is used below to pick a
				// minutia.
				NFMinutiaNeighbour neighbour = f.Record.MinutiaeNeighbours[0].First(n => n.Index != -1);
				Mouse(view, "OnMouseDown", f.Record.Minutiae[0]);
				Assert.Equal(0, view.SelectedMinutiaIndex);
				Mouse(view, "OnMouseMove", f.Record.Minutiae[neighbour.Index]);
				Assert.Equal(neighbour.Index, view.HoveredMinutiaIndex);
				Assert.Equal("Ridge count = " + neighbour.RidgeCount, Ui.Get<ToolTip>(view, "toolTip").GetToolTip(view));
			}
		}
	}
}
