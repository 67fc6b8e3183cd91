/*
 * Builds XML tag text whose indentation follows the nesting depth. Each beginTag raises the depth
 * and each endTag lowers it, so calls must come in pairs. Extra overloads add a name attribute, or
 * a name and an ID attribute.
 */
namespace System1
{
    /// <summary>
    /// Summary description for XmlFormatter.
    /// </summary>
    public class XmlFormatter
    {
        private int level = 0;


        private string indent()
        {
            if (level < 1)
            {
                return "";
            }
            else
            {
                // Two spaces per level; beginTag raises the level first, so a tag opened at depth
                // 0 gets two spaces, as in "  <ItemRoot>\n".
                string s = new string(' ', level * 2);
                return s;
            }
        }



        public string beginTag(string name, bool newline)
        {
            level++;
            string ret;
            if (newline)
            {
                ret = "<" + name + ">\n";
            }
            else
            {
                ret = "<" + name + ">";
            }
            return indent() + ret;
        }

        public string beginTag(string name, bool newline, string attribute)
        {
            level++;
            string ret;
            if (newline)
            {
                // The attribute value is inserted as given, inside double quotes.
                ret = "<" + name + " name=\"" + attribute + "\">\n";
            }
            else
            {
                ret = "<" + name + " name=\"" + attribute + "\">";
            }
            return indent() + ret;
        }

        public string beginTag(string name, bool newline, string attr1, string attr2)
        {
            level++;
            string ret;
            if (newline)
            {
                ret = "<" + name + " name=\"" + attr1 + "\" ID=\"" + attr2 + "\">\n";
            }
            else
            {
                ret = "<" + name + " name=\"" + attr1 + "\" ID=\"" + attr2 + "\">";
            }
            return indent() + ret;
        }

        public string endTag(string name, bool bIndent)
        {
            string ret;
            // Indenting before the level drops aligns the closing tag with its opening tag; in
            // both branches the closing tag ends with a newline.
            if (bIndent)
            {
                ret = indent() + "</" + name + ">\n";
            }
            else
            {
                ret = "</" + name + ">\n";
            }

            level--;
            return ret;
        }
    }

}
