using System.Web;
using System.Web.Mvc;

namespace Brimelio.Manager.Console.Web
{
    /// <summary>
    /// Marks a download action: when the file result is sent, a cookie tells the page's download
    /// script that the file arrived (so it can close its "preparing" notice).
    /// </summary>
    public class FileDownloadAttribute : ActionFilterAttribute
    {
        public string CookieName { get; }
        public string CookiePath { get; }

        public FileDownloadAttribute(string cookieName = "fileDownload", string cookiePath = "/")
        {
            CookieName = cookieName;
            CookiePath = cookiePath;
        }

        public override void OnResultExecuting(ResultExecutingContext filterContext)
        {
            // Only a real file answers the download; an error answer (JSON) sets no cookie.
            if (filterContext.Result is FileResult)
                filterContext.HttpContext.Response.AppendCookie(new HttpCookie(CookieName, "true") { Path = CookiePath });
            else if (filterContext.HttpContext.Request.Cookies[CookieName] != null)
                filterContext.HttpContext.Response.AppendCookie(new HttpCookie(CookieName, "") { Path = CookiePath, Expires = System.DateTime.Now.AddYears(-1) });
            base.OnResultExecuting(filterContext);
        }
    }
}
