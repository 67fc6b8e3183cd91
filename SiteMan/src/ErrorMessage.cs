/*
 * Wraps error text stored in Application["SystemError"], which Login unwraps.
 */
namespace SiteMan 
{
	public class ErrorMessage
	{
		private string message;

		public ErrorMessage(string msg)
		{
			message = msg;
		}

		public string Message
		{
			get
			{
				return message;
			}
		}
	}
}
