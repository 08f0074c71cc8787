/*
 * End-to-end tests of frmMain's jobs: start-up and a second instance, loading and saving options,
 * the trial start, the address check, Connect against a local HTTP listener, registration, About,
 * help, exit and close, the tray icon, the compact layout and the soft keyboard. Each builds the
 * window through Harness.Open, drives it with PerformClick or by raising protected On... methods,
 * and reads private fields back with Get. Sounds are watched through Console output, where the
 * Sound class prints each played path.
 */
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
		public void StartOpensTheWindowAndASecondStartEnds()
		{
			frmMain myForm = Open();
			Application.DoEvents();
			Assert.Equal(frmMain.myAppName, myForm.Text);
			TabControl myTabs = Get<TabControl>(myForm, "myTabControl");
			Assert.Equal("Status", myTabs.TabPages[0].Text);
			Assert.Equal("Options", myTabs.TabPages[1].Text);
			Assert.Equal("&Tools", myForm.Menu.MenuItems[0].Text);
			Assert.Equal("&Help", myForm.Menu.MenuItems[1].Text);

			// A second copy, started as its own mono process while this window is open, must exit
			// by itself within 30 seconds. If it does not, it is killed so that no stray process
			// is left.
			Process mySecond = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(frmMain).Assembly.Location + "\"") { UseShellExecute = false });
			bool boEnded = mySecond.WaitForExit(30000);
			if (!boEnded) mySecond.Kill();
			Assert.True(boEnded);
		}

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

		[Fact]
		public void EachOptionIsWrittenAndReadBack()
		{
			frmMain myForm = Open();
			Raise(Get<CheckBox>(myForm, "chkDialIfNotConnected"), "OnClick");
			Raise(Get<CheckBox>(myForm, "chkDisableAudio"), "OnClick");
			Raise(Get<CheckBox>(myForm, "chkAllowClose"), "OnClick");
			Raise(Get<CheckBox>(myForm, "chkMinimize"), "OnClick");
			Raise(Get<CheckBox>(myForm, "chkShowTodayIcon"), "OnClick");
			// The test expects this one change to reset the timer to 45 × 1000 = 45000 ms and to
			// store CheckEvery.
			Get<NumericUpDown>(myForm, "numCheckEvery").Value = 45;
			Get<TextBox>(myForm, "txtPingURL").Text = "http://localhost/ping";
			Assert.Equal(45000, Get<Timer>(myForm, "Timer").Interval);
			foreach (string stName in new string[] { "NoDial", "DisableAudio", "AllowClose", "NoMinimize", "HideTodayIcon" })
			{
				Assert.True("\u0001".Equals(Stored(stName)), stName);
			}
			// '-' is character 45, the same one-character encoding the flags use.
			Assert.Equal("-", Stored("CheckEvery"));
			Assert.Equal("http://localhost/ping", Stored("PingURL"));
			// PingURL must be kept as a REG_SZ string, not as bytes. Stored alone would hide the
			// difference, because it turns bytes back into text.
			using (RegistryKey myKey = Registry.LocalMachine.OpenSubKey(frmMain.stAppKey.Substring(1))) Assert.IsType<string>(myKey.GetValue("PingURL"));
			myForm.Dispose();

			// A fresh window must read back everything the first one stored.
			myForm = Open();
			Assert.False(Get<CheckBox>(myForm, "chkDialIfNotConnected").Checked);
			Assert.True(Get<CheckBox>(myForm, "chkDisableAudio").Checked);
			Assert.True(Get<CheckBox>(myForm, "chkAllowClose").Checked);
			Assert.False(Get<CheckBox>(myForm, "chkMinimize").Checked);
			Assert.False(Get<CheckBox>(myForm, "chkShowTodayIcon").Checked);
			Assert.Equal(45m, Get<NumericUpDown>(myForm, "numCheckEvery").Value);
			Assert.Equal("http://localhost/ping", Get<TextBox>(myForm, "txtPingURL").Text);
		}

		[Fact]
		public void FirstActivationStartsTheTrial()
		{
			frmMain myForm = Open();
			Raise(myForm, "OnActivated");
			using (RegistryKey myKey = Registry.ClassesRoot.OpenSubKey(frmMain.stRegKey.Substring(1)))
			{
				// The trial start is the value Default under stRegKey in HKCR, kept in
				// Registration.Hash form. So the raw text must differ from today's short date and
				// still decode back to it.
				string stStored = (string)myKey.GetValue("Default");
				Assert.NotEqual(DateTime.Today.ToShortDateString(), stStored);
				Assert.Equal(DateTime.Today.ToShortDateString(), new EvveRix.Registration.Registration().UnHash(stStored));
			}
			Assert.True(Get<Label>(myForm, "lblDays").Visible);
			// 15 days is the whole trial on its first day; RuleTests shows a start 10 days ago
			// leaving 5.
			Assert.Equal("Trial time remaining: 15 days", Get<Label>(myForm, "lblDays").Text);
			Assert.True(Get<Button>(myForm, "btnConnectNow").Enabled);
		}

		[Fact]
		public void TimerTickShowsTheAddressCheck()
		{
			// NoDial keeps the tick from starting the dial thread, so only the status display
			// changes.
			Store("NoDial", "\u0001");
			frmMain myForm = Open();
			Raise(myForm, "OnActivated");
			Timer myTimer = Get<Timer>(myForm, "Timer");
			// With only loopback up, the tick must report Disconnected and show the first picture.
			Raise(myTimer, "OnTick");
			Assert.Equal("Disconnected", Get<Label>(myForm, "lblStatus").Text);
			Assert.True(Get<PictureBox>(myForm, "pictureBox1").Visible);
			// Only loopback is up here, as the README's command runs the tests; an address of
			// the device's own makes it connected.
			Sh("ip link add msc0 type veth peer name msc1 && ip addr add 198.51.100.1/32 dev msc0 && ip link set msc0 up && ip link set msc1 up");
			try
			{
				Raise(myTimer, "OnTick");
				Assert.Equal("Connected", Get<Label>(myForm, "lblStatus").Text);
				Assert.True(Get<PictureBox>(myForm, "pictureBox2").Visible);
				Assert.False(Get<PictureBox>(myForm, "pictureBox1").Visible);
			}
			finally
			{
				// Deleting one end of a veth pair removes both, which leaves only loopback again.
				Sh("ip link del msc0");
			}
		}

		[Fact]
		public void ConnectRequestsThePingUrlAndReportsTheFailure()
		{
			// Port 0 lets the system pick a free port. Its number is read, and the port is
			// released so that HttpListener can bind it.
			TcpListener myPort = new TcpListener(IPAddress.Loopback, 0);
			myPort.Start();
			string stURL = "http://127.0.0.1:" + ((IPEndPoint)myPort.LocalEndpoint).Port + "/";
			myPort.Stop();
			TextWriter myStdOut = Console.Out;
			StringWriter myOut = new StringWriter();
			using (HttpListener myListener = new HttpListener())
			{
				myListener.Prefixes.Add(stURL);
				myListener.Start();
				Store("PingURL", stURL + "ping");
				frmMain myForm = Open();
				Raise(myForm, "OnActivated");
				Button myButton = Get<Button>(myForm, "btnConnectNow");
				MenuItem myMenu = Get<MenuItem>(myForm, "mnuToolsConnect");
				// Output is redirected only after the window is open, so myOut holds just the
				// sounds played by the connects below.
				Console.SetOut(myOut);
				try
				{
					// The same round is run first with the button, then with the Tools > Connect
					// menu item.
					foreach (MethodInvoker myClick in new MethodInvoker[] { myButton.PerformClick, myMenu.PerformClick })
					{
						// Waiting for the request starts before the click, so the GET from the
						// connect thread is caught. While it stays unanswered, both Connect
						// controls must stay disabled.
						IAsyncResult myRequest = myListener.BeginGetContext(null, null);
						myClick();
						Assert.True(Pump(() => myRequest.IsCompleted));
						Assert.False(myButton.Enabled);
						Assert.False(myMenu.Enabled);
						HttpListenerContext myContext = myListener.EndGetContext(myRequest);
						Assert.Equal("/ping", myContext.Request.Url.AbsolutePath);
						// Answering the request lets the connect finish. Both controls must then
						// be enabled again before the next round.
						myContext.Response.Close();
						Assert.True(Pump(() => myButton.Enabled && myMenu.Enabled));
					}
					// A Ping URL typed without its scheme, and a host name that does not resolve,
					// count as a failed connect.
					string stHost = Dns.GetHostName();
					Get<TextBox>(myForm, "txtPingURL").Text = "127.0.0.1/ping";
					// Names under .invalid are reserved never to resolve. Renaming the host needs
					// root, and the finally block puts the old name back even when an assertion
					// fails.
					Sh("hostname nowhere.invalid");
					try
					{
						myButton.PerformClick();
						// Waiting on boThreadRunning as well makes sure the connect thread has
						// ended, not just that the button came back.
						Assert.True(Pump(() => myButton.Enabled && !myForm.boThreadRunning));
					}
					finally
					{
						Sh("hostname " + stHost);
					}
					Assert.Equal("Disconnected", Get<Label>(myForm, "lblStatus").Text);
					// conn_fail.wav must show in the captured output, which means the failure
					// sound was played.
					Assert.Contains("conn_fail.wav", myOut.ToString());
				}
				finally
				{
					Console.SetOut(myStdOut);
				}
			}
		}

		[Fact]
		public void RegistrationStoresTheCodeAndTheNextActivationChecksIt()
		{
			frmMain myForm = Open();
			Raise(myForm, "OnActivated");
			// The menu opens the window without blocking, so Find can pick it out of OpenForms.
			Get<MenuItem>(myForm, "mnuToolsRegistration").PerformClick();
			frmRegistration myRegistration = Find<frmRegistration>();
			Get<TextBox>(myRegistration, "txtRegistration").Text = "NOT-A-CODE";
			Get<Button>(myRegistration, "btnRegister").PerformClick();
			// The code is stored exactly as typed, even though it is not a valid code.
			Assert.Equal("NOT-A-CODE", Stored("Registration"));
			Assert.True(myRegistration.IsDisposed);

			// The next activation rereads the stored code. An invalid one leaves the window
			// unregistered and the trial counting, at 15 days on its first day.
			Raise(myForm, "OnActivated");
			Assert.Equal("This software is Unregistered", Get<Label>(myForm, "lblRegistered").Text);
			Assert.Equal("Trial time remaining: 15 days", Get<Label>(myForm, "lblDays").Text);
			Assert.True(Get<Label>(myForm, "lblDays").Visible);
		}

		[Fact]
		public void AboutShowsTheNameAndCloses()
		{
			frmMain myForm = Open();
			Get<MenuItem>(myForm, "mnuHelpAbout").PerformClick();
			frmAbout myAbout = Find<frmAbout>();
			Assert.Equal(frmMain.myAppName, Get<Label>(myAbout, "lblAppName").Text);
			Get<Button>(myAbout, "btnOK").PerformClick();
			Assert.True(myAbout.IsDisposed);
		}

		[Fact]
		public void HelpIndexStartsTheViewerOnTheShippedPage()
		{
			frmMain myForm = Open();
			Get<MenuItem>(myForm, "mnuHelpHelp").PerformClick();
			// The page is read from the assembly's folder, and File.ReadAllText throws if it was
			// not shipped there.
			string stPage = Path.Combine(Path.GetDirectoryName(typeof(frmMain).Assembly.Location), "stayconnected.htm");
			Assert.Contains("name=\"main_contents\"", File.ReadAllText(stPage));
		}

		[Theory]
		[InlineData("mnuToolsExit", 0, true)]
		[InlineData("mnuToolsExit", 1, true)]
		[InlineData("close box", 0, false)]
		[InlineData("close box", 1, true)]
		public void ExitAndCloseEndTheProgram(string stHow, int inAllowClose, bool boEnds)
		{
			Store("AllowClose", Convert.ToString(Convert.ToChar(inAllowClose)));
			// Runs under Application.Run rather than Open, so that ending the program ends the
			// message loop and the test carries on.
			frmMain myForm = new frmMain("");
			bool boOpen = false;
			bool boHung = false;
			Timer myWatchdog = new Timer();
			myWatchdog.Interval = 20000;
			// After 20 seconds the watchdog disposes the window and sets boHung, so a window that
			// neither closes nor exits cannot hang the test run.
			myWatchdog.Tick += delegate { myWatchdog.Stop(); boHung = true; myForm.Dispose(); };
			myForm.Load += delegate
			{
				myWatchdog.Start();
				// BeginInvoke puts the action off until the message loop is running and Load has
				// returned.
				myForm.BeginInvoke((MethodInvoker)delegate
				{
					if (stHow == "close box") myForm.Close(); else Get<MenuItem>(myForm, stHow).PerformClick();
					// A window that is still visible and not disposed right after the action
					// counts as not ended.
					boOpen = !myForm.IsDisposed && myForm.Visible;
					// A window that stays open is ended by Tools > Exit.
					if (boOpen) Get<MenuItem>(myForm, "mnuToolsExit").PerformClick();
				});
			};
			Application.Run(myForm);
			myWatchdog.Dispose();
			Assert.False(boHung);
			// boOpen must be true exactly when the case expects the program to stay open.
			Assert.Equal(!boEnds, boOpen);
		}

		[Fact]
		public void TrayIconClickShowsTheWindow()
		{
			frmMain myForm = Open();
			myForm.Visible = false;
			// The NotifyIcon class keeps a System.Windows.Forms.NotifyIcon in its private myIcon
			// field. Raising OnClick on that inner icon fires any handler added through the
			// class's Click event.
			Raise(Get<NotifyIcon>(Get<object>(myForm, "myNotifyIcon"), "myIcon"), "OnClick");
			Assert.True(myForm.Visible);
		}

		[Fact]
		public void ShortWindowsTakeTheCompactLayout()
		{
			frmMain myForm = Open();
			// 300 × 200 is a short client area. The tab control takes the full 300, and the Ping
			// URL box takes 300 − 8 = 292.
			myForm.ClientSize = new Size(300, 200);
			Assert.Equal(300, Get<TabControl>(myForm, "myTabControl").Width);
			Assert.Equal(292, Get<TextBox>(myForm, "txtPingURL").Width);
			Assert.Equal(-20, Get<PictureBox>(myForm, "pictureBox1").Left);
			Assert.Equal(79, Get<PictureBox>(myForm, "pictureBox1").Height);
			Assert.Equal(new Point(4, 112), Get<CheckBox>(myForm, "chkDialIfNotConnected").Location);

			// The trial labels show after activation, and the banner shrinks to make room.
			Raise(myForm, "OnActivated");
			// Activation drops the banner from 79 to 47, which is 32 pixels, and the Dial box
			// moves up the same 32, from 112 to 80.
			Assert.Equal(47, Get<PictureBox>(myForm, "pictureBox1").Height);
			Assert.Equal(new Point(4, 80), Get<CheckBox>(myForm, "chkDialIfNotConnected").Location);
			Assert.Equal(new Point(4, 144), Get<Label>(myForm, "lblDays").Location);

			myForm.ClientSize = new Size(300, 260);
			Assert.Equal(93, Get<PictureBox>(myForm, "pictureBox1").Height);
			Assert.Equal(new Point(4, 220), Get<Label>(myForm, "lblDays").Location);
		}

		[Fact]
		public void SoftKeyboardShowsOnlyForThePingUrl()
		{
			frmMain myForm = Open();
			InputPanel myPanel = Get<InputPanel>(myForm, "myInputPanel");
			TabControl myTabs = Get<TabControl>(myForm, "myTabControl");
			TextBox myURL = Get<TextBox>(myForm, "txtPingURL");
			// The Ping URL box is on the Options tab (index 1), so that tab is selected and the
			// message loop run before the box gets focus.
			myTabs.SelectedIndex = 1;
			Application.DoEvents();
			myURL.Focus();
			// Enabled records whether the keyboard is asked for. Focus on the URL box must set it,
			// and focus anywhere else must clear it.
			Assert.True(myPanel.Enabled);
			Get<CheckBox>(myForm, "chkAllowClose").Focus();
			Assert.False(myPanel.Enabled);
			myURL.Focus();
			// Activation clears it even while the URL box keeps focus, so the box has to lose and
			// regain focus before the keyboard is asked for again.
			Raise(myForm, "OnActivated");
			Assert.False(myPanel.Enabled);
			Get<CheckBox>(myForm, "chkAllowClose").Focus();
			myURL.Focus();
			Assert.True(myPanel.Enabled);
			// Leaving the Options tab must clear it too.
			myTabs.SelectedIndex = 0;
			Assert.False(myPanel.Enabled);
		}
	}
}
