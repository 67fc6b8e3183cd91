/*
 * Sends one low-priority HTML mail with a subject chosen by the caller, through the SMTP server
 * named in Config.Settings.
 */
using System.Web;

namespace System1
{
	/// <summary>
	/// Summary description for TradeMail.
	/// </summary>
	public class TradeMail
	{
        public static void SendMail(string from, string to, string msg, string subject)
        {
            try
            {

                System.Web.Mail.MailMessage message = new System.Web.Mail.MailMessage();
                message.From = from;
                message.To = to;
                message.Subject = subject;
                message.Priority = System.Web.Mail.MailPriority.Low;
                message.BodyFormat = System.Web.Mail.MailFormat.Html;
                message.Body = msg;
                // SmtpServer is a single setting shared by every sender in the process.
                System.Web.Mail.SmtpMail.SmtpServer = Config.Settings["Mail_Server"];
                // Any exception is caught and dropped, so callers cannot tell whether the message
                // was sent.
                System.Web.Mail.SmtpMail.Send(message);

            }

            catch (System.Web.HttpException e)
            {
                string str = e.Message;
            }
            catch
            {

            }





        }

    }
}
