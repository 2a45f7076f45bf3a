/*
 * Holds English default texts for common UI captions and the unit labels "bytes" and "ms" as
 * public static fields that are not readonly. Any code can overwrite them at runtime, and a later
 * read of a field sees whatever text was last assigned to it.
 */
namespace Zaltenor.Toys
{
	public static class Localizer
	{
		#region Common UI Messages
		public static string Information = "Information";
		public static string Warning = "Warning";
		public static string Error = "Error";
		public static string CriticalError = "Critical error";
		public static string Ready = "Ready";
		public static string Confirmation = "Confirmation";
		public static string Question = "Question";
		public static string Ok = "Ok";
		public static string Cancel = "Cancel";
		public static string Apply = "Apply";
		public static string Continue = "Continue";
		public static string Close = "Close";
		public static string Start = "Start";
		public static string Exit = "Exit";
		#endregion

		#region Toys project texts


		/// <summary>
		/// "bytes"
		/// </summary>
		public static string Bytes = "bytes";

		/// <summary>
		/// "ms"
		/// </summary>
		public static string ShortMilliseconds = "ms";
		#endregion
	}
}
