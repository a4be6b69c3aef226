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
		static string Str(object o) { return o == null ? "" : Convert.ToString(o, CultureInfo.InvariantCulture); }
		public static string op_Addition(string a, string b) { return a + b; }
		public static string op_Addition(string a, object b) { return a + Str(b); }
		public static int UnboxInt32(object o) { return Convert.ToInt32(o, CultureInfo.InvariantCulture); }
	}
}
