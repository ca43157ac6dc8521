using System;
using System.IO;
using System.Web;
using System.Web.UI;

namespace Utils
{
    public static class Misc
    {
        // The requested page's file name, such as "Authorize.aspx".
        public static string GetCurrentPageName()
        {
            return Path.GetFileName(HttpContext.Current.Request.Path);
        }
    }

    public static class JavaScript
    {
        // Registered through the ScriptManager, so it also runs after a partial postback; the
        // assignment loads the same address again with a GET.
        public static void ReloadPage(Page page)
        {
            ScriptManager.RegisterStartupScript(page, typeof(Page), "ReloadPage", "window.location.href = window.location.href;", true);
        }
    }
}
