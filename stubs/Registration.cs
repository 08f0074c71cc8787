// Stand-in for EvveRix.Registration: a reversible encoding of the trial's start date and of
// registration codes, kept as a registry string. UnHash throws on text it cannot decode.
using System;
using System.Text;

namespace EvveRix.Registration
{
	public class Registration
	{
		public string Hash(string stText)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(stText));
		}

		public string UnHash(string stHashed)
		{
			return new UTF8Encoding(false, true).GetString(Convert.FromBase64String(stHashed));
		}
	}
}
