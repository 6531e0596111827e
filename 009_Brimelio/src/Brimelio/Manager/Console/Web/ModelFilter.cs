/*
 * Keeps a group's on/off switch and its list of model type strings, storing only the non-empty
 * entries from each assigned list.
 */
namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    public class ModelFilter
    {
        #region Variables
        protected List<string> modellist = new List<string>(0);
        #endregion

        #region Properties
        /// <summary>
        /// Turns ModelFilter on or off for a group
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// List of Strings representing model types
        /// </summary>
        public List<string> ModelList
        {
            // Returns the stored list itself, so items that callers add through it skip the
            // empty-string filter that the setter applies.
            get { return modellist; }
            set 
            {
                try
                {
                    // A null assignment leaves modellist as it was, for example the initial empty
                    // list.
                    if (value != null)
                    {
                        // ToList builds a new list: ["M1", "", "M2"] is kept as ["M1", "M2"].
                        modellist = value.Where(s => !String.IsNullOrEmpty(s)).ToList<string>();
                    }
                }
                catch (Exception e)
                {
                    Brimelio.Manager.Logging.Log.LogException(e, Brimelio.Manager.Logging.Log.DebugLogging);
                }
            }
        }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
