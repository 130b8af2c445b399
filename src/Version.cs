/*
 * Holds a four-part dotted version as integers, taken either from the running assembly's own name
 * or from a given string, and compares versions field by field. Set does all parsing, so both
 * constructors and IsLessThan depend on its four-part format.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;

namespace linefrac
{
	/// <summary>
	/// Summary description for Version.
	/// </summary>
	public class Version
	{
		public int m_Major;
		public int m_Minor;
		public int m_Release;
		public int m_Build;

		public Version()
		{
			string sv = System.Reflection.Assembly.GetExecutingAssembly().GetName().FullName;
			sv = sv.Substring(sv.IndexOf("=") + 1);
			sv = sv.Substring(0, sv.IndexOf(","));
			this.Set(sv);
		}
		public Version(string sVersion)
		{
			this.Set(sVersion);
		}
		public override string ToString()
		{
			return this.m_Major + "." + this.m_Minor + "." + this.m_Release + "." + this.m_Build;
		}
		public void Set(string sVersion)
		{
			// At least four parts are needed: "1.2.3" throws IndexOutOfRangeException, and a
			// non-numeric part makes Int32.Parse throw FormatException.
			string[] aVersion = sVersion.Split('.');
			this.m_Major = Int32.Parse(aVersion[0]);
			this.m_Minor = Int32.Parse(aVersion[1]);
			this.m_Release = Int32.Parse(aVersion[2]);
			this.m_Build = Int32.Parse(aVersion[3]);
		}
		public bool IsLessThan(string sVersionCompare)
		{
			Version v = new Version(sVersionCompare);
			if (this.m_Major < v.m_Major)
				return true;
			if (this.m_Major > v.m_Major)
				return false;
			if (this.m_Minor < v.m_Minor)
				return true;
			if (this.m_Minor > v.m_Minor)
				return false;
			if (this.m_Release < v.m_Release)
				return true;
			if (this.m_Release > v.m_Release)
				return false;
			return this.m_Build < v.m_Build;
		}
	}
}
