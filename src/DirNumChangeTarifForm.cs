/*
 * Lets the user choose one of three tariff periods for the number held in form1.dnChange and hands
 * the choice back by rewriting that same string. The constructor fills the texts through GVFP,
 * finds the number's current tariff code in the SystemInfo arrays and pre-checks the matching box.
 * The click handlers make the boxes behave like radio buttons. OK appends a period suffix to
 * dnChange and Cancel empties it, so the caller reads the result from dnChange once the form
 * closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// Descrizione di riepilogo per DirNumChangeTarifForm.
	/// </summary>
	public class DirNumChangeTarifForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Variabile di progettazione necessaria.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Label labelCaption;
		private System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.CheckBox checkBox2;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// Owning form; its dnChange supplies the number on entry and carries the result out.
		/// </summary>
		Form1 form1;

		/// <summary>
		/// Disporre le risorse in uso.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Codice generato da Progettazione Windows Form
		/// <summary>
		/// Metodo necessario per il supporto della finestra di progettazione. Non modificare
		/// il contenuto del metodo con l'editor di codice.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.labelCaption = new System.Windows.Forms.Label();
			this.checkBox1 = new System.Windows.Forms.CheckBox();
			this.checkBox2 = new System.Windows.Forms.CheckBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();

			this.SuspendLayout();

			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);

			this.menuItem1.Text = "OK";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);

			this.menuItem2.Text = "Отмена";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);

			this.labelCaption.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
			this.labelCaption.Location = new System.Drawing.Point(0, 0);
			this.labelCaption.Name = "labelCaption";
			this.labelCaption.Size = new System.Drawing.Size(240, 58);
			this.labelCaption.Text = "Изменение тарифного плана для номера: 80000000000";
			this.labelCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			this.checkBox1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.checkBox1.Location = new System.Drawing.Point(13, 61);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(152, 22);
			this.checkBox1.TabIndex = 2;
			this.checkBox1.Text = "Ежемесячный";
			this.checkBox1.Click += new System.EventHandler(this.checkBox1_Click);

			this.checkBox2.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.checkBox2.Location = new System.Drawing.Point(13, 89);
			this.checkBox2.Name = "checkBox2";
			this.checkBox2.Size = new System.Drawing.Size(152, 22);
			this.checkBox2.TabIndex = 5;
			this.checkBox2.Text = "Квартальный";
			this.checkBox2.Click += new System.EventHandler(this.checkBox2_Click);

			this.checkBox3.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.checkBox3.Location = new System.Drawing.Point(13, 117);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(152, 22);
			this.checkBox3.TabIndex = 6;
			this.checkBox3.Text = "Годовой";
			this.checkBox3.Click += new System.EventHandler(this.checkBox3_Click);

			this.label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
			this.label2.Location = new System.Drawing.Point(69, 142);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(147, 52);
			this.label2.Text = "Изменения вступят в силу после окончания оплаченного периода ранее выбранного тарифа";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.checkBox3);
			this.Controls.Add(this.checkBox2);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.labelCaption);
			this.Menu = this.mainMenu1;
			this.Name = "DirNumChangeTarifForm";
			this.Text = "Belvonia";
			this.ResumeLayout(false);
		}
		#endregion

		public DirNumChangeTarifForm(Form1 f1)
		{
			InitializeComponent();
			form1 = f1;
 
			FunctionClass fcl = form1.funClass;
			labelCaption.Text = fcl.GVFP("DirNumChangeTarif", "label1") + form1.dnChange;
			label2.Text = fcl.GVFP("DirNumChangeTarif", "label2");
			checkBox1.Text = fcl.GVFP("DirNumChangeTarif", "checkBox1");
			checkBox2.Text = fcl.GVFP("DirNumChangeTarif", "checkBox2");
			checkBox3.Text = fcl.GVFP("DirNumChangeTarif", "checkBox3");
			menuItem2.Text = fcl.GVFP("All", "_cancel");

			try
			{
				SystemInfo systInf = form1.systemInfo;
				string strTarif = "";

				// directNumber and directNumberTarif are parallel arrays: the first matching
				// number gives the code, and no match leaves strTarif empty so no box is
				// pre-checked.
				for (int i = 0; i < systInf.directNumber.Length; i++)
				{
					if (systInf.directNumber[i] == form1.dnChange)
					{
						strTarif = systInf.directNumberTarif[i];
						break;
					}
				}

				// Only the codes "1", "3" and "12" select a box; any other code leaves all three
				// unchecked.
				if (strTarif == "1")
				{
					checkBox1.Checked = true;
					checkBox1.Focus();
				}
				else if (strTarif == "3")
				{
					checkBox2.Checked = true;
					checkBox2.Focus();
				}
				else if (strTarif == "12")
				{
					checkBox3.Checked = true;
					checkBox3.Focus();
				}
			}
			catch
			{}
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			form1.dnChange = "";
			Close();
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// With dnChange "N" and the second box checked the result is "N*3"; with no box
			// checked the last branch still appends "*12".
			if (checkBox1.Checked)
			{
				form1.dnChange += "*1";
			}
			else if (checkBox2.Checked)
			{
				form1.dnChange += "*3";
			}
			else
			{
				form1.dnChange += "*12";
			}

			Close();
		}

		/// <summary>
		/// Click arrives after the box has toggled, so an unchecked state means the user clicked
		/// the box that was already selected; re-checking it keeps one option selected.
		/// </summary>
		private void checkBox1_Click(object sender, System.EventArgs e)
		{
			if (checkBox1.Checked)
			{
				checkBox2.Checked = false;
				checkBox3.Checked = false;
			}
			else
				checkBox1.Checked = true;
		}

		private void checkBox2_Click(object sender, System.EventArgs e)
		{
			if (checkBox2.Checked)
			{
				checkBox1.Checked = false;
				checkBox3.Checked = false;
			}
			else
				checkBox2.Checked = true;
		}

		private void checkBox3_Click(object sender, System.EventArgs e)
		{
			if (checkBox3.Checked)
			{
				checkBox2.Checked = false;
				checkBox1.Checked = false;
			}
			else
				checkBox3.Checked = true;
		}
	}
}
