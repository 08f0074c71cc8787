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
	}
}
