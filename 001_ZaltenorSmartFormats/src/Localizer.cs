/*
 * Holds English description texts for settings as public static non-readonly fields, so each one
 * can be reassigned with a translated string.
 */
using System;

namespace Zaltenor.SmartFormats {
	/// <summary>
	/// This class contains translatable Strings and is used for translation to other languages
	/// </summary>
	public static class Localizer {
		#region Descriptions

		public static string Desc_ZipFile = "Zip file";
		public static string Desc_ZipLevel = "Controls the level of compression used for archieving data. The files with higher levels of compression require more time to create.";
		public static string Desc_ZipPasswd = "Password for zip file";
		public static string Desc_OnExistingFile = "Action for existing files";
		public static string Desc_StopOnError = "Stop export on error";
		public static string Desc_CopyFailedTo = "Copy failed messages to separate folder. Leave empty to skip copying.";
		public static string Desc_FileNaming = "File name for exported file";
		public static string Desc_InvalidNameHandler = "Action on zero length (or invalid) file name";
		public static string Desc_FillString = "Fill by predefined with index";
		public static string Desc_RootFolder = "Predefined root folder for exported items";
		public static string Desc_SingleFile = "File name for exported file";
		/// <summary>
		/// The example path ends in Hello_files, so image references in the HTML get the prefix
		/// 'Hello_files/'; the \n sequences break the text into lines.
		/// </summary>
		public static string Desc_ImagesOutPath = "For HTML format you have to specify path where images should be saved. \nFor example if images_out_path='C:\\Users\\User1\\My Documents\\Hello_files' then \nresult HTML will contain 'Hello_files/' prefix for images. \nIf ImagesOutPath is not set images will be saved in tmp dir which can will be saved to property ImagesOutPath, html will contain no prefix for images path";

		/// <summary>
		/// Desc_Pagesize and Desc_PageSize differ only by case and are separate fields; the first
		/// points to one space-separated custom size, the second to separate width and height
		/// properties.
		/// </summary>
		public static string Desc_Pagesize = @"For custom page size use Pagesize=CUSTOM and Custom pagesize property"; 
		/// <summary>
		/// LETTER is 8.5 by 11 inches, and at 72 points per inch that gives 612 by 792.
		/// </summary>
		public static string Desc_CustomPagesize = "Space separated string: width and height in points(1/72 inch), for example: \"612 792\" for LETTER size";
		public static string Desc_Orientation = @"Use PORTRAIT for page with height greater than width, otherwise - LANDSCAPE";

		public static string Desc_SinglePage = @"Set to true for place all content on single page";
		public static string Desc_PageSize = @"For custom page size use Pagesize=CUSTOM and CustomPage* properties";
		public static string Desc_CustomPageWidth = "Page width in points(1/72 inch), for example: 612 for 8 1/2 inch (LETTER page size width)";
		public static string Desc_CustomPageHeight = "Page height in points(1/72 inch), for example: 792 for 11 inch (LETTER page size height)";

		/// <summary>
		/// The same wording is written inline for the Quality property in MergerBitmap rather than
		/// read from here.
		/// </summary>
		public static string Desc_Quality = "Jpeg quality in % [must be between 0 and 100]";
		public static string Desc_Scale = "Scale image in % (integer value from 1 to 1000), default 100% (not scaled)";
		public static string Desc_LockAspectRatio = "Lock the ratio of width to height of the image";
		/// <summary>
		/// Height and Width take precedence over Scale, so a Scale value is ignored once either is
		/// given.
		/// </summary>
		public static string Desc_Height = "Set height in pixels of the destination image, overrides Scale and LockAspectRatio, leave empty for default image size";
		public static string Desc_Width = "Set width in pixels of the destination image, overrides Scale and LockAspectRatio, leave empty for default image size";

		public static string Desc_ImagesFileNamePattern = @"HTML images file name pattern, leave empty for default pattern";
		public static string Desc_ExtractedImages = @"[out] Extracted images list";

		#endregion

	} // class Localizer
}
