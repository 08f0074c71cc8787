using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;
using Xunit;

namespace mStayConnected.Tests
{
	/// <summary>
	/// One test for each job of the program, through frmMain as Main makes it.
	/// </summary>
	public class JobTests : Harness
	{
		[Fact]
		public void LoadReadsTheStoredSettings()
		{
			Store("CheckEvery", "\u001e");
			Store("NoDial", "\u0001");
			Store("PingURL", "http://localhost/ping");
			frmMain myForm = Open();
			Assert.Equal(30m, Get<NumericUpDown>(myForm, "numCheckEvery").Value);
			Assert.Equal(30000, Get<Timer>(myForm, "Timer").Interval);
			Assert.False(Get<CheckBox>(myForm, "chkDialIfNotConnected").Checked);
			Assert.Equal("http://localhost/ping", Get<TextBox>(myForm, "txtPingURL").Text);
		}

		[Theory]
		[InlineData("mnuToolsExit", 0, true)]
		[InlineData("mnuToolsExit", 1, true)]
		[InlineData("close box", 0, false)]
		[InlineData("close box", 1, true)]
		public void ExitAndCloseEndTheProgram(string stHow, int inAllowClose, bool boEnds)
		{
			Store("AllowClose", Convert.ToString(Convert.ToChar(inAllowClose)));
			frmMain myForm = new frmMain("");
			bool boOpen = false;
			bool boHung = false;
			Timer myWatchdog = new Timer();
			myWatchdog.Interval = 20000;
			myWatchdog.Tick += delegate { myWatchdog.Stop(); boHung = true; myForm.Dispose(); };
			myForm.Load += delegate
			{
				myWatchdog.Start();
				myForm.BeginInvoke((MethodInvoker)delegate
				{
					if (stHow == "close box") myForm.Close(); else Get<MenuItem>(myForm, stHow).PerformClick();
					boOpen = !myForm.IsDisposed && myForm.Visible;
					// A window that stays open is ended by Tools > Exit.
					if (boOpen) Get<MenuItem>(myForm, "mnuToolsExit").PerformClick();
				});
			};
			Application.Run(myForm);
			myWatchdog.Dispose();
			Assert.False(boHung);
			Assert.Equal(!boEnds, boOpen);
		}
	}
}
