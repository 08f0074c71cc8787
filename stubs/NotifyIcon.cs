// Stand-in for EvveRix.NotifyIcon, the device's tray icon: handed on to
// System.Windows.Forms.NotifyIcon.
using System;
using System.Drawing;

namespace EvveRix.NotifyIcon
{
	public class NotifyIcon
	{
		private System.Windows.Forms.NotifyIcon myIcon = new System.Windows.Forms.NotifyIcon();

		public event EventHandler Click
		{
			add { myIcon.Click += value; }
			remove { myIcon.Click -= value; }
		}

		public void Add()
		{
			myIcon.Icon = SystemIcons.Application;
			myIcon.Visible = true;
		}

		public void Remove()
		{
			myIcon.Visible = false;
		}
	}
}
