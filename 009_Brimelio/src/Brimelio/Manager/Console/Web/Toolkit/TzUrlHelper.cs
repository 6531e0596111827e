/*
 * Splits the query part of a URL into key/value pairs, keeping their order and leaving them
 * URL-encoded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimelio.Manager.Console.Web.Toolkit
{
    public class TzUrlHelper
    {

        /// <summary>
        /// Takes the text after the first '?', splits it on '&amp;' and then on '='. "p?x=1&amp;y"
        /// gives x=1 and y with an empty value, and "a=b=c" keeps only b as the value. A blank URL,
        /// or one without '?', throws inside the try, and any exception returns an empty list.
        /// </summary>
        public List<QueryParamKeyValue> GetUrlQueryParameters(string url)
        {
            var queryString = new List<QueryParamKeyValue>();

            try
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    throw new Exception("Empty URL Parameter");
                }

                var queryArray = url.Split('?');
                var queryArray2 = queryArray[1].Split('&');

                foreach (var q in queryArray2)
                {
                    var queryvaluePair = q.Split('=');

                    if (queryvaluePair.Count() > 1)
                    {
                        queryString.Add(new QueryParamKeyValue()
                        {
                            Key = queryvaluePair[0],
                            Value = queryvaluePair[1]
                        });
                    }
                    else
                    {
                        queryString.Add(new QueryParamKeyValue()
                        {
                            Key = queryvaluePair[0],
                            Value = ""
                        });
                    }
                }
            }
            catch (Exception)
            {
                queryString = new List<QueryParamKeyValue>();
            }
            return queryString;
        }
    }
}
