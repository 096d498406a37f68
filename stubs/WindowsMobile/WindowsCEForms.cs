// Stand-in for the Windows CE forms API: InputPanel, the soft keyboard (there is none here).
using System;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		bool enabled;

		public bool Enabled
		{
			get { return enabled; }
			set
			{
				if (enabled == value)
					return;
				enabled = value;
				EventHandler h = EnabledChanged;
				if (h != null)
					h(this, EventArgs.Empty);
			}
		}

		// No soft keyboard takes room on this screen.
		public Rectangle Bounds
		{
			get { return Rectangle.Empty; }
		}

		public event EventHandler EnabledChanged;
	}
}
