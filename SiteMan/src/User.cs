/*
 * Holds one account from the user file: the lower-cased name, the password, the directory
 * normalised to a leading backslash and the lower-cased access right, as set by
 * Security.LoadUsers.
 */
namespace SiteMan 
{
	public class User
	{
		private string name;
		private string password;
		private string dir;
		private string right;

		public User(string name, string password, string dir, string right)
		{
			this.name = name;
			this.password = password;
			this.dir = dir;
			this.right = right;
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Password
		{
			get
			{
				return password;
			}
			set
			{
				password = value;
			}
		}

		public string Dir
		{
			get
			{
				return dir;
			}
			set
			{
				dir = value;
			}
		}

		public string Right
		{
			get
			{
				return right;
			}
			set
			{
				right = value;
			}
		}
	}
}
