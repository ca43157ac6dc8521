/*
 * Checks the trimmed login and password against Logins as bound parameters. When no row matches,
 * it shows a message; otherwise it stores the login and its allowed modules in session and
 * redirects.
 */
using System;
using System.Data;
using DataUtils;

public partial class z_admin_Authorize : System.Web.UI.Page
{
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        string sql = "SELECT allowedmodules FROM Logins WHERE login = @login AND password = @password";
        DataTable logins = SqlInvoker.ExecuteReader(sql, false, "@login", this.txtLogin.Text.Trim(), "@password", this.txtPassword.Text);

        if (logins.Rows.Count == 0)
        {
            this.litMessage.Text = "Wrong login or password.";
            return;
        }

        // A login with no list of allowed modules sees every module.
        this.Session["zadmin_login"] = this.txtLogin.Text.Trim();
        // A database NULL is loaded as DBNull, which "as string" turns into null instead of
        // throwing.
        this.Session["zadmin_allowedmodules"] = logins.Rows[0]["allowedmodules"] as string;
        this.Response.Redirect("Default.aspx");
    }
}
