/*
 * Holds a shopping cart as a flat list of product IDs, one entry per unit, plus a payment method
 * and a mailing address. Quantities are not stored separately: CombindItems counts duplicate IDs
 * into a sorted table of mutable Value boxes, and Count rebuilds that table to answer for one
 * product.
 */
using System.Collections;
namespace System1
{
	/// <summary>
	/// Summary description for Cart.
	/// </summary>
	public class Cart
	{
        public enum PaymentMethods { paypal, check };

        private ArrayList _items;
        /// <summary>
        /// Display names are indexed by the PaymentMethods value, so this array must stay in enum
        /// order: paypal is 0 and check is 1.
        /// </summary>
        private string[] Payments = { "PayPal", "公司或個人支票" };
        
        private PaymentMethods _method = PaymentMethods.paypal;

        public struct MailAddress
        {
            public string name;
            public string country;
            public string province;
            public string city;
            public string street;
            public string phone;
            public string email;
            public string zip;
        }
        private MailAddress _address;
		
		public Cart()
		{
			_items = new ArrayList();
		}

		/// <summary>
		/// Returns the live list, so changes made by a caller alter the cart.
		/// </summary>
		public ArrayList Items
		{
			get {return _items;}
		}

        /// <summary>
        /// Remove all occurrences of the item from the Cart
        /// </summary>
        /// <param name="prodId"></param>
		public  void Remove(string  prodId)
		{
            // Walks backward so that RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                string item = (string)_items[i];
                if (item == prodId)
                {
                    _items.RemoveAt(i);
                }
            }
		}

		public void Empty()
		{
			_items.Clear();
		}

		public bool IsEmpty()
		{
			return _items.Count == 0;
		}

		public void Add(string prodId)
		{
			_items.Add(prodId);
		}

        /// <summary>
        /// Adds the ID once per unit; a quantity of zero or less adds nothing.
        /// </summary>
        public void Add(string prodId, int quantity)
        {
            for (int i = 0; i < quantity; i++)
            {
                _items.Add(prodId);
            }
        }

        /// <summary>
        /// Get or Set the payment method
        /// </summary>
        public PaymentMethods Payment
        {
            set { _method = value; }
            get { return _method; }
        }
        /// <summary>
        /// Get payment name
        /// </summary>
        public string PaymentName
        {
            get { return Payments[(int)_method]; }
        }

        /// <summary>
        /// Get or Set mail address
        /// </summary>
        public MailAddress Address
        {
            set { _address = value; }
            // MailAddress is a struct, so this returns a copy; editing its fields leaves the cart
            // unchanged until the whole value is assigned back.
            get { return _address; }
        }

        /// <summary>
        /// Returns a mapping from itemid to the number of that item in the cart
        /// </summary>
        /// <returns></returns>
        public SortedList CombindItems()
		{
			// For items A, B, A the result maps A to 2 and B to 1; the Value box lets a count grow
			// in place without storing the key again.
			SortedList table = new SortedList();

            foreach(string item in _items)
            {
				object obj = table[item];
                if (obj != null)
                {
                    Value count = (Value)obj;
                    count.V = count.V + 1;
                }
                else
                {
                    Value value = new Value(1);
                    table.Add(item,value);
                }
            }
           
			return table;
		}

		public int Count(string prodId)
		{
            // Rebuilds the full table on each call; an ID that is not in the cart gives 0.
            SortedList table = CombindItems();
			object obj = table[prodId];
            if (obj != null)
            {
                Value v = (Value)obj;
                return v.V;

            }
			return 0;
		}
	}
}
