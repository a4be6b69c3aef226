// Stand-in for the Boo runtime pieces (Boo.Lang, Boo.Lang.Runtime.RuntimeServices) that compiled UnityScript calls.
using System;
using System.Globalization;

namespace Boo.Lang
{
	internal static class Placeholder { }
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static int UnboxInt32(object o) { return Convert.ToInt32(o, CultureInfo.InvariantCulture); }
	}
}
