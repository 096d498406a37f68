/*
 * Picks the date range for an e-mailed report and returns it to Form1 as two "dd.MM.yyyy" strings.
 * The constructor presets a one-month span ending today. Only OK writes form1.dateStart and
 * form1.dateStop, formatting each picker's value with InvariantCulture.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// The first and the last day of the report sent by e-mail. OK sets form1.dateStart and
	/// form1.dateStop as "dd.MM.yyyy"; Cancel leaves them as the caller set them ("").
	/// </summary>
	public class OrderReportForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		private Label label1;
		private Label label2;
		private DateTimePicker dateStart;
		private DateTimePicker dateStop;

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
			this.label2 = new Label();
			this.dateStart = new DateTimePicker();
			this.dateStop = new DateTimePicker();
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
			this.labelCaption.Text = "Report by e-mail";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.label1.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label1.Location = new Point(3, 38);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 20);
			this.label1.Text = "First day";
			this.label1.TextAlign = ContentAlignment.TopCenter;
			this.dateStart.CustomFormat = "dd.MM.yyyy";
			this.dateStart.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.dateStart.Format = DateTimePickerFormat.Custom;
			this.dateStart.Location = new Point(48, 60);
			this.dateStart.Name = "dateStart";
			this.dateStart.Size = new Size(144, 24);
			this.dateStart.TabIndex = 1;
			this.label2.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label2.Location = new Point(3, 100);
			this.label2.Name = "label2";
			this.label2.Size = new Size(234, 20);
			this.label2.Text = "Last day";
			this.label2.TextAlign = ContentAlignment.TopCenter;
			this.dateStop.CustomFormat = "dd.MM.yyyy";
			this.dateStop.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.dateStop.Format = DateTimePickerFormat.Custom;
			this.dateStop.Location = new Point(48, 122);
			this.dateStop.Name = "dateStop";
			this.dateStop.Size = new Size(144, 24);
			this.dateStop.TabIndex = 2;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.dateStop);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.dateStart);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "OrderReportForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}

		public OrderReportForm(Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("OrderReport", "caption");
			this.label1.Text = functionClass.GVFP("OrderReport", "label1");
			this.label2.Text = functionClass.GVFP("OrderReport", "label2");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			// The last month up to today.
			this.dateStop.Value = DateTime.Today;
			// AddMonths clamps to the last day of the month, so on the 31st of a month that
			// follows a 30-day month the start becomes the 30th.
			this.dateStart.Value = DateTime.Today.AddMonths(-1);
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			// InvariantCulture keeps the digits and layout fixed whatever the device culture, and
			// the format drops the time part of the picker value.
			this.form1.dateStart = this.dateStart.Value.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
			this.form1.dateStop = this.dateStop.Value.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
			base.Close();
		}
	}
}
