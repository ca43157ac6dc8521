/*
 * Writes a fresh random GUID into session on each load, so any request for this page touches
 * session state.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class KeepSessionAlive : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Session["dummy_session"] = Guid.NewGuid();
    }
}
