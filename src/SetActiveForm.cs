/*
 * On/off choice bound to form1.activeProgram. The constructor localises the texts through GVFP and
 * marks the button that matches the flag; OK copies radioOn.Checked back and closes, and Cancel
 * only closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// Turns the interception of outgoing calls on or off. OK sets form1.activeProgram; Cancel
	/// leaves it.
	/// </summary>
	public class SetActiveForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		private Label label1;
		private RadioButton radioOn;
		private RadioButton radioOff;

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
			this.radioOn = new RadioButton();
			this.radioOff = new RadioButton();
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
			this.labelCaption.Text = "Call interception";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.label1.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label1.Location = new Point(3, 26);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 66);
			this.label1.Text = "Should the program intercept your international calls?";
			this.radioOn.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioOn.Location = new Point(13, 98);
			this.radioOn.Name = "radioOn";
			this.radioOn.Size = new Size(220, 22);
			this.radioOn.TabIndex = 1;
			this.radioOn.Text = "On";
			this.radioOff.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioOff.Location = new Point(13, 126);
			this.radioOff.Name = "radioOff";
			this.radioOff.Size = new Size(220, 22);
			this.radioOff.TabIndex = 2;
			this.radioOff.Text = "Off";
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.radioOff);
			this.Controls.Add(this.radioOn);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "SetActiveForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}

		public SetActiveForm(Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("SetActive", "caption");
			this.label1.Text = functionClass.GVFP("SetActive", "label1");
			this.radioOn.Text = functionClass.GVFP("SetActive", "on");
			this.radioOff.Text = functionClass.GVFP("SetActive", "off");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			// Both buttons are set explicitly, so exactly one starts checked; for example, false
			// leaves radioOn clear and radioOff checked.
			this.radioOn.Checked = this.form1.activeProgram;
			this.radioOff.Checked = !this.form1.activeProgram;
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			// Because radioOff checked means radioOn is clear, this one assignment also records
			// off.
			this.form1.activeProgram = this.radioOn.Checked;
			base.Close();
		}
	}
}
