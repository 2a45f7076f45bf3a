using System;
using System.Linq;
using System.Runtime.InteropServices;
namespace Zaltenor.Read64bitRegistryFrom32bitApp{
	/// <summary>
	/// Registry Hives
	/// </summary>
	public static class RegHive{
	  /// <summary>
	  /// Predefined hive handles as Win32 defines them; they are passed straight to RegOpenKeyEx as
	  /// the hKey argument.
	  /// </summary>
	  public static nuint HKEY_CURRENT_USER		 	= (nuint)0x80000001;// User
	  public static nuint HKEY_LOCAL_MACHINE	 	= (nuint)0x80000002;// Machine
	}

	/// <summary>
	/// Registry access rights
	/// </summary>
	public enum RegSAM : int{
		QueryValue       = 1,
		SetValue         = 2,
		CreateSubKey     = 4,
		EnumerateSubKeys = 8,
		Notify           = 16,
		CreateLink       = 32,
		/// <summary>
		/// Both WOW64 view flags go into samDesired together with an access right; WOW64_Res is the
		/// mask of the two.
		/// </summary>
		WOW64_32Key      = 512,
		WOW64_64Key      = 256,
		WOW64_Res        = 768,
		Read             = 131097,
		Write            = 131078,
		Execute          = 131097,
		AllAccess        = 983103,
	}

	/// <summary>
	/// RegistryWOW6432 contains external methods to read/write values from/into 32bit and 64bit registry
	/// </summary>
	public static class RegistryWOW6432{
		[DllImport("Advapi32.dll")]
		static extern uint RegOpenKeyEx(nuint hKey, string lpSubKey, uint ulOptions, int samDesired, out nuint phkResult);
		[DllImport("Advapi32.dll")]
		static extern uint RegCloseKey(nuint hKey);
		[DllImport("advapi32.dll")]
		public static extern int RegQueryValueEx( nuint hKey, string lpValueName, nuint lpReserved, ref uint lpType, System.Text.StringBuilder lpData, ref uint lpcbData);



		/// <summary>
		/// Method: GetRegKey64
		/// Purpose: To get a registry key without worrying about whether your app is 32 or 64 bit
		/// </summary>
		/// <param name="inHive">The hive to look in</param>
		/// <param name="inKeyName">The path of the key to open</param>
		/// <param name="inPropertyName">The property name</param>
		/// <returns>The key value, or null</returns>
		public static string GetRegKey64(nuint inHive, String inKeyName, String inPropertyName){
			// Reads the 64-bit registry view even when the process runs as 32-bit, so keys
			// redirected under WOW6432Node are skipped.
			return GetRegKey64 ( inHive, inKeyName, RegSAM.WOW64_64Key, inPropertyName );
		}

		/// <summary>
		/// Method: GetRegKey32
		/// Purpose: To get a registry key without worrying about whether your app is 32 or 64 bit
		/// </summary>
		/// <param name="inHive">The hive to look in</param>
		/// <param name="inKeyName">The path of the key to open</param>
		/// <param name="inPropertyName">The property name</param>
		/// <returns>The key value, or null</returns>
		public static string GetRegKey32(nuint inHive, String inKeyName, String inPropertyName){
		    // Same call with the 32-bit view flag, so a 64-bit process still sees the WOW6432Node
		    // copy.
		    return GetRegKey64 ( inHive, inKeyName, RegSAM.WOW64_32Key, inPropertyName );
		}
		/// <summary>
		/// Methos: GetRegKey64
		/// Purpose: To get a registry key, using parameterised "WOW" 64bit flag
		/// </summary>
		/// <param name="inHive">The hive to scan</param>
		/// <param name="inKeyName">The path of the key to open</param>
		/// <param name="in32or64key">enum to get whether 64bit is 256(RegSAM.WOW64_64KEY), or 32bit,(RegSAM.WOW64_32KEY)</param>
		/// <param name="inPropertyName">The property name</param>
		/// <returns>The key value, or null</returns>
		public static String GetRegKey64(nuint inHive, String inKeyName, RegSAM in32or64key, String inPropertyName){
			// Stays 0 when the open fails, which the finally block uses to skip RegCloseKey.
			nuint hkey=0;

			try{
				// Opens with query rights only; any nonzero Win32 status means the key or the view
				// is missing, and the method returns null.
				var lResult = RegOpenKeyEx ( inHive, inKeyName, 0, (int)RegSAM.QueryValue | (int)in32or64key, out hkey );
				if(lResult!=0){
					return null;
				}
				uint lpType = 0;
				// lpcbData counts bytes while the StringBuilder capacity counts characters; a
				// value larger than this buffer makes RegQueryValueEx return nonzero, giving null.
				uint lpcbData = 1024;
				var valueBuffer = new System.Text.StringBuilder ( 1024 );

				int res = RegQueryValueEx ( hkey, inPropertyName, 0,
				                            ref lpType, valueBuffer, ref lpcbData );
				if(res!=0){
					return null;
				}
				// The type in lpType is never checked, so a non-string value is turned into text
				// anyway.
				return valueBuffer.ToString();
			} finally{
				// Closes only a handle that was really opened, including when a return inside the
				// try runs first.
				if(hkey!=0){
					RegCloseKey ( hkey );
				}
			}
		}
	}
}
