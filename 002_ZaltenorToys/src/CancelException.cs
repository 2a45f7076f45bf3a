/*
 * Cancellation exception built on InfoException, always passing a null second argument and false.
 */
namespace Zaltenor.Toys
{
	public class CancelException : InfoException
	{
		public CancelException()
			: base("Internal cancel exception", null, false)
		{
		}
		public CancelException(string text)
			: base(text, null, false)
		{
		}
	}
}
