/*
 * Builds a read-only information screen. The constructor takes the caption, the Close text and
 * every item name from the language table through GVFP, then reads the e-mail and connection type
 * from Form1's state. It stacks nine name/value label pairs with AddLine, starting below the
 * caption; Close only closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// Shows what the program knows about the phone and the account: IMEI, IMSI, operator, own
	/// number, login, redirection, e-mail, type of connection and the version. Nothing to set.
	/// </summary>
	public class SystemForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private Label labelCaption;

		private Form1 form1;
		private SystemInfo systemInfo;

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
			this.labelCaption = new Label();
			this.SuspendLayout();
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.menuItem1.Text = "Close";
			this.menuItem1.Click += new EventHandler(menuItem1_Click);
			this.labelCaption.Font = new Font("Tahoma", 11f, FontStyle.Bold);
			this.labelCaption.Location = new Point(3, 0);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new Size(234, 20);
			this.labelCaption.Text = "Information";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "SystemForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}

		public SystemForm(SystemInfo sInfo, Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			this.systemInfo = sInfo;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("System", "caption");
			this.menuItem1.Text = functionClass.GVFP("All", "_close");

			// Form1's temporary e-mail is shown unless it is null, empty or "noemail", in which
			// case SystemInfo's address is used instead.
			string eMail = this.form1.tempEMail;
			if (string.IsNullOrEmpty(eMail) || eMail == "noemail")
			{
				eMail = this.systemInfo.eMail;
			}
			// The same captions as the tile of the main window; none counts as DTMF.
			string type = "FDTMF";
			if (this.form1.typeConnect == TypeConnection.gprs)
			{
				type = "FGPRS";
			}
			else if (this.form1.typeConnect == TypeConnection.sms)
			{
				type = "FSMS";
			}
			// The version is the text of the splash screen's version label.
			Control version = this.form1.Controls["label8"];

			this.SuspendLayout();
			// The caption takes y 0 to 20, so the first pair starts at 26. Each pair adds 36, so
			// the ninth pair starts at 26 + 8 × 36 = 314. That is past the 268-pixel client
			// height, so the form scrolls.
			int y = 26;
			this.AddLine(ref y, functionClass.GVFP("System", "IMEI"), this.systemInfo.IMEI);
			this.AddLine(ref y, functionClass.GVFP("System", "IMSI"), this.systemInfo.IMSI);
			this.AddLine(ref y, functionClass.GVFP("System", "operator"), this.systemInfo.operatorName);
			this.AddLine(ref y, functionClass.GVFP("System", "ownNumber"), this.systemInfo.OwnNumber);
			this.AddLine(ref y, functionClass.GVFP("System", "login"), this.systemInfo.login);
			this.AddLine(ref y, functionClass.GVFP("System", "redirect"), this.systemInfo.redirectNumber);
			this.AddLine(ref y, functionClass.GVFP("System", "email"), eMail);
			this.AddLine(ref y, functionClass.GVFP("System", "typeConnect"), functionClass.GVFP("Form1", type));
			// Form1 may have no control named label8, in which case version is null and an empty
			// value is shown.
			this.AddLine(ref y, functionClass.GVFP("System", "version"), version == null ? "" : version.Text);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// One item: its name in bold, the value below it; y moves to the next free line.
		/// </summary>
		private void AddLine(ref int y, string name, string value)
		{
			Label labelName = new Label();
			labelName.Font = new Font("Tahoma", 9f, FontStyle.Bold);
			labelName.Location = new Point(3, y);
			labelName.Size = new Size(220, 16);
			labelName.Text = name;
			Label labelValue = new Label();
			labelValue.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			labelValue.Location = new Point(13, y + 16);
			labelValue.Size = new Size(210, 16);
			// A null value from SystemInfo shows as an empty line rather than failing.
			labelValue.Text = value ?? "";
			this.Controls.Add(labelName);
			this.Controls.Add(labelValue);
			// The step of 36 is the 16-pixel name line, plus the 16-pixel value line, plus a
			// 4-pixel gap.
			y += 36;
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			base.Close();
		}
	}
}
