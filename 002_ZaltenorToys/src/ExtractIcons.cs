using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;

namespace Zaltenor.Toys
{
	/// <summary>
	/// Extract icons for a file from Windows shell
	/// </summary>
	/// <example>
	/// <code>
	/// Bitmap bitmap = ExtractIcons.GetAssociated("D:\\Temp\\some_file.doc").ToBitmap();
	/// bitmap.Save("D:\\some_file.doc.png", ImageFormat.Png);
	/// </code>
	/// </example>
	public static class ExtractIcons
	{
		/// <summary>
		/// Small, unselected icon.
		/// </summary>
		public static Icon GetAssociated(string path)
		{
			return GetAssociated(path, false, false);
		}

		public static Icon GetAssociated(string path, bool selected)
		{
			return GetAssociated(path, false, selected);
		}

		public static Icon GetAssociated(string path, bool large, bool selected)
		{
			SHFILEINFO shellInfo = new SHFILEINFO();
			SHGFI flags = SHGFI.SHGFI_ICON;
			if (!large)
				flags |= SHGFI.SHGFI_SMALLICON;

			if (selected)
				flags |= SHGFI.SHGFI_SELECTED;

			{
				// A non-zero result means the shell found the path and filled shellInfo.
				uint r = Win32.SHGetFileInfo(path, 0, ref shellInfo,
					(uint)Marshal.SizeOf(shellInfo),
					flags);
				if (r == 0)
				{
					// Falls back to an icon chosen from the path's extension, as for a normal
					// file, without touching the disk. This is how a path that does not exist
					// still gets an icon.
					Win32.SHGetFileInfo(path, Win32.FILE_ATTRIBUTE_NORMAL, ref shellInfo,
						(uint)Marshal.SizeOf(shellInfo),
						(flags | SHGFI.SHGFI_USEFILEATTRIBUTES));
				}
			}

			// FromHandle does not own the shell's handle: keep a copy and destroy the handle.
			Icon icon = (Icon)Icon.FromHandle(shellInfo.hIcon).Clone();
			Win32.DestroyIcon(shellInfo.hIcon);
			return icon;
		}

		public static Icon ExtractIcon(string path, int index)
		{
			IntPtr[] largeIcons = new IntPtr[1];
			IntPtr[] smallIcons = new IntPtr[1];

			// One icon is read at index in both sizes, but only the small one is returned.
			Win32.ExtractIconEx(path, index, largeIcons, smallIcons, 1);
			Win32.DestroyIcon(largeIcons[0]);

			Icon icon = (Icon)Icon.FromHandle(smallIcons[0]).Clone();
			Win32.DestroyIcon(smallIcons[0]);
			return icon;
		}

		public static Icon GetShellIcon(int index)
		{
			return ExtractIcon(Environment.SystemDirectory + "\\shell32.dll", index);
		}

		public static Icon GetShellIcon(ShellIconIndex index)
		{
			return ExtractIcon(Environment.SystemDirectory + "\\shell32.dll", (int)index);
		}

		/// <summary>
		/// Any failure while getting the icon is swallowed, leaving nothing to write. default_image
		/// is used only for an empty path, not when the lookup fails. Only an IOException from
		/// writing is wrapped in ErrorException.
		/// </summary>
		public static void Save(string path, string to_file, Bitmap default_image)
		{
			Bitmap image = null;
			try
			{
				if (!String.IsNullOrEmpty(path))
				{
					using (Icon icon = GetAssociated(path))
						image = icon.ToBitmap();
				}
				else
				{
					if (default_image != null)
						image = default_image;
				}
			}
			catch
			{ }

			try
			{
				if (image != null)
					image.Save(to_file, System.Drawing.Imaging.ImageFormat.Png);
			}
			catch (IOException e)
			{
				throw new ErrorException(e.Message, e);
			}
			finally
			{
				if (image != null && image != default_image)
					image.Dispose();
			}
		}

		internal class Win32
		{
			public const uint FILE_ATTRIBUTE_NORMAL = 0x80;
			[DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
			public static extern uint SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbSizeFileInfo, SHGFI uFlags);

			[DllImport("Shell32.dll", CharSet = CharSet.Auto)]
			public static extern uint ExtractIconEx(
				 string lpszFile,
				 int nIconIndex,
				 IntPtr[] phiconLarge,
				 IntPtr[] phiconSmall,
				 uint nIcons);

			[DllImport("user32.dll")]
			public static extern bool DestroyIcon(IntPtr hIcon);
		}

		/// <summary>
		/// The layout must match the native SHFILEINFO. The strings are inline fixed buffers of 260
		/// and 80 characters.
		/// </summary>
		internal struct SHFILEINFO
		{
			public IntPtr hIcon;
			public IntPtr iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		internal enum SHGFI
		{
			SHGFI_ICON = 0x000000100,     // get icon
			SHGFI_DISPLAYNAME = 0x000000200,     // get display name
			SHGFI_TYPENAME = 0x000000400,     // get type name
			SHGFI_ATTRIBUTES = 0x000000800,     // get attributes
			SHGFI_ICONLOCATION = 0x000001000,     // get icon location
			SHGFI_EXETYPE = 0x000002000,     // return exe type
			SHGFI_SYSICONINDEX = 0x000004000,     // get system icon index
			SHGFI_LINKOVERLAY = 0x000008000,     // put a link overlay on icon
			SHGFI_SELECTED = 0x000010000,     // show icon in selected state
			SHGFI_ATTR_SPECIFIED = 0x000020000,     // get only specified attributes
			/// <summary>
			/// Zero, so a large icon simply means SHGFI_SMALLICON is left out.
			/// </summary>
			SHGFI_LARGEICON = 0x000000000,     // get large icon
			SHGFI_SMALLICON = 0x000000001,     // get small icon
			SHGFI_OPENICON = 0x000000002,     // get open icon
			SHGFI_SHELLICONSIZE = 0x000000004,     // get shell size icon
			SHGFI_PIDL = 0x000000008,     // pszPath is a pidl
			SHGFI_USEFILEATTRIBUTES = 0x000000010,     // use passed dwFileAttribute
		}
	}

}
