/*
 * Manages temporary folders under a per-process directory, named by the process ID, inside
 * Folders.TempFolder. CreateFolder makes a randomly named subfolder that does not yet exist.
 * CleanUp deletes this process's directory and any sibling whose name is not the ID of a running
 * process.
 */
using System.Diagnostics;
using System.IO;

namespace Zaltenor.Toys
{
	public static class TempFolder
	{
		public static string ProcessFolder { get { return _processFolder; } }

		static int _pid = Process.GetCurrentProcess().Id;
		static string _processFolder = Path.Combine(Folders.TempFolder, _pid.ToString());

		public static string CreateFolder()
		{
			return CreateFolder(ProcessFolder);
		}

		public static string CreateFolder(string root)
		{
			string name;

			do
			{
				name = Path.Combine(root, Path.GetRandomFileName());
			}
			while (Directory.Exists(name));

			Directory.CreateDirectory(name);

			return name;
		}

		public static void CleanUp()
		{
			// Own folder
			CleanUp(ProcessFolder);

			string[] dirs;

			try
			{
				dirs = Directory.GetDirectories(Folders.TempFolder);
			}
			catch
			{
				// No base temp folder - no garbage
				return;
			}

			// Let's see if process is alive
			foreach (string dir in dirs)
			{
				string name = Path.GetFileName(dir);
				try
				{
					// A non-numeric name, or a pid with no running process, throws, and either
					// case deletes that folder.
					int pid = int.Parse(name);
					Process.GetProcessById(pid);
				}
				catch
				{
					CleanUp(dir);
				}
			}
		}

		public static void CleanUp(string path)
		{
			try
			{
				Directory.Delete(path, true);
			}
			catch
			{
			}
		}
	}
}
