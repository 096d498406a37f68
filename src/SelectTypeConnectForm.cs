/*
 * Localised picker for how requests are sent. The constructor reads form1.typeConnect and marks
 * one radio button. It replaces every text set in InitializeComponent with a string from
 * form1.funClass.GVFP, and it can hide the GPRS row. The OK handler writes the checked choice back
 * to the same Form1 field before closing; Cancel closes without touching it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// The way the program talks to the service: DTMF, GPRS (only when offered) or SMS.
	/// OK sets form1.typeConnect; Cancel leaves it as it was.
	/// </summary>
	public class SelectTypeConnectForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		private Label label1;
		private RadioButton radioDTMF;
		private RadioButton radioGPRS;
		private RadioButton radioSMS;

		/// <summary>
		/// The caller's main form, used both for reading the current type and for storing the
		/// choice; the constructor dereferences it at once, so a null Form1 throws there.
		/// </summary>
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
			this.radioDTMF = new RadioButton();
			this.radioGPRS = new RadioButton();
			this.radioSMS = new RadioButton();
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
			this.labelCaption.Text = "Type of connection";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.label1.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label1.Location = new Point(3, 26);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 50);
			this.label1.Text = "How should the program send its requests?";
			this.radioDTMF.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioDTMF.Location = new Point(13, 82);
			this.radioDTMF.Name = "radioDTMF";
			this.radioDTMF.Size = new Size(200, 22);
			this.radioDTMF.TabIndex = 1;
			this.radioDTMF.Text = "DTMF";
			this.radioGPRS.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioGPRS.Location = new Point(13, 110);
			this.radioGPRS.Name = "radioGPRS";
			this.radioGPRS.Size = new Size(200, 22);
			this.radioGPRS.TabIndex = 2;
			this.radioGPRS.Text = "GPRS";
			this.radioSMS.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.radioSMS.Location = new Point(13, 138);
			this.radioSMS.Name = "radioSMS";
			this.radioSMS.Size = new Size(200, 22);
			this.radioSMS.TabIndex = 3;
			this.radioSMS.Text = "SMS";
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.radioSMS);
			this.Controls.Add(this.radioGPRS);
			this.Controls.Add(this.radioDTMF);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "SelectTypeConnectForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}

		public SelectTypeConnectForm(Form1 f1, bool gprsOffered)
		{
			// InitializeComponent must run first, because every line below changes texts,
			// locations or check states of controls it creates.
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("SelectTypeConnect", "caption");
			this.label1.Text = functionClass.GVFP("SelectTypeConnect", "label1");
			this.radioDTMF.Text = functionClass.GVFP("Form1", "FDTMF");
			this.radioGPRS.Text = functionClass.GVFP("Form1", "FGPRS");
			this.radioSMS.Text = functionClass.GVFP("Form1", "FSMS");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			// Without GPRS the SMS choice takes its place, so no gap is left.
			if (!gprsOffered)
			{
				this.radioGPRS.Visible = false;
				// SMS takes the GPRS slot at y=110, so the row at y=138 stays blank; this works
				// only because GPRS is hidden on the line before.
				this.radioSMS.Location = this.radioGPRS.Location;
			}
			// The current type is marked; none, or GPRS when it is not offered, marks DTMF.
			if (this.form1.typeConnect == TypeConnection.gprs && gprsOffered)
			{
				this.radioGPRS.Checked = true;
			}
			else if (this.form1.typeConnect == TypeConnection.sms)
			{
				this.radioSMS.Checked = true;
			}
			else
			{
				this.radioDTMF.Checked = true;
			}
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		/// <summary>
		/// The three radio buttons share one container, so at most one is checked and the else
		/// branch covers DTMF. A hidden GPRS button is never checked by the constructor, so OK
		/// cannot store gprs when it was not offered, and TypeConnection.none is never written
		/// back.
		/// </summary>
		private void menuItem1_Click(object sender, EventArgs e)
		{
			if (this.radioGPRS.Checked)
			{
				this.form1.typeConnect = TypeConnection.gprs;
			}
			else if (this.radioSMS.Checked)
			{
				this.form1.typeConnect = TypeConnection.sms;
			}
			else
			{
				this.form1.typeConnect = TypeConnection.dtmf;
			}
			base.Close();
		}
	}
}
