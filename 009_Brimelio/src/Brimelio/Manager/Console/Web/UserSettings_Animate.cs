namespace Brimelio.Manager.Console.Web
{
    using System;
    using System.Web;

    /// <summary>
    /// Per-user animation switches for the web console. All default to false.
    /// </summary>
    public class UserSettings_Animate
    {
        #region Variables
        #endregion

        #region Properties
        /// <summary>
        /// Animate the Menu with Swoops
        /// </summary>
        public bool Menu {get; set;}

        /// <summary>
        /// Animate the Console With Swoops
        /// </summary>
        public bool Console { get; set; }

        /// <summary>
        /// Animate the Panels with Swoops
        /// </summary>
        public bool Panels { get; set; }
        #endregion

        #region Constructors
        #endregion

        #region Methods
        #endregion
    }
}
