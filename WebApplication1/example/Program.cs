using System;
using System.Collections;
using System.Data;

namespace System1
{
	/// <summary>
	/// An example caller of the System1 library: a config, a cart, a paged list and a token.
	/// The site folder is the folder of this program: Config lowercases its path, so on
	/// Linux that path is kept lower case.
	/// </summary>
	class Example
	{
		/// <summary>
		/// The site folder needs System\Config.txt with PageSize and PagesPerSet, which PageDivider
		/// reads.
		/// </summary>
		static void Main(string[] args)
		{
			string site = AppDomain.CurrentDomain.BaseDirectory;
			new Config(site, new System.IO.DirectoryInfo(site).Name);
			Console.WriteLine("Config: PageSize = " + Config.Settings["PageSize"] + ", PagesPerSet = " + Config.Settings["PagesPerSet"]);

			Cart cart = new Cart();
			cart.Add("book", 2);
			cart.Add("pen");
			cart.Add("book");
			SortedList items = cart.CombindItems();
			foreach (string item in items.Keys)
				Console.WriteLine("Cart: " + item + " x " + cart.Count(item));

			DataSet ds = new DataSet();
			DataTable table = ds.Tables.Add("Table");
			table.Columns.Add("Item");
			// 25 rows; with PageSize 10, page 2 holds items 11 to 20 and Previous/Next follow
			// PagesPerSet.
			for (int i = 1; i <= 25; i++)
				table.Rows.Add(new object[] { "Item " + i });
			SortedList map = new SortedList();
			map["Page"] = "2";
			Console.WriteLine("Page 2 of the list:");
			Console.WriteLine(new PageDivider().CreateXml(ds, map));

			string token = EZPass2.CreateEZPass(DateTime.Today, DateTime.Today.AddDays(30), "5", "123456789", "2", "2222", "1");
			EZPass2 pass = new EZPass2();
			Console.WriteLine("Token: " + token);
			Console.WriteLine("Decoded: " + pass.Decode(token) + ", " + pass._sLicenses + " licenses, "
				+ pass._sMachines + " machines, product " + pass._sProduct + ", " + pass._sStartDate + " to " + pass._sEndDate);
		}
	}
}
