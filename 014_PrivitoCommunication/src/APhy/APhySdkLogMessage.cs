/*
 * Collects name/value pairs that describe one SDK call and formats them as a single log line. The
 * request and response variants differ only in their prefix. AddItem appends pairs in call order
 * and keeps duplicate names. For function "acmp_read" with items (a,1) and (b,2), the request form
 * gives "A-PHY SDK Request:  acmp_read { a:1, b:2 }". With no items, the braces hold two spaces.
 */
using System.Collections.Generic;
using System.Linq;

namespace Privito.Communication.APhy
{
    public abstract class APhySdkLogMessage
    {

        public string Function { get; }


        public void AddItem(string name, string value)
        {
            _items.Add(new KeyValuePair<string, string>(name, value));
        }


        protected List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();

        
        public APhySdkLogMessage(string function)
        {
            Function = function;
        }

    }

    public class APhySdkRequestLogMessage : APhySdkLogMessage
    {

        public APhySdkRequestLogMessage(string function) : base(function)
        {

        }

        public override string ToString()
        {
            // The two spaces after "Request:" make the prefix as wide as "Response: ", so function
            // names line up in the log.
            return "A-PHY SDK Request:  " + Function + " { " + string.Join(", ", _items.Select(x => x.Key + ":" + x.Value)) + " }";
        }

    }

    public class APhySdkResponseLogMessage : APhySdkLogMessage
    {

        public APhySdkResponseLogMessage(string function) : base(function)
        {
        }

        public override string ToString()
        {
            return "A-PHY SDK Response: " + Function + " { " + string.Join(", ", _items.Select(x => x.Key + ":" + x.Value)) + " }";
        }

    }
}
