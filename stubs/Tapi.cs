// Stand-in for EvveRix.Tapi, the phone's telephony API and radio: one line device, named
// "Cellular Line", whose radio is on (equipment state FULL). Values are the TAPI headers'.
using System;

namespace EvveRix.Tapi
{
	public enum LINEEQUIPSTATE { FULL = 0x00000005 }

	public enum LINERADIOSUPPORT { ON = 0x00000002 }

	[Flags]
	public enum LINEMEDIAMODE { INTERACTIVEVOICE = 0x00000004, DATAMODEM = 0x00000010 }

	[Flags]
	public enum LINECALLPRIVILEGE { MONITOR = 0x00000002, OWNER = 0x00000004 }

	public struct LINEDEVCAPS
	{
		public string LineName;
	}

	public class Line : IDisposable
	{
		public IntPtr hLine;

		public Line(IntPtr hNewLine)
		{
			hLine=hNewLine;
		}

		public void Dispose()
		{
			hLine=IntPtr.Zero;
		}
	}

	public class Tapi
	{
		public int NumDevices;

		public void Initialize()
		{
			NumDevices=1;
		}

		public void Shutdown()
		{
			NumDevices=0;
		}

		public void GetDevCaps(int dwDeviceID, out LINEDEVCAPS myDevCaps)
		{
			if (dwDeviceID<0 || dwDeviceID>=NumDevices) throw new ArgumentOutOfRangeException("dwDeviceID");
			myDevCaps.LineName="Cellular Line";
		}

		public Line CreateLine(int dwDeviceID, LINEMEDIAMODE dwMediaModes, LINECALLPRIVILEGE dwPrivileges)
		{
			return new Line(new IntPtr(dwDeviceID+1));
		}
	}

	public class NativeTapi
	{
		/// <summary>
		/// Ignores the line handle and always reports full state, radio on and success (0), where
		/// the device's call asks the radio itself.
		/// </summary>
		public static int lineGetEquipmentState(IntPtr hLine, out LINEEQUIPSTATE dwState, out LINERADIOSUPPORT dwRadio)
		{
			dwState=LINEEQUIPSTATE.FULL;
			dwRadio=LINERADIOSUPPORT.ON;
			return 0;
		}
	}
}
