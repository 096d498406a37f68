/*
 * Reads a trunk prefix and a country code, then rewrites the matching phone numbers of every
 * contact in the device's Pocket Outlook store. menuItem1_Click checks both inputs and runs each
 * contact's mobile, home and business numbers through ToInternational, which counts every change.
 * A contact is saved only if its count moved. The total is then shown; on an error a message
 * appears and the form stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.PocketOutlook;

namespace MellaVio
{
	/// <summary>
	/// Turns the numbers of the phone's contacts into international form: a number starting with
	/// the local trunk prefix (e.g. 8) gets that prefix replaced by "+" and the country code
	/// (e.g. 7). Mobile, home and business numbers are converted; the count is shown.
	/// </summary>
	public class ConvertNumberForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		private Label label1;
		private Label label2;
		private Label label3;
		private NumberTextBoxControl numberPrefix;
		private NumberTextBoxControl numberCode;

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
			this.labelCaption = new Label();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.numberPrefix = new NumberTextBoxControl();
			this.numberCode = new NumberTextBoxControl();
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
			this.labelCaption.Text = "Contacts";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.label1.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			this.label1.Location = new Point(3, 24);
			this.label1.Name = "label1";
			this.label1.Size = new Size(234, 62);
			this.label1.Text = "Numbers of your contacts that start with the trunk prefix get the country code instead.";
			this.label1.TextAlign = ContentAlignment.TopCenter;
			this.label2.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label2.Location = new Point(3, 90);
			this.label2.Name = "label2";
			this.label2.Size = new Size(234, 20);
			this.label2.Text = "Trunk prefix (e.g. 8)";
			this.label2.TextAlign = ContentAlignment.TopCenter;
			this.numberPrefix.Location = new Point(48, 110);
			this.numberPrefix.Name = "numberPrefix";
			this.numberPrefix.Size = new Size(150, 40);
			this.numberPrefix.TabIndex = 1;
			this.label3.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.label3.Location = new Point(3, 158);
			this.label3.Name = "label3";
			this.label3.Size = new Size(234, 20);
			this.label3.Text = "Country code (e.g. 7)";
			this.label3.TextAlign = ContentAlignment.TopCenter;
			this.numberCode.Location = new Point(48, 178);
			this.numberCode.Name = "numberCode";
			this.numberCode.Size = new Size(150, 40);
			this.numberCode.TabIndex = 2;
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.numberCode);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.numberPrefix);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "ConvertNumberForm";
			this.Text = "Belvonia";
			this.Closed += new EventHandler(ConvertNumberForm_Closed);
			this.ResumeLayout(false);
		}

		public ConvertNumberForm(Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			FunctionClass functionClass = this.form1.funClass;
			this.labelCaption.Text = functionClass.GVFP("ConvertNumber", "caption");
			this.label1.Text = functionClass.GVFP("ConvertNumber", "label1");
			this.label2.Text = functionClass.GVFP("ConvertNumber", "label2");
			this.label3.Text = functionClass.GVFP("ConvertNumber", "label3");
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			this.numberPrefix.SetLabelText(functionClass.GVFP("NumbertextBox", "labelInfo"));
			this.numberCode.SetLabelText(functionClass.GVFP("NumbertextBox", "labelInfo"));
			this.numberPrefix.Focus();
			this.inPan = new InputPanel();
			this.inPan.Enabled = true;
		}

		/// <summary>
		/// "+" and the code in place of the prefix, when the number starts with it; the count of
		/// changed numbers goes up by one for each.
		/// </summary>
		private string ToInternational(string number, string prefix, string code, ref int count)
		{
			// A null number is returned as null and not counted. Example with prefix "8" and code
			// "7": "89001234567" becomes "+7" + "9001234567" = "+79001234567" and count goes up,
			// while "+79001234567" does not start with "8" and is left alone.
			if (number == null || !number.StartsWith(prefix))
			{
				return number;
			}
			count++;
			return "+" + code + number.Substring(prefix.Length);
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			FunctionClass functionClass = this.form1.funClass;
			string prefix = this.numberPrefix.Text.Trim();
			string code = this.numberCode.Text.Trim();
			// An empty prefix would match every number, since StartsWith("") is true, so both
			// fields must be filled before anything is changed.
			if (prefix == "" || code == "")
			{
				functionClass.ViewMessage(functionClass.GVFP("ConvertNumber", "errorEmpty"), TypeMess.warning);
				return;
			}
			int count = 0;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				using (OutlookSession session = new OutlookSession())
				{
					foreach (Contact contact in session.Contacts.Items)
					{
						// Comparing against the count taken before this contact tells whether any
						// of its three numbers changed, so unchanged contacts are not written
						// back.
						int before = count;
						contact.MobileTelephoneNumber = this.ToInternational(contact.MobileTelephoneNumber, prefix, code, ref count);
						contact.HomeTelephoneNumber = this.ToInternational(contact.HomeTelephoneNumber, prefix, code, ref count);
						contact.BusinessTelephoneNumber = this.ToInternational(contact.BusinessTelephoneNumber, prefix, code, ref count);
						if (count != before)
						{
							contact.Update();
						}
					}
				}
			}
			catch
			{
				// Any failure while reading or saving contacts ends here. Contacts already updated
				// before it keep their new numbers, and the form is not closed.
				Cursor.Current = Cursors.Default;
				functionClass.ViewMessage(functionClass.GVFP("ConvertNumber", "error"), TypeMess.error);
				return;
			}
			Cursor.Current = Cursors.Default;
			// The count is of numbers changed, not of contacts: a contact whose mobile and home
			// numbers both start with the prefix adds 2.
			functionClass.ViewMessage(functionClass.GVFP("ConvertNumber", "result") + " " + count.ToString(), TypeMess.info);
			base.Close();
		}

		private void ConvertNumberForm_Closed(object sender, EventArgs e)
		{
			this.inPan.Enabled = false;
		}
	}
}
