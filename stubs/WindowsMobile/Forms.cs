// Stand-in for the Windows Mobile forms API: ChooseContactDialog, a small list of the phone's contacts.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.PocketOutlook;

namespace Microsoft.WindowsMobile.Forms
{
	public class ChooseContactDialog
	{
		public ChooseContactDialog()
		{
			RequiredProperties = new ContactProperty[0];
			SelectedPropertyValue = "";
		}

		// No "new contact" entry is offered here, and a value is always picked with the contact.
		public bool HideNew { get; set; }
		public bool ChooseContactOnly { get; set; }
		public ContactProperty[] RequiredProperties { get; set; }
		public string SelectedPropertyValue { get; private set; }

		// Lists the contacts that have every required property as "FileAs: value".
		public DialogResult ShowDialog()
		{
			SelectedPropertyValue = "";
			ContactProperty[] required = RequiredProperties ?? new ContactProperty[0];
			List<string> values = new List<string>();

			// ShowDialog builds its own fixed-size WinForms list from the OutlookSession contacts,
			// where the Windows Mobile dialog opens the device's built-in contact chooser.
			using (Form form = new Form())
			using (OutlookSession session = new OutlookSession())
			{
				form.Text = "Contacts";
				form.ClientSize = new Size(240, 268);
				form.StartPosition = FormStartPosition.CenterScreen;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MinimizeBox = form.MaximizeBox = false;

				ListBox list = new ListBox();
				list.Dock = DockStyle.Fill;
				foreach (Contact c in session.Contacts.Items)
				{
					bool ok = true;
					foreach (ContactProperty p in required)
						if (c.Get(p) == "")
							ok = false;
					if (!ok)
						continue;
					string value = required.Length > 0 ? c.Get(required[0]) : "";
					values.Add(value);
					list.Items.Add(value == "" ? c.FileAs : c.FileAs + ": " + value);
				}
				if (list.Items.Count > 0)
					list.SelectedIndex = 0;

				Button okButton = new Button();
				okButton.Text = "OK";
				okButton.DialogResult = DialogResult.OK;
				okButton.Enabled = list.Items.Count > 0;
				okButton.SetBounds(40, 4, 75, 24);
				Button cancelButton = new Button();
				cancelButton.Text = "Cancel";
				cancelButton.DialogResult = DialogResult.Cancel;
				cancelButton.SetBounds(125, 4, 75, 24);
				Panel buttons = new Panel();
				buttons.Dock = DockStyle.Bottom;
				buttons.Height = 32;
				buttons.Controls.Add(okButton);
				buttons.Controls.Add(cancelButton);

				list.DoubleClick += delegate
				{
					if (list.SelectedIndex >= 0)
						form.DialogResult = DialogResult.OK;
				};
				form.Controls.Add(list);
				form.Controls.Add(buttons);
				form.AcceptButton = okButton;
				form.CancelButton = cancelButton;

				DialogResult result = form.ShowDialog();
				if (result == DialogResult.OK && list.SelectedIndex >= 0)
					SelectedPropertyValue = values[list.SelectedIndex];
				else
					result = DialogResult.Cancel;
				return result;
			}
		}
	}
}
