/*
 * Two-way language picker bound to form1.curLanguage. The constructor localises the texts through
 * GVFP and checks the button that equals the current language; OK maps the checked button back to
 * the enum, and Cancel closes with no change.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// The language of the program: English or Russian. OK sets form1.curLanguage; Cancel
	/// leaves it.
	/// </summary>
	public class SetLangForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		private RadioButton radioEnglish;
		private RadioButton radioRussian;

		private Form1 form1;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new MainMenu();
			this.menuItem1 = new MenuItem();
			this.menuItem2 = new MenuItem();
			this.labelCaption = new Label();
			this.radioEnglish = new RadioButton();
			this.radioRussian = new RadioButton();
			this.SuspendLayout();
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			this.menuItem1.Text = "OK";
			this.menuItem1.Click += new EventHandler(menuItem1_Click);
			this.menuItem2.Text = "Cancel";
			this.menuItem2.Click += new EventHandler(menuItem2_Click);
			this.labelCaption.Font = new Font("Tahoma", 11f, FontStyle.Bold);
			this.labelCaption.Location = new Point(3, 0);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new Size(234, 20);
			this.labelCaption.Text = "Language";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.radioEnglish.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioEnglish.Location = new Point(13, 40);
			this.radioEnglish.Name = "radioEnglish";
			this.radioEnglish.Size = new Size(200, 22);
			this.radioEnglish.TabIndex = 1;
			this.radioEnglish.Text = "English";
			this.radioRussian.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioRussian.Location = new Point(13, 68);
			this.radioRussian.Name = "radioRussian";
			this.radioRussian.Size = new Size(200, 22);
			this.radioRussian.TabIndex = 2;
			this.radioRussian.Text = "Русский";
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.radioRussian);
			this.Controls.Add(this.radioEnglish);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "SetLangForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}

		public SetLangForm(Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("SetLang", "caption");
			this.radioEnglish.Text = functionClass.GVFP("SetLang", "english");
			this.radioRussian.Text = functionClass.GVFP("SetLang", "russian");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			// Each button is compared on its own, so a curLanguage outside the two enum members
			// leaves neither button checked.
			this.radioEnglish.Checked = this.form1.curLanguage == Language.english;
			this.radioRussian.Checked = this.form1.curLanguage == Language.russian;
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			// Anything other than Russian checked, including no button at all, stores english.
			this.form1.curLanguage = this.radioRussian.Checked ? Language.russian : Language.english;
			base.Close();
		}
	}
}
