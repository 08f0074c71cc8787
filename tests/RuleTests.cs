/*
 * Each test seeds the registry or the Startup shortcut through Harness before opening frmMain,
 * then reads the window's private controls back by reflection. OnActivated is raised wherever the
 * window must reread trial or lock-down state.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace mStayConnected.Tests
{
	/// <summary>
	/// The rules that the jobs rest on: defaults, the trial, the lock-down values, the Startup
	/// shortcut and when the monitor dials.
	/// </summary>
	public class RuleTests : Harness
	{
		[Fact]
		public void NothingStoredGivesTheDefaults()
		{
			frmMain myForm = Open();
			Assert.Equal(5m, Get<NumericUpDown>(myForm, "numCheckEvery").Value);
			Assert.Equal(5000, Get<Timer>(myForm, "Timer").Interval);
			Assert.Equal("http://www.pinghost.example", Get<TextBox>(myForm, "txtPingURL").Text);
			Assert.True(Get<CheckBox>(myForm, "chkDialIfNotConnected").Checked);
			Assert.True(Get<CheckBox>(myForm, "chkMinimize").Checked);
			Assert.True(Get<CheckBox>(myForm, "chkShowTodayIcon").Checked);
			Assert.False(Get<CheckBox>(myForm, "chkAllowClose").Checked);
			Assert.False(Get<CheckBox>(myForm, "chkDisableAudio").Checked);
		}

		/// <summary>
		/// The trial runs 15 days from the stored start. A start 10 days ago leaves 15 − 10 = 5
		/// days, and Connect stays enabled. A start 16 days ago would leave −1, which shows as 0
		/// with Connect off, and so does a start that cannot be decoded.
		/// </summary>
		[Theory]
		[InlineData(10, "Trial time remaining: 5 days", true)]
		[InlineData(16, "Trial time remaining: 0 days", false)]
		[InlineData(-1, "Trial time remaining: 0 days", false)]
		public void TheTrialCountsFromTheStoredStart(int inDaysAgo, string stDays, bool boConnect)
		{
			// -1 stands for a stored start that cannot be read.
			string stStored = inDaysAgo < 0 ? "not a date" : new EvveRix.Registration.Registration().Hash(DateTime.Today.AddDays(-inDaysAgo).ToShortDateString());
			// The start is written straight into the Default value in HKCR, so Open finds a trial
			// already under way.
			using (RegistryKey myKey = Registry.ClassesRoot.CreateSubKey(frmMain.stRegKey.Substring(1))) myKey.SetValue("Default", stStored);
			frmMain myForm = Open();
			Raise(myForm, "OnActivated");
			Assert.Equal(stDays, Get<Label>(myForm, "lblDays").Text);
			Assert.Equal(boConnect, Get<Button>(myForm, "btnConnectNow").Enabled);
			Assert.Equal(boConnect, Get<MenuItem>(myForm, "mnuToolsConnect").Enabled);
			// The public boLicensed flag must agree with both Connect controls.
			Assert.Equal(boConnect, myForm.boLicensed);
		}

		/// <summary>
		/// The lock-down values are written as int DWORDs. 1 disables the three menu items and the
		/// Options tab. 2 shows that a value other than 1 enables them again at the next
		/// activation, without reopening the window.
		/// </summary>
		[Fact]
		public void OnlyOneLocksTheMenusAndOptions()
		{
			string[] stNames = { "DisableRegistration", "DisableExit", "DisableAbout", "DisableOptions" };
			foreach (string stName in stNames) Store(stName, 1);
			frmMain myForm = Open();
			Raise(myForm, "OnActivated");
			Assert.False(Get<MenuItem>(myForm, "mnuToolsRegistration").Enabled);
			Assert.False(Get<MenuItem>(myForm, "mnuToolsExit").Enabled);
			Assert.False(Get<MenuItem>(myForm, "mnuHelpAbout").Enabled);
			Assert.False(Get<TabPage>(myForm, "tabOptions").Enabled);

			foreach (string stName in stNames) Store(stName, 2);
			Raise(myForm, "OnActivated");
			Assert.True(Get<MenuItem>(myForm, "mnuToolsRegistration").Enabled);
			Assert.True(Get<MenuItem>(myForm, "mnuToolsExit").Enabled);
			Assert.True(Get<MenuItem>(myForm, "mnuHelpAbout").Enabled);
			Assert.True(Get<TabPage>(myForm, "tabOptions").Enabled);
		}

		[Fact]
		public void MinimizeOnStartUpEditsTheStartupShortcut()
		{
			// /Windows is created when it is missing and then removed in the finally block, so the
			// machine is left as it was found.
			bool boMade = !Directory.Exists("/Windows");
			Directory.CreateDirectory(Path.GetDirectoryName(stLink));
			try
			{
				// A shortcut is a character count, '#', then the command line.
				File.WriteAllText(stLink, "8#\"a.exe\"");
				frmMain myForm = Open();
				string stLine = File.ReadAllText(stLink);
				// Minimize is checked by default, so Open must append " m" and rewrite the count
				// to the new length after '#': "a.exe" in quotes plus " m" is 9 characters, giving
				// "9#".
				Assert.EndsWith("\" m", stLine);
				Assert.Equal(stLine.Length - stLine.IndexOf('#') - 1, Convert.ToInt32(stLine.Substring(0, stLine.IndexOf('#'))));

				CheckBox myMinimize = Get<CheckBox>(myForm, "chkMinimize");
				// Clearing Minimize must take " m" off again, which leaves 7 characters and "7#".
				Raise(myMinimize, "OnClick");
				stLine = File.ReadAllText(stLink);
				Assert.EndsWith("exe\"", stLine);
				Assert.Equal(stLine.Length - stLine.IndexOf('#') - 1, Convert.ToInt32(stLine.Substring(0, stLine.IndexOf('#'))));

				// With no shortcut file present, checking and then clearing Minimize must not
				// create one.
				File.Delete(stLink);
				Raise(myMinimize, "OnClick");
				Raise(myMinimize, "OnClick");
				Assert.False(File.Exists(stLink));
			}
			finally
			{
				if (boMade) Directory.Delete("/Windows", true);
			}
		}

		[Theory]
		[InlineData(0, true, true)]
		[InlineData(1, true, false)]
		[InlineData(0, false, false)]
		public void ATickWhileDisconnectedDialsUnlessNoDialOrNoLine(int inNoDial, bool boLine, bool boDials)
		{
			Store("NoDial", Convert.ToString(Convert.ToChar(inNoDial)));
			frmMain myForm = Open();
			Raise(myForm, "OnActivated");
			// A device with no Cellular Line, or one that failed to open, leaves the line null.
			if (!boLine) typeof(frmMain).GetField("myLine", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(myForm, null);
			Button myButton = Get<Button>(myForm, "btnConnectNow");
			Raise(Get<Timer>(myForm, "Timer"), "OnTick");
			// The check comes right after the tick, before the thread can end. Pump then waits for
			// it to finish, so no dial thread outlives the test.
			Assert.Equal(boDials, myForm.boThreadRunning);
			Assert.Equal(!boDials, myButton.Enabled);
			Assert.True(Pump(() => myButton.Enabled && !myForm.boThreadRunning));
		}

		[Fact]
		public void ConnectWithAudioDisabledPlaysNoSound()
		{
			Store("DisableAudio", "\u0001");
			TextWriter myStdOut = Console.Out;
			StringWriter myOut = new StringWriter();
			frmMain myForm = Open();
			Raise(myForm, "OnActivated");
			Button myButton = Get<Button>(myForm, "btnConnectNow");
			// Output is captured only around the click, where the Sound class would print any
			// sound it played.
			Console.SetOut(myOut);
			try
			{
				myButton.PerformClick();
				Assert.True(Pump(() => myButton.Enabled && !myForm.boThreadRunning));
			}
			finally
			{
				Console.SetOut(myStdOut);
			}
			// An empty capture means Play was never called during the connect, whatever its
			// outcome.
			Assert.Equal("", myOut.ToString());
		}
	}
}
