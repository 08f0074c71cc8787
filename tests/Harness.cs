/*
 * Shared base for the xUnit test classes. It points Mono's registry at a temp folder, wipes the
 * program's HKLM and HKCR values before each test, and offers helpers that reach frmMain's private
 * fields and protected On... methods by reflection. Parallel runs are off because every test
 * shares that one registry folder, the Startup shortcut file, Console output and
 * Application.OpenForms.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace mStayConnected.Tests
{
	/// <summary>
	/// Each test starts from an empty registry of its own (MONO_REGISTRY_PATH) and no Startup
	/// shortcut, and ends with its windows gone.
	/// </summary>
	public class Harness : IDisposable
	{
		public const string stLink = "/Windows/StartUp/mStayConnected.lnk";

		static Harness()
		{
			// Runs once, before the first Harness is built, so the registry calls of every test go
			// to the same temp folder.
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "mStayConnected.Tests"));
		}

		public Harness()
		{
			// Substring(1) drops the first character of each key path. CreateSubKey makes a
			// missing key, so a first run finds it too. Only values are deleted, not subkeys.
			foreach (RegistryKey myKey in new RegistryKey[] { Registry.LocalMachine.CreateSubKey(frmMain.stAppKey.Substring(1)), Registry.ClassesRoot.CreateSubKey(frmMain.stRegKey.Substring(1)) })
			{
				foreach (string stName in myKey.GetValueNames()) myKey.DeleteValue(stName);
				myKey.Close();
			}
			// Removes any shortcut an earlier test left, so the Minimize tests start without one.
			File.Delete(stLink);
		}

		public void Dispose()
		{
			// OpenForms is copied first because disposing a form takes it out of that collection
			// while it is being enumerated.
			foreach (Form myForm in new System.Collections.ArrayList(Application.OpenForms)) myForm.Dispose();
			File.Delete(stLink);
		}

		public static void Store(string stName, object myValue)
		{
			using (RegistryKey myKey = Registry.LocalMachine.CreateSubKey(frmMain.stAppKey.Substring(1))) myKey.SetValue(stName, myValue);
		}

		public static object Stored(string stName)
		{
			using (RegistryKey myKey = Registry.LocalMachine.CreateSubKey(frmMain.stAppKey.Substring(1)))
			{
				object myValue = myKey.GetValue(stName);
				return myValue is byte[] ? System.Text.Encoding.Unicode.GetString((byte[])myValue) : myValue;
			}
		}

		/// <summary>
		/// Shows the window so that its Load and layout run, as they do at start-up.
		/// </summary>
		public static frmMain Open()
		{
			frmMain myForm = new frmMain("");
			myForm.Show();
			// Ticks are raised by the tests themselves.
			Get<System.Windows.Forms.Timer>(myForm, "Timer").Enabled = false;
			return myForm;
		}

		public static T Find<T>() where T : Form
		{
			foreach (Form myForm in Application.OpenForms) if (myForm is T) return (T)myForm;
			return null;
		}

		/// <summary>
		/// Fails the test unless the command exits with 0. The command is wrapped in double quotes,
		/// so it must contain none itself.
		/// </summary>
		public static void Sh(string stCommand)
		{
			Process myProcess = Process.Start(new ProcessStartInfo("sh", "-c \"" + stCommand + "\"") { UseShellExecute = false });
			myProcess.WaitForExit();
			Assert.Equal(0, myProcess.ExitCode);
		}

		/// <summary>
		/// Walks up from the runtime type so that private fields declared in a base class are found
		/// too. The first match wins, and a name found nowhere throws MissingFieldException.
		/// </summary>
		public static T Get<T>(object myObject, string stField)
		{
			for (Type myType = myObject.GetType(); myType != null; myType = myType.BaseType)
			{
				FieldInfo myField = myType.GetField(stField, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (myField != null) return (T)myField.GetValue(myObject);
			}
			throw new MissingFieldException(stField);
		}

		// Raises an event the way the framework does, through the control's protected On... method.
		public static void Raise(object myObject, string stMethod)
		{
			for (Type myType = myObject.GetType(); myType != null; myType = myType.BaseType)
			{
				// DeclaredOnly looks at one class per step, so the most derived declaration is the
				// one called. The method must take exactly one argument, because EventArgs.Empty
				// is passed.
				MethodInfo myMethod = myType.GetMethod(stMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (myMethod != null) { myMethod.Invoke(myObject, new object[] { EventArgs.Empty }); return; }
			}
			throw new MissingMethodException(stMethod);
		}

		/// <summary>
		/// Runs the message loop until the condition holds or 20 seconds pass, then tests it once
		/// more, so a condition met at the last moment still gives true.
		/// </summary>
		public static bool Pump(Func<bool> myCondition)
		{
			DateTime myEnd = DateTime.Now.AddSeconds(20);
			while (!myCondition() && DateTime.Now < myEnd)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return myCondition();
		}
	}
}
