/*
 * Sends item-sold notices: an HTML template is filled with HTML-encoded sale details, and one copy
 * is mailed to the seller and one to the buyer through System.Web.Mail. The template is loaded
 * once, in the static constructor, from a folder under Config._sitePath, so a Config must already
 * exist before any Mail member is first used.
 */
using System;
using System.Web;
using System.Diagnostics;

namespace System1
{
	/// <summary>
	/// Summary description for Mail.
	/// </summary>
	public class Mail
    {
        static string _Msg;


        static Mail()
        {
            // If this file can't be read, the static constructor throws and the type stays
            // unusable for the rest of the application domain.
            string full = Config._sitePath + "System2\\ItemSold.htm";
            // Read messge template 
            System.IO.StreamReader reader = new System.IO.StreamReader(full);
            _Msg = reader.ReadToEnd();
            reader.Close();
            Trace.WriteLine("The full path is " + full);
        }

       

		public static void SendMail(string from, string to, string msg)
		{
            try
            {

                System.Web.Mail.MailMessage message = new System.Web.Mail.MailMessage();
                message.From = from;
                message.To = to;
                message.Subject = "Item Sold";
                message.Priority = System.Web.Mail.MailPriority.Low;
                message.BodyFormat = System.Web.Mail.MailFormat.Html;
                message.Body = msg;
                System.Web.Mail.SmtpMail.SmtpServer = Config.Settings["Mail_Server"];
                // Any exception from sending is caught below and discarded, so callers are not
                // told whether the mail went out.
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

        public static void AuctionItemSold(string seller, string buyer,
            string itemId, string title, string price, string s_ln, string s_fn, string b_ln,
            string b_fn, string soldId, string quantity, string total, 
            string shipping, string seller_addr, string buyer_addr)

        {
            // Each Replace returns a new string and changes every occurrence of its marker, so the
            // shared template stays intact for later calls.
            string Msg = _Msg;

            // Replace fields
            Msg = Msg.Replace("$ItemID$", HttpUtility.HtmlEncode(itemId));
            Msg = Msg.Replace("$title$", HttpUtility.HtmlEncode(title));
            Msg = Msg.Replace("$price$", HttpUtility.HtmlEncode(price));
            Msg = Msg.Replace("$total$", HttpUtility.HtmlEncode(total));

            Msg = Msg.Replace("$seller$", HttpUtility.HtmlEncode(seller));
            Msg = Msg.Replace("$buyer$", HttpUtility.HtmlEncode(buyer));

            Msg = Msg.Replace("$s_ln$", HttpUtility.HtmlEncode(s_ln));
            Msg = Msg.Replace("$s_fn$", HttpUtility.HtmlEncode(s_fn));
            Msg = Msg.Replace("$b_ln$", HttpUtility.HtmlEncode(b_ln));
            Msg = Msg.Replace("$b_fn$", HttpUtility.HtmlEncode(b_fn));
            Msg = Msg.Replace("$SoldID$", HttpUtility.HtmlEncode(soldId));
            Msg = Msg.Replace("$quantity$", HttpUtility.HtmlEncode(quantity));
            Msg = Msg.Replace("$shipping$", HttpUtility.HtmlEncode(shipping));

            Msg = Msg.Replace("$seller_addr$", HttpUtility.HtmlEncode(seller_addr));
            Msg = Msg.Replace("$buyer_addr$", HttpUtility.HtmlEncode(buyer_addr));


            // Send the mail to seller 
            string SellerMsg = Msg.Replace("$heading$", "Item Sold");
            // The seller copy and the buyer copy differ only in the $heading$ text, which is
            // replaced after all the other fields.
            SendMail(Config.Settings["From_Email"], seller, SellerMsg);

            // Send the mail to buyer 
            string BuyerMsg = Msg.Replace("$heading$", "You won the item");
            SendMail(Config.Settings["From_Email"], buyer, BuyerMsg);

        }
    }
}
