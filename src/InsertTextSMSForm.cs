/*
 * Three Windows Mobile forms: one collects SMS recipients and message text and hands them back to
 * Form1, and two show help topics read from localized entries through funClass.GVFP.
 * InsertTextSMSForm checks the numbers with Form1.TruncateSendPhoneCall, offers to transliterate
 * Cyrillic text to Latin, limits plain text to 160 characters, and writes sendTextSMS and
 * sendNumbersSMS back to Form1 only when every check passes. HelpSectionForm builds one link per
 * help entry of a section, keyed as the section name followed by 0, 1, 2 and so on, each entry
 * holding a caption, a '#', then the body. Choosing a link opens HelpViewForm modally at that
 * index; it pages through the same entries and closes itself once a lookup returns nothing usable.
 * All three forms take Form1 and use its shared FunctionClass for strings and message boxes.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsMobile;
using Microsoft.WindowsMobile.Forms;

namespace MellaVio
{
    public class InsertTextSMSForm : Form
    {
        /// <summary>
        /// Owner form. Its sendTextSMS and sendNumbersSMS fields fill the inputs on open and
        /// receive the accepted values in menuItem1_Click.
        /// </summary>
        private Form1 form1;
        FunctionClass funClass;

        /// <summary>
        /// Localizes every caption through GVFP(section, key), restores the previous draft from
        /// form1, and sizes panel1 around the soft keyboard. InitializeComponent must run first
        /// because the rest of the constructor uses the controls it creates.
        /// </summary>
        public InsertTextSMSForm(Form1 f1)
        {
            InitializeComponent();
            //
            form1 = f1;
            funClass = form1.funClass;
            //
            numbersText.SetSize(numbersText.Size);
            // Space and plus are passed as extra allowed symbols, so several numbers in
            // international form can be typed separated by spaces.
            numbersText.SetAvalableSymbols(new char[] { ' ', '+' });
            numbersText.SetLabelText(funClass.GVFP("NumbertextBox", "labelInfo"));
            //
            Text = funClass.GVFP("InsertTextSMS", "caption");
            label1.Text = funClass.GVFP("InsertTextSMS", "label1");
            label2.Text = funClass.GVFP("InsertTextSMS", "insertInfo");
            label3.Text = funClass.GVFP("InsertTextSMS", "label3");
            menuItem2.Text = funClass.GVFP("All", "_menu");
            menuItem3.Text = funClass.GVFP("InsertTextSMS", "AddContact");
            menuItem4.Text = funClass.GVFP("All", "_cancel");
            smsText.Text = form1.sendTextSMS;
            numbersText.Text = form1.sendNumbersSMS;
            numbersText.Focus();
            //
            inPan = new Microsoft.WindowsCE.Forms.InputPanel();
            // Declared below the constructor. The handler is attached before Enabled is set, so
            // showing the keyboard resizes panel1.
            inPan.EnabledChanged += new EventHandler(inPan_EnabledChanged);
            inPan.Enabled = true;
            // The direct call sizes panel1 even when setting Enabled raised no change event
            // because the panel was already enabled.
            inPan_EnabledChanged(null, null);
        }

        Microsoft.WindowsCE.Forms.InputPanel inPan;

        /// <summary>
        /// Shrinks panel1 by the keyboard's height so the inputs stay above it; panel1 scrolls, so
        /// the controls it hides remain reachable.
        /// </summary>
        private void inPan_EnabledChanged(object sender, EventArgs args)
        {
            if (inPan.Enabled)
            {
                panel1.Height = this.Height - inPan.Bounds.Height;
            }
            else
            {
                panel1.Height = this.Height;
            }
        }

        /// <summary>
        /// OK handler. The steps run in a fixed order: empty-field checks, the number checks, the
        /// non-ASCII check, then the length check. Each failure shows a message, focuses the field
        /// concerned and returns with the form still open, so nothing reaches form1 until all
        /// checks pass.
        /// </summary>
        private void menuItem1_Click(object sender, EventArgs e)
        {
            if (numbersText.Text == "")
            {
                funClass.ViewMessage(funClass.GVFP("InsertTextSMS", "notNumbers"), TypeMess.info);
                numbersText.Focus();
                return;
            }

            if (smsText.Text == "")
            {
                funClass.ViewMessage(funClass.GVFP("InsertTextSMS", "notSMS"), TypeMess.info);
                smsText.Focus();
                return;
            }


            //
            string[] masNumbers;
            // Splitting on single spaces gives an entry for every gap, so doubled spaces yield
            // empty entries. Entries for which TruncateSendPhoneCall returns "" are not counted.
            masNumbers = numbersText.Text.Split(new char[] { ' ' });
            int CountNumbers = 0;
            for (int i = 0; i < masNumbers.Length; i++)
            {
                string newPhone = form1.TruncateSendPhoneCall(masNumbers[i]);
                if (newPhone != "")
                {
                    CountNumbers++;
                    // A normalized number of 10 characters raises the question, while one of 11
                    // passes. Answering No cancels the whole OK; answering Yes keeps checking the
                    // remaining entries.
                    if (newPhone.Length < 11)
                    {
                        if (funClass.ViewMessage(funClass.GVFP("InsertTextSMS", "errorShortNumbers"), TypeMess.quest) == DialogResult.No)
                        {
                            return;
                        }
                    }
                }
            }
            // Reached when every entry was empty after normalization, for example when the field
            // held only spaces.
            if (CountNumbers == 0)
            {
                funClass.ViewMessage(funClass.GVFP("InsertTextSMS", "notNumbersToSend"), TypeMess.info);
                numbersText.Focus();
                return;
            }

            String textSMS = smsText.Text;
            bool isRuText = false;
            for (int i = 0; i < textSMS.Length; i++)
            {
                char simbol = textSMS[i];
                // Any code point above 127 counts as non-ASCII, and the first one found ends the
                // scan.
                if (simbol > 127)
                {
                    isRuText = true;
                    break;
                }
            }
            if (isRuText)
            {
                if (funClass.ViewMessage(funClass.GVFP("InsertTextSMS", "isConvert"), TypeMess.quest) == DialogResult.Yes)
                {
                    // After transliteration, characters still above 127 are dropped, such as
                    // uppercase hard and soft signs, which RussianToLatin leaves as they are.
                    textSMS = RussianToLatin(textSMS);
                    smsText.Text = "";
                    for (int i = 0; i < textSMS.Length; i++)
                    {
                        char simbol = textSMS[i];
                        if (simbol <= 127)
                        {
                            smsText.Text += textSMS[i];
                        }
                    }
                    funClass.ViewMessage(funClass.GVFP("InsertTextSMS", "isConvertOk"), TypeMess.info);
                    smsText.Focus();
                    // The form stays open after conversion so the user can review the Latin text.
                    // The next OK then runs every check again, including the 160-character limit,
                    // which this branch skips.
                    return;
                }
                else
                {
                    funClass.ViewMessage(funClass.GVFP("InsertTextSMS", "isConvertNo"), TypeMess.warning);
                    smsText.Focus();
                    return;
                }
            }
            else
            {
                // The 160-character limit is applied only to text that is entirely ASCII. Text
                // containing Cyrillic never gets this far.
                if (textSMS.Length > 160)
                {
                    funClass.ViewMessage(funClass.GVFP("InsertTextSMS", "VeryLongSMS"), TypeMess.warning);
                    smsText.Focus();
                    return;
                }
            }

            // Only this success path writes back to form1; every other exit leaves its draft
            // fields unchanged.
            form1.sendTextSMS = textSMS;
            form1.sendNumbersSMS = numbersText.Text;
            Close();
        }

        /// <summary>
        /// Also wired to the cancel item menuItem4. It closes without writing to form1.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void menuItem3_Click(object sender, EventArgs e)
        {
            // The contact dialog can change the soft keyboard's state, so the previous value is
            // saved here and restored at the end, even after an exception.
            bool isEn = inPan.Enabled;
            try
            {
                ChooseContactDialog dialog = new ChooseContactDialog();
                dialog.HideNew = true;
                // With ChooseContactOnly false and the mobile number required, the dialog returns
                // a chosen property value instead of a whole contact.
                dialog.ChooseContactOnly = false;
                dialog.RequiredProperties = new Microsoft.WindowsMobile.PocketOutlook.ContactProperty[]
                {
                    Microsoft.WindowsMobile.PocketOutlook.ContactProperty.MobileTelephoneNumber
                };
                dialog.ShowDialog();
                // Adds a space separator only when numbers are already present, keeping the
                // space-separated format that menuItem1_Click splits on.
                if (numbersText.Text != "")
                {
                    numbersText.Text += " ";
                }
                numbersText.Text += dialog.SelectedPropertyValue;
                numbersText.Focus();
                numbersText.CursorPosition = numbersText.Text.Length;
            }
            catch
            {
            }

            // Any exception from the dialog is caught and ignored, leaving whatever text was
            // already set, and the keyboard state is still restored.
            inPan.Enabled = isEn;
        }

        private string RussianToLatin(string text)
        {
            string newRezult = "";
            foreach (char simbol in text)
            {
                switch (simbol)
                {
                    case 'а': newRezult += 'a'; continue;
                    case 'б': newRezult += 'b'; continue;
                    case 'в': newRezult += 'v'; continue;
                    case 'г': newRezult += 'g'; continue;
                    case 'д': newRezult += 'd'; continue;
                    case 'е': newRezult += 'e'; continue;
                    case 'ё': newRezult += 'e'; continue;
                    case 'ж': newRezult += "zh"; continue;
                    case 'з': newRezult += 'z'; continue;
                    case 'и': newRezult += 'i'; continue;
                    case 'й': newRezult += 'y'; continue;
                    case 'к': newRezult += 'k'; continue;
                    case 'л': newRezult += 'l'; continue;
                    case 'м': newRezult += 'm'; continue;
                    case 'н': newRezult += 'n'; continue;
                    case 'о': newRezult += 'o'; continue;
                    case 'п': newRezult += 'p'; continue;
                    case 'р': newRezult += 'r'; continue;
                    case 'с': newRezult += 's'; continue;
                    case 'т': newRezult += 't'; continue;
                    case 'у': newRezult += 'u'; continue;
                    case 'ф': newRezult += 'f'; continue;
                    case 'х': newRezult += 'h'; continue;
                    case 'ц': newRezult += 'c'; continue;
                    case 'ч': newRezult += "ch"; continue;
                    case 'ш': newRezult += "sh"; continue;
                    case 'щ': newRezult += "csh"; continue;
                    // The lowercase hard and soft signs map to a double quote and an apostrophe.
                    // Their uppercase forms have no case here and fall through unchanged.
                    case 'ъ': newRezult += '"'; continue;
                    case 'ы': newRezult += 'y'; continue;
                    case 'ь': newRezult += '\''; continue;
                    case 'э': newRezult += 'e'; continue;
                    case 'ю': newRezult += "yu"; continue;
                    case 'я': newRezult += "ya"; continue;
                    case 'А': newRezult += 'A'; continue;
                    case 'Б': newRezult += 'B'; continue;
                    case 'В': newRezult += 'V'; continue;
                    case 'Г': newRezult += 'G'; continue;
                    case 'Д': newRezult += 'D'; continue;
                    case 'Ё': newRezult += 'E'; continue;
                    case 'Е': newRezult += 'E'; continue;
                    case 'Ж': newRezult += "Zh"; continue;
                    case 'З': newRezult += 'Z'; continue;
                    case 'И': newRezult += 'I'; continue;
                    case 'Й': newRezult += 'Y'; continue;
                    case 'К': newRezult += 'K'; continue;
                    case 'Л': newRezult += 'L'; continue;
                    case 'М': newRezult += 'M'; continue;
                    case 'Н': newRezult += 'N'; continue;
                    case 'О': newRezult += 'O'; continue;
                    case 'П': newRezult += 'P'; continue;
                    case 'Р': newRezult += 'R'; continue;
                    case 'С': newRezult += 'S'; continue;
                    case 'Т': newRezult += 'T'; continue;
                    case 'У': newRezult += 'U'; continue;
                    case 'Ф': newRezult += 'F'; continue;
                    case 'Х': newRezult += 'H'; continue;
                    case 'Ц': newRezult += 'C'; continue;
                    case 'Ч': newRezult += "Ch"; continue;
                    case 'Ш': newRezult += "Sh"; continue;
                    case 'Щ': newRezult += "Csh"; continue;
                    case 'Ы': newRezult += 'Y'; continue;
                    case 'Э': newRezult += 'E'; continue;
                    case 'Ю': newRezult += "Yu"; continue;
                    case 'Я': newRezult += "Ya"; continue;
                }
                // Reached only for characters with no case above, such as digits, punctuation and
                // Latin letters.
                newRezult += simbol;
            }
            return newRezult;
        }

        /// <summary>
        /// Hides the soft keyboard on close so it does not stay up over the next form.
        /// </summary>
        private void InsertTextSMSForm_Closed(object sender, EventArgs e)
        {
            inPan.Enabled = false;
        }

        //--------- Windows Form Designer generated code ---------------------

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox smsText;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelCaption;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private NumberTextBoxControl numbersText;
        /// <summary>
        /// Holds every input control. Its height tracks the keyboard in inPan_EnabledChanged, and
        /// AutoScroll keeps the hidden controls reachable.
        /// </summary>
        private System.Windows.Forms.Panel panel1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.smsText = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelCaption = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.numbersText = new NumberTextBoxControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // smsText
            // 
            this.smsText.Location = new System.Drawing.Point(10, 136);
            this.smsText.Multiline = true;
            this.smsText.Name = "smsText";
            this.smsText.Size = new System.Drawing.Size(211, 79);
            this.smsText.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(6, 115);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(215, 18);
            this.label1.Text = "Введите текст SMS";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label2.Location = new System.Drawing.Point(54, 218);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(167, 40);
            this.label2.Text = "Сообщение может содержать только латинские символы";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCaption
            // 
            this.labelCaption.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.labelCaption.Location = new System.Drawing.Point(3, 0);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(218, 20);
            this.labelCaption.Text = "Отправка sms-сообщения";
            this.labelCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label3.Location = new System.Drawing.Point(6, 33);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(215, 18);
            this.label3.Text = "Номера телефонов через пробел";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "OK";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.MenuItems.Add(this.menuItem3);
            this.menuItem2.MenuItems.Add(this.menuItem4);
            this.menuItem2.Text = "Меню";
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "Добавить контакт";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Отмена";
            this.menuItem4.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // numbersText
            // 
            this.numbersText.Location = new System.Drawing.Point(10, 54);
            this.numbersText.Name = "numbersText";
            this.numbersText.Size = new System.Drawing.Size(211, 40);
            this.numbersText.TabIndex = 6;
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.labelCaption);
            this.panel1.Controls.Add(this.numbersText);
            this.panel1.Controls.Add(this.smsText);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 268);
            // 
            // InsertTextSMSForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.panel1);
            this.Menu = this.mainMenu1;
            this.Name = "InsertTextSMSForm";
            this.Text = "Belvonia";
            this.Closed += new System.EventHandler(this.InsertTextSMSForm_Closed);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

    }



    /// <summary>
    /// Lists the topics of one help section as focusable links and opens the selected topic in
    /// HelpViewForm.
    /// </summary>
    public class HelpSectionForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// One link per topic. A link's index is encoded in its Name as "link" plus the index and
        /// read back in linkLabel_Click.
        /// </summary>
        private System.Windows.Forms.LinkLabel[] links;
        private System.Windows.Forms.Label labelCaption;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private Form1 form1;
        FunctionClass funClass;
        private PageName section;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.labelCaption = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // labelCaption
            // 
            this.labelCaption.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelCaption.Location = new System.Drawing.Point(3, 0);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(234, 20);
            this.labelCaption.Text = "-";
            this.labelCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // HelpSectionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.labelCaption);
            this.Menu = this.mainMenu1;
            this.Name = "HelpSectionForm";
            this.Text = "Belvonia";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The caption comes from the section's own key. The links are built at runtime because
        /// their number depends on how many help entries exist.
        /// </summary>
        public HelpSectionForm(Form1 f1, PageName sec)
        {
            InitializeComponent();
            form1 = f1;
            funClass = form1.funClass;
            section = sec;
            labelCaption.Text = funClass.GVFP("Help", section.ToString());
            menuItem1.Text = funClass.GVFP("All", "_close");
            menuItem2.Text = funClass.GVFP("All", "_select");
            //
            int count = 0;
            string str = "";
            // Counts topics by probing keys 1, 2, ... until a lookup is empty or lacks '#'; key 0
            // is not probed. With entries 0, 1 and 2 present, probing stops at 3, so count is 3.
            do
            {
                count++;
                str = funClass.GVFP("Help", section + count.ToString());
            }
            while (str != "" && str.IndexOf('#') != -1);
            //
            links = new System.Windows.Forms.LinkLabel[count];
            for (int i = 0; i < count; i++)
            {
                links[i] = new System.Windows.Forms.LinkLabel();
                // An entry's text reads "caption#body", and the link shows only the caption before
                // '#'.
                str = funClass.GVFP("Help", section.ToString() + i.ToString());
                if (str.Length > 10)
                {
                    links[i].Text = str.Substring(0, str.IndexOf('#'));
                }
                links[i].Visible = true;
                // Rows are 26 pixels apart starting at y=25, just below the 20-pixel caption: link
                // 0 sits at 25 and link 1 at 51.
                links[i].Location = new System.Drawing.Point(5, i * 26 + 25);
                links[i].Size = new System.Drawing.Size(this.Width - 10, 24);
                System.Drawing.Font txtFont = new System.Drawing.Font("Tahoma", 10, System.Drawing.FontStyle.Underline);
                links[i].Font = txtFont;
                links[i].Name = "link" + i.ToString();
                links[i].TextAlign = System.Drawing.ContentAlignment.TopLeft;
                links[i].Click += new System.EventHandler(this.linkLabel_Click);
                links[i].GotFocus += new System.EventHandler(this.linkLabel_GotFocus);
                links[i].Parent = this;
            }
        }

        private void linkLabel_Click(object sender, System.EventArgs e)
        {
            LinkLabel curLikLabel = (LinkLabel)sender;
            int selectLink = 0;
            if (curLikLabel.Name.Length > 4)
            {
                // Recovers the index from the name, for example "link3" gives 3; a name of four
                // characters or fewer falls back to 0.
                selectLink = Convert.ToInt32(curLikLabel.Name.Substring(4));
            }
            links[selectLink].Focus();
            // Focuses the link and repaints the highlight before the modal help view blocks this
            // form.
            linkLabel_GotFocus(null, null);
            HelpViewForm hvf = new HelpViewForm(form1, this.section, selectLink);
            hvf.ShowDialog();
        }

        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Highlights the focused link and resets all others to white. DoEvents lets the colour
        /// change paint immediately.
        /// </summary>
        private void linkLabel_GotFocus(object sender, EventArgs e)
        {
            for (int i = 0; i < links.Length; i++)
            {
                if (links[i].Focused)
                {
                    links[i].BackColor = System.Drawing.Color.LemonChiffon;
                }
                else
                {
                    links[i].BackColor = System.Drawing.Color.White;
                }
            }
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// The select soft key opens the topic of whichever link has focus. If no link has focus,
        /// nothing opens.
        /// </summary>
        private void menuItem2_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < links.Length; i++)
            {
                if (links[i].Focused)
                {
                    HelpViewForm hvf = new HelpViewForm(form1, this.section, i);
                    hvf.ShowDialog();
                }
            }
        }



    }









    /// <summary>
    /// Shows one help topic and pages through its section with the soft keys or the Left and Right
    /// arrows, closing once a page's lookup returns nothing usable.
    /// </summary>
    public class HelpViewForm : System.Windows.Forms.Form
    {
        private Form1 form1;
        FunctionClass funClass;
        private PageName section;
        /// <summary>
        /// Index of the shown topic. It is changed only by the two menu handlers, each of which
        /// then calls SetLabel.
        /// </summary>
        private int page;

        public HelpViewForm(Form1 f1, PageName sec, int n)
        {
            InitializeComponent();
            //
            form1 = f1;
            funClass = form1.funClass;
            //
            page = n;
            section = sec;
            SetLabel();
            //

        }

        /// <summary>
        /// Loads the topic at the current page, sizes the body label to its estimated text height,
        /// relabels the soft keys and scrolls back to the top.
        /// </summary>
        private void SetLabel()
        {
            string str = funClass.GVFP("Help", section.ToString() + page.ToString());
            // This is also how paging ends: when stepping before the first page or past the last
            // produces a key whose lookup is empty or lacks '#', the form closes.
            if (str == "" || str.IndexOf('#') == -1)
            {
                Close();
                return;
            }
            if (str.Length > 10)
            {
                labelCaption.Text = str.Substring(0, str.IndexOf('#'));
            }
            if (str.Length > 10)
            {
                // The body is everything after the first '#'; any later '#' stays in the text.
                label1.Text = str.Substring(str.IndexOf('#') + 1, str.Length - str.IndexOf('#') - 1);
            }
            //
            int CountNum = 0;
            // Counts "\r\n" pairs, with each search resuming just past the previous match.
            for (int i = 0; label1.Text.IndexOf("\r\n", i) != -1; i = label1.Text.IndexOf("\r\n", i) + 2)
            {
                CountNum++;
            }
            //
            double lenEnter = label1.Text.Length;
            // Estimates about 27 characters per line, adds half a line per line break plus one
            // spare line, and allows 16 pixels per line. For example, 270 characters with 4 breaks
            // give 10 + 2 + 1 = 13 lines, which is 208 pixels.
            int lab1height = Convert.ToInt32(lenEnter / 27 + Convert.ToDouble(CountNum) / 2 + 1);
            label1.Size = new System.Drawing.Size(this.Size.Width - 20, lab1height * 16);
            //
            str = funClass.GVFP("Help", section.ToString() + System.Convert.ToString(page + 1));
            if (page > 0)
            {
                menuItem1.Text = funClass.GVFP("Help", "Previous");
            }
            else
            {
                menuItem1.Text = "OK";
            }
            // On the last page the right key reads "OK". Pressing it still increments page, and
            // the failed lookup in SetLabel closes the form.
            if (str == "")
            {
                menuItem2.Text = "OK";
            }
            else
            {
                menuItem2.Text = funClass.GVFP("Help", "Next");
            }
            //
            this.AutoScrollPosition = new System.Drawing.Point(-this.AutoScrollPosition.X,0);
        }

        /// <summary>
        /// On page 0 this button is labelled "OK": decrementing to -1 makes SetLabel's lookup fail
        /// and close the form.
        /// </summary>
        private void menuItem1_Click(object sender, System.EventArgs e)
        {
            page--;
            SetLabel();
        }

        private void menuItem2_Click(object sender, System.EventArgs e)
        {
            page++;
            SetLabel();
        }

        #region Scrollbar Action Handling

        /// <summary>
        /// Pages with Left/Right and scrolls the form with Up/Down
        /// </summary>
        private void HelpViewForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            //Previous page
            if (e.KeyCode == Keys.Left)
            {
                menuItem1_Click(null, null);
            }
            //Next page
            if (e.KeyCode == Keys.Right)
            {
                menuItem2_Click(null, null);
            }
            //Scroll Up
            if (e.KeyCode == Keys.Up)
            {
                // KeyPreview is set in InitializeComponent, so arrow keys reach this handler
                // first. Up and Down scroll 50 pixels, using the same negation as in SetLabel.
                this.AutoScrollPosition = new System.Drawing.Point(-this.AutoScrollPosition.X,
                                                                   (-this.AutoScrollPosition.Y) - 50);
            }
            //Scroll Down
            if (e.KeyCode == Keys.Down)
            {
                this.AutoScrollPosition = new System.Drawing.Point(-this.AutoScrollPosition.X,
                                                                   (-this.AutoScrollPosition.Y) + 50);
            }
        }

        #endregion

        //--------- Windows Form Designer generated code ---------------------

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelCaption;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.labelCaption = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            this.label1.Location = new System.Drawing.Point(3, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(234, 120);
            // 
            // labelCaption
            // 
            this.labelCaption.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.labelCaption.Location = new System.Drawing.Point(3, 0);
            this.labelCaption.Name = "labelCaption";
            this.labelCaption.Size = new System.Drawing.Size(234, 20);
            this.labelCaption.Text = "-";
            this.labelCaption.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // HelpViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.labelCaption);
            this.Controls.Add(this.label1);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "HelpViewForm";
            this.Text = "Belvonia";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HelpViewForm_KeyDown);
            this.ResumeLayout(false);


        }
    }
}
