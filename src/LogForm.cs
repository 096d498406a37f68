/*
 * Lets the user switch logging on or off and mail the log file. The check box starts from
 * form1.writeLog, and only OK copies it back. The send button works apart from OK and Cancel: it
 * builds a text from GVFP strings, the IMEI and the current time, then hands it to form1.SendEmail
 * along with funClass.debugEMail and funClass.logNamePath.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// The program's log: write it or not, and send the log file to the developers. OK sets
	/// form1.writeLog; Cancel leaves it.
	/// </summary>
	public class LogForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		private Label label1;
		private CheckBox checkWriteLog;
		private Button buttonSend;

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
			this.label1 = new Label();
			this.checkWriteLog = new CheckBox();
			this.buttonSend = new Button();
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
			this.labelCaption.Text = "Log";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.checkWriteLog.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.checkWriteLog.Location = new Point(13, 40);
			this.checkWriteLog.Name = "checkWriteLog";
			this.checkWriteLog.Size = new Size(220, 22);
			this.checkWriteLog.TabIndex = 1;
			this.checkWriteLog.Text = "Write the log";
			this.label1.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			this.label1.Location = new Point(3, 80);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 66);
			this.label1.Text = "The log helps the support service to find the cause of a problem.";
			this.label1.TextAlign = ContentAlignment.TopCenter;
			this.buttonSend.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.buttonSend.Location = new Point(40, 150);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Size = new Size(160, 26);
			this.buttonSend.TabIndex = 2;
			this.buttonSend.Text = "Send the log";
			this.buttonSend.Click += new EventHandler(buttonSend_Click);
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.buttonSend);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkWriteLog);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "LogForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}

		public LogForm(Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("Log", "caption");
			this.checkWriteLog.Text = functionClass.GVFP("Log", "writeLog");
			this.label1.Text = functionClass.GVFP("Log", "label1");
			this.buttonSend.Text = functionClass.GVFP("Log", "sendLog");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			this.checkWriteLog.Checked = this.form1.writeLog;
		}

		/// <summary>
		/// Sends the log file as an attachment to the developers' address; the text names the
		/// phone by its IMEI and gives the date.
		/// </summary>
		private void buttonSend_Click(object sender, EventArgs e)
		{
			FunctionClass functionClass = this.form1.funClass;
			// The time is written as day.month.year followed by 24-hour time. InvariantCulture
			// keeps ':' as the time separator whatever the device culture.
			string text = functionClass.GVFP("Log", "mailText") + "\r\nIMEI: " + this.form1.systemInfo.IMEI
					+ "\r\n" + DateTime.Now.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture);
			try
			{
				this.form1.SendEmail(text, functionClass.GVFP("Log", "mailSubject"),
						functionClass.debugEMail, functionClass.logNamePath);
			}
			catch
			{
				// Any exception from sending ends here as an error message. The form stays open,
				// so the user can try again or close it.
				functionClass.ViewMessage(functionClass.GVFP("Log", "sendError"), TypeMess.error);
			}
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			this.form1.writeLog = this.checkWriteLog.Checked;
			base.Close();
		}
	}
}
