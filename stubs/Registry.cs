// Stand-in for EvveRix.Registry, the device's registry: handed on to Microsoft.Win32.Registry.
// Values are kept as the text written, whatever type they are given; ReadDWord reads a DWORD as
// it is, and that text's UTF-16 bytes as a little-endian DWORD, as the device does.
using System;
using System.Collections;
using System.Text;
using Microsoft.Win32;

namespace EvveRix.Registry
{
	public class Registry
	{
		private Hashtable myKeys = new Hashtable();
		private UInt32 inNextHandle = 1;

		// Mono's open keys go stale when another key on the same path is closed, so each call
		// opens the key afresh, creating it when it is missing.
		private RegistryKey myKey(UInt32 mdw)
		{
			string[] myPath = (string[])myKeys[mdw];
			RegistryKey myHive = myPath[0]=="HKCR" ? Microsoft.Win32.Registry.ClassesRoot : Microsoft.Win32.Registry.LocalMachine;
			return myHive.CreateSubKey(myPath[1].TrimStart('\\'));
		}

		// The key is created when it is missing, as the installed program's keys are.
		public UInt32 OpenKey(string stHive, string stKey)
		{
			UInt32 mdw = inNextHandle++;
			myKeys[mdw] = new string[] { stHive, stKey };
			myKey(mdw).Close();
			return mdw;
		}

		public void CreateKey(string stHive, string stKey)
		{
			CloseKey(OpenKey(stHive, stKey));
		}

		public void CloseKey(UInt32 mdw)
		{
			myKeys.Remove(mdw);
		}

		public void WriteString(UInt32 mdw, string stName, string stType, string stValue)
		{
			using (RegistryKey myOpenKey = myKey(mdw)) myOpenKey.SetValue(stName, stValue);
		}

		public string ReadString(UInt32 mdw, string stName)
		{
			using (RegistryKey myOpenKey = myKey(mdw)) return Convert.ToString(myOpenKey.GetValue(stName, ""));
		}

		public int ReadDWord(UInt32 mdw, string stName)
		{
			object myValue;
			using (RegistryKey myOpenKey = myKey(mdw)) myValue = myOpenKey.GetValue(stName, "");
			if (myValue is int) return (int)myValue;
			byte[] myBytes = new byte[4];
			byte[] myText = Encoding.Unicode.GetBytes(Convert.ToString(myValue));
			Array.Copy(myText, myBytes, Math.Min(4, myText.Length));
			return BitConverter.ToInt32(myBytes, 0);
		}
	}
}
