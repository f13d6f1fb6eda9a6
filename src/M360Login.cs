/*
 * Carries login credentials with a device entry marking the caller as the loader, its version
 * built as build and revision, e.g. 3 and 7 give "3.7".
 */
using System.Collections.Generic;

namespace Assembly_CSharp
{
	public class M360Login
	{
		public string username;
		public string password;
		public Dictionary<string,string> device;

		public M360Login(string username, string password)
		{
			this.username = username;
			this.password = password;
			this.device = new Dictionary<string, string>{
				{"type","loader"},
				{"version", Config.loader_build.ToString()+"."+Config.loader_revision.ToString()}
			};
		}
	}
}
