/*
 * A Windows CE dialog asks for a code and returns it by setting the owner Form1's dnAdd field
 * before closing. OK stores at most the first four characters of the entry, and Cancel stores an
 * empty string. Typing more than four characters only shows a warning label. The input panel is
 * enabled in the constructor and disabled when the form closes.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace MellaVio
{
	public class DirNumAddForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label label1;
		private Label label2;
		private Label labelCaption;
		private NumberTextBoxControl numberText;
		
		private Form1 form1;
		private InputPanel inPan;

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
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
			this.numberText = new NumberTextBoxControl();
			this.SuspendLayout();
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			this.menuItem1.Text = "OK";
			this.menuItem1.Click += new EventHandler(menuItem1_Click);
			this.menuItem2.Text = "Отмена";
			this.menuItem2.Click += new EventHandler(menuItem2_Click);
			this.label1.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label1.Location = new Point(3, 38);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 87);
			this.label1.Text = "Введите код страны и региона, в котором Вы хотите узнать стоимость подключения персонального номера";
			this.label1.TextAlign = ContentAlignment.TopCenter;
			this.label2.Font = new Font("Tahoma", 8f, FontStyle.Bold);
			this.label2.Location = new Point(90, 115);
			this.label2.Name = "label2";
			this.label2.Size = new Size(118, 15);
			this.label2.Text = "не больше 4 цифр";
			this.label2.Visible = false;
			this.labelCaption.Font = new Font("Tahoma", 11f, FontStyle.Bold);
			this.labelCaption.Location = new Point(3, 0);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new Size(234, 20);
			this.labelCaption.Text = "Покупка номера";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.numberText.Location = new Point(48, 131);
			this.numberText.Name = "numberText";
			this.numberText.Size = new Size(150, 40);
			this.numberText.TabIndex = 3;
			this.numberText.TextChange += new NumberTextBoxControl.TextChangeDelegate(numberText_TextChange);
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.numberText);
			this.Controls.Add(this.labelCaption);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Menu = this.mainMenu1;
			this.Name = "DirNumAddForm";
			this.Text = "Belvonia";
			this.Closed += new EventHandler(DirNumAddForm_Closed);
			this.ResumeLayout(false);
		}

		public DirNumAddForm(string caption, string text, Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = caption;
			// These lookups run after InitializeComponent and overwrite its default texts.
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			this.label1.Text = text;
			this.label2.Text = functionClass.GVFP("DirectNumberAdd", "label2");
			this.numberText.SetLabelText(functionClass.GVFP("NumbertextBox", "labelInfo"));
			this.numberText.Focus();
			this.inPan = new InputPanel();
			this.inPan.Enabled = true;
		}

		private void numberText_TextChange()
		{
			if (this.numberText.Text.Length > 4)
			{
				this.label2.Visible = true;
				return;
			}
			this.label2.Visible = false;
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			// An empty dnAdd tells the owner that nothing was entered.
			this.form1.dnAdd = "";
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			// Longer input is cut rather than rejected, so "123456" is stored as "1234".
			if (this.numberText.Text.Length > 4)
			{
				this.form1.dnAdd = this.numberText.Text.Substring(0, 4);
			}
			else
			{
				this.form1.dnAdd = this.numberText.Text;
			}
			base.Close();
		}

		private void DirNumAddForm_Closed(object sender, EventArgs e)
		{
			this.inPan.Enabled = false;
		}
	}
}
