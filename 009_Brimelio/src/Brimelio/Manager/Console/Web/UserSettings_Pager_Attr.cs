namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// Sort and paging state for one grid. Page number and size are not range checked, so zero or
    /// negative values pass through.
    /// </summary>
    public class UserSettings_Pager_Attr
    {
        #region Variables
        protected string colsort1 = "";
        protected string colsort2 = "";
        #endregion

        #region Properties
        /// <summary>
        /// Is the column used for the first level sort order
        /// </summary>
        public string ColSort1 
        {
            get { return colsort1; }
            set
            {
                colsort1 = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Is the column used for the second level sort order
        /// </summary>
        public string ColSort2
        {
            get { return colsort2; }
            set
            {
                colsort2 = (!String.IsNullOrEmpty(value)) ? value : "";
            }
        }

        /// <summary>
        /// Is the First level sort in descened order, false is ascencing
        /// </summary>
        public bool ColSortOnline { get; set; }

        /// <summary>
        /// What page of the Thin Client list are you displaying
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// How many Thin Client per page
        /// </summary>
        public int PageSize { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
