namespace MellaVio
{
	/// <summary>
	/// The general help page: the help section form opened on PageName.GeneralPage.
	/// </summary>
	public class HelpForm : HelpSectionForm
	{
		public HelpForm(Form1 f1) : base(f1, PageName.GeneralPage)
		{
		}
	}
}
