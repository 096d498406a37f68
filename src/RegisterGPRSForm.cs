/*
 * Collects manual GPRS settings and applies them through ProcessXMLClass.RegisterGPRS. The keys
 * array drives the whole form: InitializeComponent builds one label and text box per key, and the
 * constructor fills the labels from GVFP using the same keys. The OK handler reads the boxes in
 * that order and passes them by position, so changing keys changes both the layout and the
 * RegisterGPRS arguments.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace MellaVio
{
	/// <summary>
	/// GPRS set up by hand: access point, user, password, proxy, IP, DNS and alternative DNS.
	/// OK applies them with ProcessXMLClass.RegisterGPRS and puts its result in
	/// form1.isRegisterGPRS; Cancel (or any other close) leaves it false.
	/// </summary>
	public class RegisterGPRSForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		/// <summary>
		/// Parallel to keys: labels[i] and boxes[i] belong to keys[i], so index 2 is the password
		/// row.
		/// </summary>
		private Label[] labels;
		private TextBox[] boxes;

		private Form1 form1;
		private GPRSConnectionClass gprsConn;
		private InputPanel inPan;

		// The rows, top to bottom: their keys in the "RegisterGPRS" section.
		private static readonly string[] keys = new string[] { "apn", "user", "password", "proxy", "ip", "dns", "altDns" };

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Rows are 27 pixels apart. The last row, index 6, puts its label at y 190 and its box at
		/// y 187, and the box ends at 208, inside the 268-pixel client area.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new MainMenu();
			this.menuItem1 = new MenuItem();
			this.menuItem2 = new MenuItem();
			this.labelCaption = new Label();
			this.labels = new Label[keys.Length];
			this.boxes = new TextBox[keys.Length];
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
			this.labelCaption.Text = "GPRS settings";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			for (int i = 0; i < keys.Length; i++)
			{
				this.labels[i] = new Label();
				this.labels[i].Font = new Font("Tahoma", 9f, FontStyle.Regular);
				this.labels[i].Location = new Point(3, 28 + i * 27);
				this.labels[i].Name = "label" + keys[i];
				this.labels[i].Size = new Size(95, 20);
				this.labels[i].Text = keys[i];
				this.boxes[i] = new TextBox();
				this.boxes[i].Font = new Font("Tahoma", 9f, FontStyle.Regular);
				this.boxes[i].Location = new Point(100, 25 + i * 27);
				this.boxes[i].Name = "text" + keys[i];
				this.boxes[i].Size = new Size(134, 21);
				this.boxes[i].TabIndex = i + 1;
				this.Controls.Add(this.labels[i]);
				this.Controls.Add(this.boxes[i]);
			}
			this.boxes[2].PasswordChar = '*';
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "RegisterGPRSForm";
			this.Text = "Belvonia";
			this.Closed += new EventHandler(RegisterGPRSForm_Closed);
			this.ResumeLayout(false);
		}

		public RegisterGPRSForm(Form1 f1, GPRSConnectionClass conn)
		{
			this.InitializeComponent();
			this.form1 = f1;
			this.gprsConn = conn;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("RegisterGPRS", "caption");
			for (int i = 0; i < keys.Length; i++)
			{
				this.labels[i].Text = functionClass.GVFP("RegisterGPRS", keys[i]);
			}
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			this.form1.isRegisterGPRS = false;
			this.boxes[0].Focus();
			this.inPan = new InputPanel();
			this.inPan.Enabled = true;
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			this.form1.isRegisterGPRS = false;
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			string[] v = new string[keys.Length];
			for (int i = 0; i < keys.Length; i++)
			{
				// The password is taken as typed; the other fields lose outer spaces.
				v[i] = i == 2 ? this.boxes[i].Text : this.boxes[i].Text.Trim();
			}
			// An empty proxy means none.
			this.form1.isRegisterGPRS = ProcessXMLClass.RegisterGPRS(v[0], v[1], v[2],
					v[3] == "" ? "notUsed" : v[3], v[4], v[5], v[6], this.form1.funClass);
			base.Close();
		}

		private void RegisterGPRSForm_Closed(object sender, EventArgs e)
		{
			this.inPan.Enabled = false;
		}
	}
}
