// Stand-in for EvveRix.Registry, the device's registry: handed on to Microsoft.Win32.Registry.
// Values keep the text written, whatever type they are given; ReadDWord reads a DWORD as it is,
// and a text's UTF-16 bytes as a little-endian DWORD, as the device does.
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

		// REG_SZ is kept as a string, and any other type as the text's UTF-16 bytes, as the device
		// keeps a value's data whatever its type.
		public void WriteString(UInt32 mdw, string stName, string stType, string stValue)
		{
			using (RegistryKey myOpenKey = myKey(mdw))
			{
				if (stType=="REG_SZ") myOpenKey.SetValue(stName, stValue);
				else myOpenKey.SetValue(stName, Encoding.Unicode.GetBytes(stValue));
			}
		}

		private object myData(UInt32 mdw, string stName)
		{
			using (RegistryKey myOpenKey = myKey(mdw)) return myOpenKey.GetValue(stName, "");
		}

		public string ReadString(UInt32 mdw, string stName)
		{
			object myValue = myData(mdw, stName);
			return myValue is byte[] ? Encoding.Unicode.GetString((byte[])myValue) : Convert.ToString(myValue);
		}

		public int ReadDWord(UInt32 mdw, string stName)
		{
			object myValue = myData(mdw, stName);
			if (myValue is int) return (int)myValue;
			byte[] myBytes = new byte[4];
			byte[] myText = myValue as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(myValue));
			Array.Copy(myText, myBytes, Math.Min(4, myText.Length));
			return BitConverter.ToInt32(myBytes, 0);
		}
	}
}
