// Stand-in for EvveRix.Sound, the device's speaker: Play writes the path of the sound it was given
// to standard output.
using System;

namespace EvveRix.Sound
{
	public class Sound
	{
		private string stPath;

		public Sound(string stFile)
		{
			stPath=stFile;
		}

		public void Play()
		{
			Console.WriteLine("Sound: " + stPath);
		}
	}
}
