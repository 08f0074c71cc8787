// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the device's soft keyboard. There is no soft
// keyboard here: Enabled only keeps whether the program asked for it to be shown.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		public bool Enabled;
	}
}
