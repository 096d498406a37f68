/*
 * Edits an e-mail's recipients, subject and body for Form1. The constructor copies form1.emTo,
 * emSubj and emText into the boxes and then empties those fields, so only the OK handler writes
 * them back. OK reduces the recipient list to single spaces before storing it, and Cancel empties
 * the fields again. The Closed handler hides the soft input panel that the constructor showed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace MellaVio
{
	/// <summary>
	/// An e-mail to write: to (addresses separated by spaces), subject and text, prefilled with
	/// form1.emTo, emSubj and emText. OK sets the three; Cancel, or any other close, clears them.
	/// </summary>
	public class EMailMessageForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		private Label label1;
		private Label label2;
		private Label label3;
		private TextBox textTo;
		private TextBox textSubj;
		private TextBox textText;

		private Form1 form1;
		/// <summary>
		/// Shown while the form is open: it is enabled in the constructor and disabled in
		/// EMailMessageForm_Closed, whichever way the form closes.
		/// </summary>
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
			this.labelCaption = new Label();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.textTo = new TextBox();
			this.textSubj = new TextBox();
			this.textText = new TextBox();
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
			this.labelCaption.Text = "E-mail";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.label1.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			this.label1.Location = new Point(3, 24);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 16);
			this.label1.Text = "To (addresses separated by spaces):";
			this.textTo.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			this.textTo.Location = new Point(3, 40);
			this.textTo.Name = "textTo";
			this.textTo.Size = new Size(234, 21);
			this.textTo.TabIndex = 1;
			this.label2.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			this.label2.Location = new Point(3, 66);
			this.label2.Name = "label2";
			this.label2.Size = new Size(234, 16);
			this.label2.Text = "Subject:";
			this.textSubj.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			this.textSubj.Location = new Point(3, 82);
			this.textSubj.Name = "textSubj";
			this.textSubj.Size = new Size(234, 21);
			this.textSubj.TabIndex = 2;
			this.label3.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			this.label3.Location = new Point(3, 108);
			this.label3.Name = "label3";
			this.label3.Size = new Size(234, 16);
			this.label3.Text = "Text:";
			this.textText.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			this.textText.Location = new Point(3, 124);
			this.textText.Multiline = true;
			this.textText.Name = "textText";
			this.textText.ScrollBars = ScrollBars.Vertical;
			this.textText.Size = new Size(234, 140);
			this.textText.TabIndex = 3;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.textText);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.textSubj);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textTo);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "EMailMessageForm";
			this.Text = "Belvonia";
			this.Closed += new EventHandler(EMailMessageForm_Closed);
			this.ResumeLayout(false);
		}

		public EMailMessageForm(Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("EMailMessage", "caption");
			this.label1.Text = functionClass.GVFP("EMailMessage", "label1");
			this.label2.Text = functionClass.GVFP("EMailMessage", "label2");
			this.label3.Text = functionClass.GVFP("EMailMessage", "label3");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			// A null field becomes an empty box.
			this.textTo.Text = this.form1.emTo ?? "";
			this.textSubj.Text = this.form1.emSubj ?? "";
			this.textText.Text = this.form1.emText ?? "";
			this.form1.emTo = this.form1.emSubj = this.form1.emText = "";
			this.textTo.Focus();
			this.inPan = new InputPanel();
			this.inPan.Enabled = true;
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			this.form1.emTo = this.form1.emSubj = this.form1.emText = "";
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			// One space between addresses, as the sender splits on single spaces.
			string[] to = this.textTo.Text.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
			// Commas, semicolons and runs of spaces all count as separators: "a, b;;c" splits into
			// three entries and joins to "a b c". A blank box gives an empty string.
			this.form1.emTo = string.Join(" ", to);
			this.form1.emSubj = this.textSubj.Text;
			this.form1.emText = this.textText.Text;
			base.Close();
		}

		private void EMailMessageForm_Closed(object sender, EventArgs e)
		{
			this.inPan.Enabled = false;
		}
	}
}
