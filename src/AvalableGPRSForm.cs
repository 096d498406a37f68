/*
 * Puts a yes/no question about the GPRS tariff to the user and writes the answer into
 * form1.typeConnect. The constructor only swaps in texts from form1.funClass.GVFP and never
 * touches typeConnect, so closing without a choice keeps the type as it was.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// Asks whether the tariff includes GPRS. Yes (menuItem1) sets form1.typeConnect to gprs;
	/// No (menuItem2) turns a gprs type back to dtmf and leaves any other type.
	/// </summary>
	public class AvalableGPRSForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label label1;
		private Label labelCaption;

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
			this.label1 = new Label();
			this.labelCaption = new Label();
			this.SuspendLayout();
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			this.menuItem1.Text = "Yes";
			this.menuItem1.Click += new EventHandler(menuItem1_Click);
			this.menuItem2.Text = "No";
			this.menuItem2.Click += new EventHandler(menuItem2_Click);
			this.label1.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label1.Location = new Point(3, 38);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 150);
			this.label1.Text = "Does your tariff include GPRS?";
			this.label1.TextAlign = ContentAlignment.TopCenter;
			this.labelCaption.Font = new Font("Tahoma", 11f, FontStyle.Bold);
			this.labelCaption.Location = new Point(3, 0);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new Size(234, 20);
			this.labelCaption.Text = "GPRS";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.Name = "AvalableGPRSForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}

		public AvalableGPRSForm(Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("AvalableGPRS", "caption");
			this.label1.Text = functionClass.GVFP("AvalableGPRS", "label1");
			this.menuItem1.Text = functionClass.GVFP("AvalableGPRS", "yes");
			this.menuItem2.Text = functionClass.GVFP("AvalableGPRS", "no");
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			this.form1.typeConnect = TypeConnection.gprs;
			base.Close();
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			// Only the gprs value is undone; any other type stays, so No after an earlier non-gprs
			// choice changes nothing.
			if (this.form1.typeConnect == TypeConnection.gprs)
			{
				this.form1.typeConnect = TypeConnection.dtmf;
			}
			base.Close();
		}
	}
}
