/*
 * Wraps a TextBox and a caption Label in one control. It filters keystrokes and passes on the
 * inner box's text, cursor position, focus and change notifications. SetSize lays out both
 * children, and the KeyPress handler rejects characters outside the allowed set.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MellaVio
{
	/// <summary>
	/// A box for phone numbers: it takes digits and the symbols allowed by SetAvalableSymbols,
	/// with a small info label above it, and raises TextChange on every change.
	/// </summary>
	public class NumberTextBoxControl : UserControl
	{
		public delegate void TextChangeDelegate();
		public event TextChangeDelegate TextChange;

		private TextBox textBox;
		private Label labelInfo;
		/// <summary>
		/// Starts as an empty array rather than null so the key filter works before
		/// SetAvalableSymbols is called. Passing null later makes Array.IndexOf throw on the next
		/// key that is neither a digit nor a control character.
		/// </summary>
		private char[] avalableSymbols = new char[0];

		public NumberTextBoxControl()
		{
			labelInfo = new Label();
			labelInfo.Font = new Font("Tahoma", 8F, FontStyle.Regular);
			textBox = new TextBox();
			textBox.Font = new Font("Tahoma", 10F, FontStyle.Regular);
			textBox.KeyPress += new KeyPressEventHandler(textBox_KeyPress);
			textBox.TextChanged += new EventHandler(textBox_TextChanged);
			Controls.Add(labelInfo);
			Controls.Add(textBox);
			SetSize(new Size(150, 40));
		}

		public override string Text
		{
			get { return textBox.Text; }
			set { textBox.Text = value; }
		}

		public int CursorPosition
		{
			get { return textBox.SelectionStart; }
			set { textBox.SelectionStart = value; }
		}

		public void SetLabelText(string text)
		{
			labelInfo.Text = text;
		}

		public void SetSize(Size size)
		{
			// The label takes the top 14 pixels and the box fills the rest from y 15, so at the
			// default 150 by 40 the box is 150 by 25.
			Size = size;
			labelInfo.Location = new Point(0, 0);
			labelInfo.Size = new Size(size.Width, 14);
			textBox.Location = new Point(0, 15);
			textBox.Size = new Size(size.Width, size.Height - 15);
		}

		public void SetAvalableSymbols(char[] symbols)
		{
			avalableSymbols = symbols;
		}

		public new bool Focus()
		{
			return textBox.Focus();
		}

		private void textBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Control characters pass so Backspace still deletes; setting Handled drops the key.
			if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar) && Array.IndexOf(avalableSymbols, e.KeyChar) == -1)
				e.Handled = true;
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			if (TextChange != null) TextChange();
		}
	}
}
