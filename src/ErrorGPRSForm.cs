/*
 * Asks what to do after a failed GPRS set-up and reports the choice through form1.gprsAction. The
 * constructor replaces the designer texts with GVFP strings and preselects the repeat button. Only
 * the OK handler writes the field, mapping the checked radio button to a GPRSAction value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// Shown when the GPRS connection could not be set up: repeat the attempt, set GPRS up by
	/// hand, or change the type of connection. OK sets form1.gprsAction; Cancel sets nothing.
	/// </summary>
	public class ErrorGPRSForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		private Label label1;
		private RadioButton radioRepeat;
		private RadioButton radioSetting;
		private RadioButton radioChangeType;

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
			this.radioRepeat = new RadioButton();
			this.radioSetting = new RadioButton();
			this.radioChangeType = new RadioButton();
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
			this.labelCaption.Text = "GPRS error";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.label1.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label1.Location = new Point(3, 26);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 66);
			this.label1.Text = "The GPRS connection could not be set up. What next?";
			this.radioRepeat.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioRepeat.Location = new Point(13, 98);
			this.radioRepeat.Name = "radioRepeat";
			this.radioRepeat.Size = new Size(220, 22);
			this.radioRepeat.TabIndex = 1;
			this.radioRepeat.Text = "Try again";
			this.radioSetting.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioSetting.Location = new Point(13, 126);
			this.radioSetting.Name = "radioSetting";
			this.radioSetting.Size = new Size(220, 22);
			this.radioSetting.TabIndex = 2;
			this.radioSetting.Text = "Set GPRS up by hand";
			this.radioChangeType.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioChangeType.Location = new Point(13, 154);
			this.radioChangeType.Name = "radioChangeType";
			this.radioChangeType.Size = new Size(220, 22);
			this.radioChangeType.TabIndex = 3;
			this.radioChangeType.Text = "Change the type of connection";
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.radioChangeType);
			this.Controls.Add(this.radioSetting);
			this.Controls.Add(this.radioRepeat);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "ErrorGPRSForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}

		public ErrorGPRSForm(Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("ErrorGPRS", "caption");
			this.label1.Text = functionClass.GVFP("ErrorGPRS", "label1");
			this.radioRepeat.Text = functionClass.GVFP("ErrorGPRS", "repeat");
			this.radioSetting.Text = functionClass.GVFP("ErrorGPRS", "setting");
			this.radioChangeType.Text = functionClass.GVFP("ErrorGPRS", "changeType");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			// Preselecting makes the answer defined: pressing OK without touching the buttons
			// yields GPRSAction.repeat.
			this.radioRepeat.Checked = true;
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			// Leaves form1.gprsAction untouched, so the caller sees whatever value it held before
			// the form opened.
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			if (this.radioSetting.Checked)
			{
				this.form1.gprsAction = GPRSAction.setting;
			}
			else if (this.radioChangeType.Checked)
			{
				this.form1.gprsAction = GPRSAction.changeType;
			}
			else
			{
				// This branch is also reached when neither of the other two buttons is checked, so
				// repeat is the fallback.
				this.form1.gprsAction = GPRSAction.repeat;
			}
			base.Close();
		}
	}
}
