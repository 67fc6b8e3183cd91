// Stand-in for the web reference to the maker's licence, advert and usage
// server (AuthService/Service/Service1.asmx), which can't be had here.
// As a licence server it always refuses: AuthenticateEx answers "deny" and
// hands out no token. The advert file holds no ads, and the usage reports
// are accepted and kept nowhere.
namespace com._peltavio.www
{
	public class Service1
	{
		private string url;

		public string Url
		{
			get
			{
				return url;
			}
			set
			{
				url = value;
			}
		}

		public string AuthenticateEx(string systemId, out string token)
		{
			token = "";
			return "deny";
		}

		public bool GetAdvertiseFile(out string content)
		{
			content = "<?xml version=\"1.0\"?>\r\n<Advertisements>\r\n</Advertisements>\r\n";
			return true;
		}

		public void UpdateUsers(string systemId, int count)
		{
		}

		public void UpdateHitCount(string systemId, int count)
		{
		}
	}
}
