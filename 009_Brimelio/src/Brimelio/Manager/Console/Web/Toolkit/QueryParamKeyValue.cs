/*
 * A key/value pair from a URL query string. Its setters turn null or empty input into "", so Key
 * and Value never return null.
 */
namespace Brimelio.Manager.Console.Web.Toolkit
{

    public class QueryParamKeyValue
    {

        protected string key = "";

        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                key = !string.IsNullOrEmpty(value) ? value : "";
            }
        }

        protected string value = "";

        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = !string.IsNullOrEmpty(value) ? value : "";
            }
        }

    }

}
