/*
 * Reads the Windows product ID from the registry and exposes the current Windows user name.
 */
using System;
using Microsoft.Win32;

namespace Zaltenor.Toys
{
	public static class ComputerId
	{
		public static string GetProductId()
		{
			string pid = "<none>";

			try
			{
				// For NT
				using (RegistryKey pkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MICROSOFT\Windows NT\CurrentVersion"))
				{
					pid = pkey.GetValue("ProductId").ToString();
					return pid;
				}
			}
			catch
			{
			}

			try
			{
				// For non NT
				using (RegistryKey pkey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\MICROSOFT\Windows\CurrentVersion"))
					pid = pkey.GetValue("ProductId").ToString();
			}
			catch
			{
			}

			return pid;
		}

		public static string GetWindowsUser()
		{
			return Environment.UserName;
		}
	}
}
