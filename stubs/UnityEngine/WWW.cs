// Unity engine stand-in: WWW, of which the game uses only the URL escaping.
using System;

namespace UnityEngine
{
	public sealed class WWW
	{
		WWW() { }

		/// <summary>Escapes a string for a URL in Unity's form: reserved characters as %XX, spaces as '+'.</summary>
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}
