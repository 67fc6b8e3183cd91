namespace SiteMan
{
	public class WebService : com._peltavio.www.Service1
	{
        /// <summary>
        /// set the domain when the admin is changed the domain within
        /// web.config
        /// </summary>
        public static string Domain
        {
            set
            {
                m_domain = value;
            }
        }

        /// <summary>
        /// Domain is static: it sets the Url of instances built later, not existing ones. While
        /// null, the proxy keeps its default Url.
        /// </summary>
        public WebService()
        {
            if (m_domain != null)
            {
                this.Url = "http://" + m_domain + "/AuthService/Service/Service1.asmx";
            }
        }

        private static string m_domain = null;
	}
}
