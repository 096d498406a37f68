/*
 * Edits the report address and hands it back in form1.tempEMail, using the literal "noemail" for
 * no address. The field is prefilled from the eMail argument. The constructor sets the result to
 * "noemail" first, so only OK with a non-blank address sends anything else.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace MellaVio
{
	/// <summary>
	/// Asks for the e-mail address the service sends reports to. OK sets form1.tempEMail to the
	/// address; Cancel, an empty address or any other close sets it to "noemail".
	/// </summary>
	public class EMailForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label label1;
		private Label labelCaption;
		private TextBox textEMail;

		private Form1 form1;
		private InputPanel inPan;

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
			this.label1 = new Label();
			this.labelCaption = new Label();
			this.textEMail = new TextBox();
			this.SuspendLayout();
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			this.menuItem1.Text = "OK";
			this.menuItem1.Click += new EventHandler(menuItem1_Click);
			this.menuItem2.Text = "Cancel";
			this.menuItem2.Click += new EventHandler(menuItem2_Click);
			this.label1.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label1.Location = new Point(3, 38);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 87);
			this.label1.Text = "Enter your e-mail address";
			this.label1.TextAlign = ContentAlignment.TopCenter;
			this.labelCaption.Font = new Font("Tahoma", 11f, FontStyle.Bold);
			this.labelCaption.Location = new Point(3, 0);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new Size(234, 20);
			this.labelCaption.Text = "E-mail";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.textEMail.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.textEMail.Location = new Point(13, 131);
			this.textEMail.Name = "textEMail";
			this.textEMail.Size = new Size(214, 23);
			this.textEMail.TabIndex = 1;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.textEMail);
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.Name = "EMailForm";
			this.Text = "Belvonia";
			this.Closed += new EventHandler(EMailForm_Closed);
			this.ResumeLayout(false);
		}

		public EMailForm(Form1 f1, string eMail)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("EMail", "caption");
			this.label1.Text = functionClass.GVFP("EMail", "label1");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			this.textEMail.Text = eMail ?? "";
			this.form1.tempEMail = "noemail";
			this.textEMail.Focus();
			this.inPan = new InputPanel();
			this.inPan.Enabled = true;
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			this.form1.tempEMail = "noemail";
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			string eMail = this.textEMail.Text.Trim();
			// Blank or space-only input gives "noemail", the same result as Cancel, so the caller
			// cannot tell the two apart.
			this.form1.tempEMail = eMail == "" ? "noemail" : eMail;
			base.Close();
		}

		private void EMailForm_Closed(object sender, EventArgs e)
		{
			// Hides the on-screen keyboard enabled in the constructor once the form is closed.
			this.inPan.Enabled = false;
		}
	}
}
