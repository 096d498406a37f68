/*
 * Lists the personal numbers from form1.systemInfo with their tariff names, and shows what
 * DirectNumber.GetPrefixInfo returns for the selected one. The DNAction given to the constructor
 * picks the caption and whether Cancel exists. Through SetResult it also picks which Form1 field
 * OK writes. The numbers array is kept so that list indexes map straight to numbers.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// The user's personal numbers with their tariffs, and for the selected one what is stored
	/// about its prefix (country, region, costs). DNAction.delete / change: OK sets form1.dnDelete
	/// / form1.dnChange to the selected number, Cancel (or any other close) to "".
	/// DNAction.none: view only.
	/// </summary>
	public class DirNumForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private Label labelCaption;
		private ListBox listNumbers;
		private Label labelInfo;

		private Form1 form1;
		private DNAction action;
		private string[] numbers;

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
			this.listNumbers = new ListBox();
			this.labelInfo = new Label();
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
			this.labelCaption.Size = new Size(234, 38);
			this.labelCaption.Text = "Personal numbers";
			this.labelCaption.TextAlign = ContentAlignment.TopCenter;
			this.listNumbers.Font = new Font("Tahoma", 10f, FontStyle.Regular);
			this.listNumbers.Location = new Point(3, 40);
			this.listNumbers.Name = "listNumbers";
			this.listNumbers.Size = new Size(234, 100);
			this.listNumbers.TabIndex = 1;
			this.listNumbers.SelectedIndexChanged += new EventHandler(listNumbers_SelectedIndexChanged);
			this.labelInfo.Font = new Font("Tahoma", 9f, FontStyle.Regular);
			this.labelInfo.Location = new Point(3, 146);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new Size(234, 118);
			this.labelInfo.Text = "";
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new Size(240, 268);
			this.ControlBox = false;
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.listNumbers);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "DirNumForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}

		public DirNumForm(DNAction dnAction, Form1 f1)
		{
			this.InitializeComponent();
			this.form1 = f1;
			this.action = dnAction;
			FunctionClass functionClass = this.form1.funClass;
			// The key is "caption" followed by the enum name, for example "captiondelete" for
			// DNAction.delete.
			this.labelCaption.Text = functionClass.GVFP("DirNum", "caption" + dnAction.ToString());
			this.menuItem2.Text = functionClass.GVFP("All", "_cancel");
			if (dnAction == DNAction.none)
			{
				// Nothing to choose: one key closes.
				this.menuItem1.Text = functionClass.GVFP("All", "_close");
				this.mainMenu1.MenuItems.Remove(this.menuItem2);
			}
			// Clearing the result first means a close by any means other than OK leaves "" in the
			// field for this action; for DNAction.none, SetResult writes nothing.
			this.SetResult("");

			SystemInfo systInf = this.form1.systemInfo;
			this.numbers = systInf.directNumber ?? new string[0];
			string[] tarifs = systInf.directNumberTarif ?? new string[0];
			// Every entry is added, empty ones too, so list index i always matches numbers[i],
			// which both handlers rely on.
			for (int i = 0; i < this.numbers.Length; i++)
			{
				// directNumberTarif runs parallel to directNumber but may be shorter.
				string tarif = i < tarifs.Length ? tarifs[i] : "";
				this.listNumbers.Items.Add(this.numbers[i] + " " + this.TarifName(tarif));
			}
			if (this.numbers.Length > 0)
			{
				// This raises SelectedIndexChanged, so the info of the first number is shown at
				// once.
				this.listNumbers.SelectedIndex = 0;
			}
			this.listNumbers.Focus();
		}

		/// <summary>
		/// The tariff codes "1", "3" and "12" by the names of the tariff form; others as they are.
		/// </summary>
		private string TarifName(string tarif)
		{
			FunctionClass functionClass = this.form1.funClass;
			if (tarif == "1") return functionClass.GVFP("DirNumChangeTarif", "checkBox1");
			if (tarif == "3") return functionClass.GVFP("DirNumChangeTarif", "checkBox2");
			if (tarif == "12") return functionClass.GVFP("DirNumChangeTarif", "checkBox3");
			// A null entry in directNumberTarif shows as an empty name.
			return tarif ?? "";
		}

		/// <summary>
		/// Prefix info fields: [0] prefix, [1] country, [2] region, [3] connection cost,
		/// [4] monthly cost; any of them may be missing.
		/// </summary>
		private void listNumbers_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = this.listNumbers.SelectedIndex;
			if (index < 0 || index >= this.numbers.Length)
			{
				this.labelInfo.Text = "";
				return;
			}
			FunctionClass functionClass = this.form1.funClass;
			string[] info = new DirectNumber(this.form1).GetPrefixInfo(this.numbers[index] ?? "");
			string[] keys = new string[] { "", "country", "region", "costConnect", "costMonth" };
			string text = "";
			// The loop starts at 1 so the prefix itself is not listed, and empty fields or fields
			// beyond the five keys are left out. Example: info of length 3 with an empty region
			// gives only the country line.
			for (int i = 1; i < info.Length && i < keys.Length; i++)
			{
				if (info[i] != "")
				{
					text += functionClass.GVFP("DirNum", keys[i]) + " " + info[i] + "\r\n";
				}
			}
			// When no field has a value, the label shows the "noInfo" text rather than staying
			// blank.
			this.labelInfo.Text = text == "" ? functionClass.GVFP("DirNum", "noInfo") : text;
		}

		private void SetResult(string number)
		{
			if (this.action == DNAction.delete)
			{
				this.form1.dnDelete = number;
			}
			else if (this.action == DNAction.change)
			{
				this.form1.dnChange = number;
			}
		}

		private void menuItem2_Click(object sender, EventArgs e)
		{
			this.SetResult("");
			base.Close();
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			int index = this.listNumbers.SelectedIndex;
			// With no selection, as with an empty list, OK returns "" just like Cancel.
			this.SetResult(index >= 0 && index < this.numbers.Length ? this.numbers[index] : "");
			base.Close();
		}
	}
}
