using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MellaVio.Tests
{
	/// <summary>The grid rule: the selection moves only among the visible cells and wraps.</summary>
	public class RulesGrid
	{
		[Fact]
		public void FieldClass_MovesAmongVisibleCellsAndWraps()
		{
			// The second Service page holds five items: the cell at column 1, row 2 stays hidden.
			GeneralForm g = RulesRig.OnUi(() =>
			{
				GeneralForm x = new GeneralForm(1, MyTypeForm.service, TypeMakeCall.auto, RulesRig.Form);
				x.Show();
				return x;
			});
			try
			{
				Keys[] keys = { Keys.Right, Keys.Down, Keys.Down, Keys.Up, Keys.Left, Keys.Down, Keys.Right, Keys.Down, Keys.Left };
				string moves = string.Join(" ", keys.Select(k => RulesRig.OnUi(() =>
				{
					App.Call(g, "GeneralForm_KeyDown", g, new KeyEventArgs(k));
					int[] xy = (int[])App.Call(App.Field(g, "field"), "GetSelectPosition");
					return xy[0] + "" + xy[1];
				})));
				Assert.Equal("10 11 10 11 01 02 02 00 10", moves);
			}
			finally
			{
				RulesRig.OnUi(() => { g.Close(); g.Dispose(); return 0; });
			}
		}
	}
}
