/*
 * Wraps an int in a mutable object so a count kept in a collection can be changed in place, as
 * Cart.CombindItems does.
 */
namespace System1
{
    /// <summary>
    /// Summary description for Value.
    /// </summary>
    public class Value
    {
        private int _value;

        public Value(int value)
        {
            _value = value;
        }

        public int V
        {
            set
            {
                _value = value;
            }
            get
            {
                return _value ;
            }
        }
     
    }

}
