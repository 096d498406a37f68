/*
 * Shows one page of an icon menu, drawn from one of four image lists picked by MyTypeForm and
 * TypeMakeCall, and records the user's choice in form1.selectAction before closing. numCount holds
 * the index of the first image on the current page. The constructor derives it from the page
 * number, Load clamps it into range and builds the FieldClass grid, and the More and Back items
 * move it by pageIconCnt, destroying and rebuilding the grid each time. Arrow keys move the grid
 * highlight, and Enter or a click on a picture box decodes the highlighted cell into an action.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// Descrizione di riepilogo per GeneralForm.
	/// </summary>
	public class GeneralForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Counted in images, not cells: a page of 12 images matches the six grid positions that
		/// KeyDown decodes, and CreateTextList supplies one caption per two images.
		/// </summary>
		public const int pageIconCnt = 12;
		/// <summary>
		/// Index of the first image on the current page, always a multiple of pageIconCnt; 0 means
		/// the first page.
		/// </summary>
		private int numCount;
		MyTypeForm typeForm;
		Form1 form1;
		TypeMakeCall typeMakeCall;
		FunctionClass funClass;
		/// <summary>
		/// Grid for the current page; replaced, after Destroy, whenever the page changes.
		/// </summary>
		FieldClass field;

		/// <summary>
		/// Variabile di progettazione necessaria.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.ImageList imagePersNumber;
		private System.Windows.Forms.ImageList imageManageCallYes;
		private System.Windows.Forms.ImageList imageService;
		private System.Windows.Forms.ImageList imageManageCallNo;

		public GeneralForm(int page, MyTypeForm type, TypeMakeCall tMC, Form1 f1)
		{
			//
			// Necessario per il supporto di Progettazione finestre
			//
			InitializeComponent();
			
			form1 = f1;
			funClass = form1.funClass;
			typeForm = type;
			typeMakeCall = tMC;
			// Example: page 1 gives numCount 12; Load pulls it back if the chosen list is shorter.
			numCount = page * pageIconCnt;

			menuItem1.Text = funClass.GVFP("All", "_more");
			menuItem2.Text = funClass.GVFP("All", "_back");

			// More is set here from the unclamped numCount; Load can only disable it further.
			if (typeForm == MyTypeForm.manageCall)
			{
				if (typeMakeCall == TypeMakeCall.can)
				{
					SetEnabledMoreButton(imageManageCallYes);
				}
				else
				{
					SetEnabledMoreButton(imageManageCallNo);
				}
			}
			else if (typeForm == MyTypeForm.persNumber)
			{
				SetEnabledMoreButton(imagePersNumber);
			}
			else
			{
				SetEnabledMoreButton(imageService);
			}
		}

		/// <summary>
		/// Builds captions from the "Form1" section with keys name1 to nameCnt, e.g. cnt 3 and
		/// "Fservice" give Fservice1, Fservice2 and Fservice3.
		/// </summary>
		private string[] CreateTextList(int cnt, string name)
		{
			string[] str = new string[cnt];
			
			for (int i = 0; i < str.Length; i++)
			{
				str[i] = funClass.GVFP("Form1", name + Convert.ToString(i+1));
			}

			return str;
		}

		/// <summary>
		/// The first grid is built here, after the constructor, from the clamped numCount and one
		/// caption per two images of the chosen list.
		/// </summary>
		private void GeneralForm_Load(object sender, System.EventArgs e)
		{
			if (typeForm == MyTypeForm.manageCall)
			{
				if (typeMakeCall == TypeMakeCall.can)
				{
					// Steps back a page at a time until numCount indexes an existing image; e.g.
					// numCount 36 on the 22-image service list drops to 24, then 12.
					while (imageManageCallYes.Images.Count <= numCount)
						numCount -= pageIconCnt;
					field = new FieldClass(numCount, imageManageCallYes, CreateTextList(imageManageCallYes.Images.Count / 2, "FmanageCallYes"), this);
				}
				else
				{
					while (imageManageCallNo.Images.Count <= numCount)
						numCount -= pageIconCnt;
					field = new FieldClass(numCount, imageManageCallNo, CreateTextList(imageManageCallNo.Images.Count / 2, "FmanageCallNo"), this);
				}
			}
			else if (typeForm == MyTypeForm.service)
			{
				while (imageService.Images.Count <= numCount)
					numCount -= pageIconCnt;
				field = new FieldClass(numCount, imageService, CreateTextList(imageService.Images.Count / 2, "Fservice"), this);
			}
			else
			{
				while (imagePersNumber.Images.Count <= numCount)
					numCount -= pageIconCnt;
				field = new FieldClass(numCount, imagePersNumber, CreateTextList(imagePersNumber.Images.Count / 2, "FpersNumber"), this);
			}

			// Only disables More, when no image lies past the current page, e.g. service at
			// numCount 12: 12 + 12 >= 22.
			if (typeForm == MyTypeForm.manageCall && numCount + pageIconCnt >= imageManageCallYes.Images.Count)
			{
				menuItem1.Enabled = false;
			}
			else if (typeForm == MyTypeForm.persNumber && numCount + pageIconCnt >= imagePersNumber.Images.Count)
			{
				menuItem1.Enabled = false;
			}
			else if (typeForm == MyTypeForm.service && numCount + pageIconCnt >= imageService.Images.Count)
			{
				menuItem1.Enabled = false;
			}
		}

		private void GeneralForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up)
			{
				field.Move(MoveType.up);
			}
			else if (e.KeyCode == Keys.Down)
			{
				field.Move(MoveType.down);
			}
			else if (e.KeyCode == Keys.Left)
			{
				field.Move(MoveType.left);
			}
			else if (e.KeyCode == Keys.Right)
			{
				field.Move(MoveType.rigth);
			}
			else if (e.KeyCode == Keys.Return)
			{
				// xy[0] is the column (0 or 1) and xy[1] the row; each table below maps a cell
				// position to an action, with the final else taking the last cell of the page.
				int[] xy = field.GetSelectPosition();

				if (typeForm == MyTypeForm.manageCall)
				{
					if (typeMakeCall == TypeMakeCall.can)
					{
						// numCount 0 selects the first-page table; any later page uses the second
						// table.
						if (numCount == 0)
						{
							if (xy[0] == 0 && xy[1] == 0)
							{
								form1.selectAction = SelectAction.checkBalance;
							}
							else if (xy[0] == 1 && xy[1] == 0)
							{
								form1.selectAction = SelectAction.addBalance;
							}
							else if (xy[0] == 0 && xy[1] == 1)
							{
								form1.selectAction = SelectAction.makeCall;
							}
							else if (xy[0] == 1 && xy[1] == 1)
							{
								form1.selectAction = SelectAction.costCall;
							}
							else if (xy[0] == 0 && xy[1] == 2)
							{
								form1.selectAction = SelectAction.techSuppCall;
							}
							else
							{
								form1.selectAction = SelectAction.info;
							}
						}
						else
						{
							if (xy[0] == 0 && xy[1] == 0)
							{
								form1.selectAction = SelectAction.changeEMail;
							}
							else
							{
								form1.selectAction = SelectAction.helpManage;
							}
						}
					}
					else
					{
						// This list holds 12 images, a single page, so no numCount test is made.
						if (xy[0] == 0 && xy[1] == 0)
						{
							form1.selectAction = SelectAction.checkBalance;
						}
						else if (xy[0] == 1 && xy[1] == 0)
						{
							form1.selectAction = SelectAction.addBalance;
						}
						else if (xy[0] == 0 && xy[1] == 1)
						{
							form1.selectAction = SelectAction.techSuppCall;
						}
						else if (xy[0] == 1 && xy[1] == 1)
						{
							form1.selectAction = SelectAction.info;
						}
						else if (xy[0] == 0 && xy[1] == 2)
						{
							form1.selectAction = SelectAction.changeEMail;
						}
						else
						{
							form1.selectAction = SelectAction.helpManage;
						}
					}
				}
				else if (typeForm == MyTypeForm.service)
				{
					// The service list has 22 images: the second page holds ten of them, the five
					// positions decoded below.
					if (numCount == 0)
					{
						if (xy[0] == 0 && xy[1] == 0)
						{
							form1.selectAction = SelectAction.sendSMS;
						}
						else if (xy[0] == 1 && xy[1] == 0)
						{
							form1.selectAction = SelectAction.reportToEMail;
						}
						else if (xy[0] == 0 && xy[1] == 1)
						{
							form1.selectAction = SelectAction.tuningGPRS;
						}
						else if (xy[0] == 1 && xy[1] == 1)
						{
							form1.selectAction = SelectAction.contactTransform;
						}
						else if (xy[0] == 0 && xy[1] == 2)
						{
							form1.selectAction = SelectAction.language;
						}
						else
						{
							form1.selectAction = SelectAction.helpService;
						}
					}
					else
					{
						if (xy[0] == 0 && xy[1] == 0)
						{
							form1.selectAction = SelectAction.logFile;
						}
						else if (xy[0] == 1 && xy[1] == 0)
						{
							form1.selectAction = SelectAction.registerHand;
						}
						else if (xy[0] == 0 && xy[1] == 1)
						{
							form1.selectAction = SelectAction.recoveryLoginPassw;
						}
						else if (xy[0] == 1 && xy[1] == 1)
						{
							form1.selectAction = SelectAction.aboutProgramm;
						}
						else
						{
							form1.selectAction = SelectAction.sendEMail;
						}
					}
				}
				else
				{
					if (numCount == 0)
					{
						if (xy[0] == 0 && xy[1] == 0)
						{
							form1.selectAction = SelectAction.pnCost;
						}
						else if (xy[0] == 1 && xy[1] == 0)
						{
							form1.selectAction = SelectAction.pnBuy;
						}
						else if (xy[0] == 0 && xy[1] == 1)
						{
							form1.selectAction = SelectAction.pnRefuse;
						}
						else if (xy[0] == 1 && xy[1] == 1)
						{
							form1.selectAction = SelectAction.pnList;
						}
						else if (xy[0] == 0 && xy[1] == 2)
						{
							form1.selectAction = SelectAction.pnRedirection;
						}
						else
						{
							form1.selectAction = SelectAction.pnCostRedirect;
						}
					}
					else
					{
						if (xy[0] == 0 && xy[1] == 0)
						{
							form1.selectAction = SelectAction.pnChangePlan;
						}
						else
						{
							form1.selectAction = SelectAction.pnHelp;
						}
					}
				}

				// Closing after selectAction is set lets the owner act on the choice; keys other
				// than arrows and Enter fall through without closing.
				Close();
			}
		}

		public void picBox_Click(object sender, System.EventArgs e)
		{
			PictureBox pb = (PictureBox)sender;
			int[] xy = new int[2];
			// The box name after its first character must be a decimal cell index; cell i sits in
			// column i % 2 and row i / 2, so a name ending in 5 gives (1, 2).
			int i = Convert.ToInt32(pb.Name.Substring(1));

			xy[0] = i % 2;
			xy[1] = i / 2;

			field.SetPictureType(xy[0], xy[1]);
			// DoEvents lets the new highlight paint before the synthetic Enter runs the selection
			// and closes the form.
			Application.DoEvents();
			GeneralForm_KeyDown(null, new KeyEventArgs(Keys.Return));
		}

		/// <summary>
		/// Only highlights the pressed cell; the Click handler makes the selection.
		/// </summary>
		public void picBox_MouseDown(object sender, MouseEventArgs e)
		{
			PictureBox pb = (PictureBox)sender;
			int[] xy = new int[2];
			int i = Convert.ToInt32(pb.Name.Substring(1));

			xy[0] = i % 2;
			xy[1] = i / 2;

			field.SetPictureType(xy[0], xy[1]);
		}

		private void SetEnabledMoreButton(ImageList imList)
		{
			// More is available only while images remain after this page; e.g. 16 images at
			// numCount 0 give 12 < 16, enabled, and at 12 give 24 >= 16, disabled.
			if (numCount + pageIconCnt >= imList.Images.Count)
			{
				menuItem1.Enabled = false;
			}
			else
			{
				menuItem1.Enabled = true;
			}
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			// Back on the first page closes without setting selectAction; otherwise it steps
			// numCount back one page and rebuilds the grid.
			if (numCount == 0) Close(); else
			{
				numCount -= pageIconCnt;

				if (typeForm == MyTypeForm.manageCall)
				{
					// The old grid is destroyed before a new FieldClass is built on the same form.
					field.Destroy();

					if (typeMakeCall == TypeMakeCall.can)
					{
						field = new FieldClass(numCount, imageManageCallYes, CreateTextList(imageManageCallYes.Images.Count / 2, "FmanageCallYes"), this);
						SetEnabledMoreButton(imageManageCallYes);
					}
					else
					{
						field = new FieldClass(numCount, imageManageCallNo, CreateTextList(imageManageCallNo.Images.Count / 2, "FmanageCallNo"), this);
						SetEnabledMoreButton(imageManageCallNo);
					}
				}
				else if (typeForm == MyTypeForm.persNumber)
				{
					field.Destroy();
					field = new FieldClass(numCount, imagePersNumber, CreateTextList(imagePersNumber.Images.Count / 2, "FpersNumber"), this);
					SetEnabledMoreButton(imagePersNumber);
				}
				else
				{
					field.Destroy();
					field = new FieldClass(numCount, imageService, CreateTextList(imageService.Images.Count / 2, "Fservice"), this);
					SetEnabledMoreButton(imageService);
				}
			}
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			// Advances only if the next page would start at an existing image, then rebuilds the
			// grid and rechecks More.
			if (typeForm == MyTypeForm.manageCall && numCount + pageIconCnt < imageManageCallYes.Images.Count)
			{
				numCount += pageIconCnt;
				field.Destroy();

				if (typeMakeCall == TypeMakeCall.can)
				{
					field = new FieldClass(numCount, imageManageCallYes, CreateTextList(imageManageCallYes.Images.Count / 2, "FmanageCallYes"), this);
					SetEnabledMoreButton(imageManageCallYes);
				}
				else
				{
					field = new FieldClass(numCount, imageManageCallNo, CreateTextList(imageManageCallNo.Images.Count / 2, "FmanageCallNo"), this);
					SetEnabledMoreButton(imageManageCallNo);
				}
			}
			else if (typeForm == MyTypeForm.persNumber && numCount + pageIconCnt < imagePersNumber.Images.Count)
			{
				numCount += pageIconCnt;
				field.Destroy();
				field = new FieldClass(numCount, imagePersNumber, CreateTextList(imagePersNumber.Images.Count / 2, "FpersNumber"), this);
				SetEnabledMoreButton(imagePersNumber);
			}
			else if (typeForm == MyTypeForm.service && numCount + pageIconCnt < imageService.Images.Count)
			{
				numCount += pageIconCnt;
				field.Destroy();
				field = new FieldClass(numCount, imageService, CreateTextList(imageService.Images.Count / 2, "Fservice"), this);
				SetEnabledMoreButton(imageService);
			}
		}

		private void GeneralForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Every key press is marked handled: digits do nothing, and any other character acts
			// like Back.
			e.Handled = true;

			if (e.KeyChar != '0' && e.KeyChar != '9' &&
				e.KeyChar != '8' && e.KeyChar != '7' &&
				e.KeyChar != '6' && e.KeyChar != '5' &&
				e.KeyChar != '4' && e.KeyChar != '3' &&
				e.KeyChar != '2' && e.KeyChar != '1')
				menuItem2_Click(null, null);
		}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MellaVio.GeneralForm));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.imagePersNumber = new System.Windows.Forms.ImageList();
			this.imageManageCallYes = new System.Windows.Forms.ImageList();
			this.imageService = new System.Windows.Forms.ImageList();
			this.imageManageCallNo = new System.Windows.Forms.ImageList();

			this.SuspendLayout();

			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);

			this.menuItem1.Text = "";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);

			this.menuItem2.Text = "";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);

			this.imagePersNumber.ImageSize = new System.Drawing.Size(40, 40);
			this.imagePersNumber.Images.Clear();
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource14"))));
			this.imagePersNumber.Images.Add(((System.Drawing.Image)(resources.GetObject("resource15"))));

			this.imageManageCallYes.ImageSize = new System.Drawing.Size(40, 40);
			this.imageManageCallYes.Images.Clear();
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource16"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource17"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource18"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource19"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource20"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource21"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource22"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource23"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource24"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource25"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource26"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource27"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource28"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource29"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource30"))));
			this.imageManageCallYes.Images.Add(((System.Drawing.Image)(resources.GetObject("resource31"))));

			this.imageService.ImageSize = new System.Drawing.Size(40, 40);
			this.imageService.Images.Clear();
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource32"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource33"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource34"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource35"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource36"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource37"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource38"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource39"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource40"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource41"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource42"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource43"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource44"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource45"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource46"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource47"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource48"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource49"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource50"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource51"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource52"))));
			this.imageService.Images.Add(((System.Drawing.Image)(resources.GetObject("resource53"))));

			this.imageManageCallNo.ImageSize = new System.Drawing.Size(40, 40);
			this.imageManageCallNo.Images.Clear();
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource54"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource55"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource56"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource57"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource58"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource59"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource60"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource61"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource62"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource63"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource64"))));
			this.imageManageCallNo.Images.Add(((System.Drawing.Image)(resources.GetObject("resource65"))));
			
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.Name = "GeneralForm";
			this.Text = "Belvonia";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.GeneralForm_KeyPress);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GeneralForm_KeyDown);
			this.Load += new System.EventHandler(this.GeneralForm_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
