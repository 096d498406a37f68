/*
 * Collects a top-up card number and PIN and hands them back through fields of the Form1 passed in.
 * The constructor clears form1.sendSimNumber and form1.sendPin, and only the OK handler writes
 * them again. Visible texts are replaced with values from form1.funClass.GVFP. The soft input
 * panel is on from construction until the Closed event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace MellaVio
{
	/// <summary>
	/// Top-up with a card: its number and PIN. OK sets form1.sendSimNumber and form1.sendPin;
	/// Cancel, or any other close, leaves both empty.
	/// </summary>
	public class AddBalanceForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label label1;
		private Label label2;
		private Label labelCaption;
		private NumberTextBoxControl numberCard;
		private NumberTextBoxControl numberPin;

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
			this.label2 = new Label();
			this.labelCaption = new Label();
			this.numberCard = new NumberTextBoxControl();
			this.numberPin = new NumberTextBoxControl();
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
			this.labelCaption.Text = "Top up the balance";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.label1.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label1.Location = new Point(3, 30);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 36);
			this.label1.Text = "Card number";
			this.label1.TextAlign = ContentAlignment.TopCenter;
			this.numberCard.Location = new Point(48, 68);
			this.numberCard.Name = "numberCard";
			this.numberCard.Size = new Size(150, 40);
			this.numberCard.TabIndex = 1;
			this.label2.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label2.Location = new Point(3, 120);
			this.label2.Name = "label2";
			this.label2.Size = new Size(234, 36);
			this.label2.Text = "PIN";
			this.label2.TextAlign = ContentAlignment.TopCenter;
			this.numberPin.Location = new Point(48, 158);
			this.numberPin.Name = "numberPin";
			this.numberPin.Size = new Size(150, 40);
			this.numberPin.TabIndex = 2;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.numberPin);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.numberCard);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "AddBalanceForm";
			this.Text = "Belvonia";
			this.Closed += new EventHandler(AddBalanceForm_Closed);
			this.ResumeLayout(false);
		}

		public AddBalanceForm(Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			// The design-time texts are only defaults; each is overwritten from GVFP by section
			// "AddBalance" or "All".
			this.labelCaption.Text = functionClass.GVFP("AddBalance", "caption");
			this.label1.Text = functionClass.GVFP("AddBalance", "label1");
			this.label2.Text = functionClass.GVFP("AddBalance", "label2");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			this.numberCard.SetLabelText(functionClass.GVFP("NumbertextBox", "labelInfo"));
			this.numberPin.SetLabelText(functionClass.GVFP("NumbertextBox", "labelInfo"));
			// Cleared here so that any close other than OK returns empty values to the caller.
			this.form1.sendSimNumber = "";
			this.form1.sendPin = "";
			this.numberCard.Focus();
			// Enabling the on-screen keyboard here and disabling it in AddBalanceForm_Closed keeps
			// it up only while the form is open.
			this.inPan = new InputPanel();
			this.inPan.Enabled = true;
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			this.form1.sendSimNumber = "";
			this.form1.sendPin = "";
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			// Both are needed: the caller goes on only when neither is empty.
			this.form1.sendSimNumber = this.numberCard.Text.Trim();
			// Because of Trim, input of only spaces comes back as an empty string.
			this.form1.sendPin = this.numberPin.Text.Trim();
			base.Close();
		}

		private void AddBalanceForm_Closed(object sender, EventArgs e)
		{
			this.inPan.Enabled = false;
		}
	}
}
