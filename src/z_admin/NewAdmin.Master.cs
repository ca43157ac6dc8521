/*
 * Drives the admin master page: it shows or hides the navigation and module links according to the
 * session's login and allowed-module list, builds per-session menus of user pages and extenders,
 * and serves the article search combo box. Page_Load reads Session["zadmin_login"] and
 * Session["zadmin_allowedmodules"]. It caches two DataTables under "user-pages" and "extenders",
 * so each is queried once per session. Logging out abandons the session, which drops the login and
 * both cached menus. The combo box fills its items from a search of article titles as the user
 * types, and redirects to the articles module when an item is picked.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using DataUtils;
using Obout.ComboBox;
using Utils;
using ZAdmin;

public partial class z_admin_NewAdmin : System.Web.UI.MasterPage
{
    /// <summary>
    /// Always returns true, and sm_Init passes this to the ScriptManager, so partial rendering is
    /// on for every admin page.
    /// </summary>
    public bool GetPartialRendering()
    {
        return true;
    }

    /// <summary>
    /// Returns an inline style attribute, with its leading space, for the markup to splice into a
    /// tag. The m query value is trimmed and lowercased first, so m=" Pages " gives "
    /// style='width:80%;'". Any other present value, even an empty one, gives the 800px width, and
    /// no m at all gives an empty string, so no style is written.
    /// </summary>
    public string getWidth()
    {
        if (Request.QueryString["m"] != null)
        {
            string module = Request.QueryString["m"].Trim().ToLower();

            if (module == "filemanager" || module == "pages")
            {
                return " style='width:80%;'";
            }
            else
            {
                return " style='width:800px;'";
            }
        }
        else
        {
            return string.Empty;
        }
    }

    // Wired to the ScriptManager's Init: Mono's ScriptManager refuses the setting once its own Init has run.
    protected void sm_Init(object sender, EventArgs e)
    {
        this.sm.EnablePartialRendering = this.GetPartialRendering();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing or blank login, or being on the authorize page itself, hides the navigation
        // and the user box; otherwise the trimmed login name is shown.
        if (this.Session["zadmin_login"] == null || this.Session["zadmin_login"].ToString().Trim().Length == 0 || Misc.GetCurrentPageName().ToLower().Contains("authorize.aspx"))
        {
            this.phNavigation.Visible = false;
            this.userDiv.Visible = false;
        }
        else
        {
            this.litUsername.Text = this.Session["zadmin_login"].ToString().Trim();
        }

        // Returning here skips the module filtering and both menu bindings, so while installation
        // is needed the repeaters are not bound.
        if (Installer.NeedInstall())
        {
            return;
        }

        // With no allowed-module list in session, the module links keep whatever visibility the
        // markup gives them; with a list, every link is hidden first and only the listed modules
        // are turned back on.
        if (this.Session["zadmin_allowedmodules"] != null)
        {
            this.modTheme.Visible = false;
            this.modPageLayout.Visible = false;
            this.modHome.Visible = false;
            this.modPages.Visible = false;
            this.modXml.Visible = false;
            this.modPolls.Visible = false;
            this.modNews.Visible = false;
            this.modColumns.Visible = false;
            this.modArticles.Visible = false;
            this.modGallery.Visible = false;
            this.modModules.Visible = false;
            this.modDownloadManager.Visible = false;
            this.modFileManager.Visible = false;
            this.modConfig.Visible = false;
            this.modCss.Visible = false;
            this.modEmail.Visible = false;
            this.modRoles.Visible = false;
            this.modUserPages.Visible = false;
            this.modComments.Visible = false;
            this.modYoutube.Visible = false;
            this.modHtmlSnippet.Visible = false;
            this.modWrapper.Visible = false;
            this.modRandomImage.Visible = false;
            this.modWebLinks.Visible = false;
            this.modTweets.Visible = false;
            this.modRss.Visible = false;
            this.modCustomItems.Visible = false;
            this.modDynamicText.Visible = false;
            this.modMaintenance.Visible = false;
            this.modErrorPages.Visible = false;
            this.modExtenders.Visible = false;
            this.litManageExtender.Visible = false;
            this.modArticlesList.Visible = false;
            this.modContacts.Visible = false;
            this.modContactList.Visible = false;
            this.modWebUsers.Visible = false;

            // The list is semicolon-separated and empty entries are dropped, so "pages;css;;news"
            // yields pages, css and news.
            string[] allowedModules = this.Session["zadmin_allowedmodules"].ToString().Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (string module in allowedModules)
            {
                // Matching is exact and case-sensitive, and unknown tokens fall to default and are
                // ignored. Duplicate tokens do no harm, since they only set Visible to true again.
                switch (module)
                {
                    case "theme":
                        this.modTheme.Visible = true;
                        break;
                    case "pagelayout":
                        this.modPageLayout.Visible = true;
                        break;
                    case "home":
                        this.modHome.Visible = true;
                        break;
                    case "pages":
                        this.modPages.Visible = true;
                        break;
                    case "xmlcontent":
                        this.modXml.Visible = true;
                        break;
                    case "polls":
                        this.modPolls.Visible = true;
                        break;
                    case "news":
                        this.modNews.Visible = true;
                        break;
                    case "columns":
                        this.modColumns.Visible = true;
                        break;
                    case "articles":
                        this.modArticles.Visible = true;
                        break;
                    case "gallery":
                        this.modGallery.Visible = true;
                        break;
                    case "modules":
                        this.modModules.Visible = true;
                        break;
                    case "downloadmanager":
                        this.modDownloadManager.Visible = true;
                        break;
                    case "filemanager":
                        this.modFileManager.Visible = true;
                        break;
                    case "configuration":
                        this.modConfig.Visible = true;
                        break;
                    case "css":
                        this.modCss.Visible = true;
                        break;
                    case "email":
                        this.modEmail.Visible = true;
                        break;
                    case "roleslogins":
                        this.modRoles.Visible = true;
                        break;
                    case "userpage":
                        this.modUserPages.Visible = true;
                        break;
                    case "comments":
                        this.modComments.Visible = true;
                        break;
                    case "youtube":
                        this.modYoutube.Visible = true;
                        break;
                    case "htmlsnippet":
                        this.modHtmlSnippet.Visible = true;
                        break;
                    case "wrappers":
                        this.modWrapper.Visible = true;
                        break;
                    case "randomimages":
                        this.modRandomImage.Visible = true;
                        break;
                    case "weblinks":
                        this.modWebLinks.Visible = true;
                        break;
                    case "tweets":
                        this.modTweets.Visible = true;
                        break;
                    case "rss":
                        this.modRss.Visible = true;
                        break;
                    case "customitems":
                        this.modCustomItems.Visible = true;
                        break;
                    case "dynamictext":
                        this.modDynamicText.Visible = true;
                        break;
                    case "errorpages":
                        this.modErrorPages.Visible = true;
                        break;
                    case "maintenance":
                        this.modMaintenance.Visible = true;
                        break;
                    // "extenders" also shows the manage-extender literal, while "extender" below
                    // shows only the extenders link.
                    case "extenders":
                        this.litManageExtender.Visible = true;
                        this.modExtenders.Visible = true;
                        break;
                    case "extender":
                        this.modExtenders.Visible = true;
                        break;
                    case "articleslist":
                        this.modArticlesList.Visible = true;
                        break;
                    case "contacts":
                        this.modContacts.Visible = true;
                        break;
                    case "contactlist":
                        this.modContactList.Visible = true;
                        break;
                    case "webusers":
                        this.modWebUsers.Visible = true;
                        break;
                    default:
                        break;
                }
            }
        }

        // prepare user pages
        if (Session["user-pages"] == null)
        {
            // The table is built only when the session holds no copy, so pages added later do not
            // appear in the menu until the session is reset, for example by logging out.
            DataTable pages = CustomPages.GetPages();
            // The added class column carries a ready-made attribute string for the repeater
            // markup.
            pages.Columns.Add("class");

            for (int i = 0; i < pages.Rows.Count; i++)
            {
                // Only the final row gets " class=\"last\"". With three rows, rows 0 and 1 get an
                // empty string and row 2 gets the attribute. An empty table skips the loop and is
                // cached as it is.
                string classTag = i == pages.Rows.Count - 1 ? " class=\"last\"" : string.Empty;
                pages.Rows[i]["class"] = classTag;
            }
            this.Session["user-pages"] = pages;
        }

        // prepare extender pages
        if (Session["extenders"] == null)
        {
            // Uses the same per-session caching and last-row marking as the user pages, applied to
            // the extender list returned for the true argument.
            DataTable extenders = Extenders.GetExtenders(true);
            extenders.Columns.Add("class");

            for (int i = 0; i < extenders.Rows.Count; i++)
            {
                string classTag = i == extenders.Rows.Count - 1 ? " class=\"last\"" : string.Empty;
                extenders.Rows[i]["class"] = classTag;
            }
            this.Session["extenders"] = extenders;
        }

        // Both repeaters are bound on every load, postbacks included, from the session copies
        // built above.
        this.repUserPages.DataSource = this.Session["user-pages"];
        this.repUserPages.DataBind();

        this.repExtenders.DataSource = this.Session["extenders"];
        this.repExtenders.DataBind();
    }

    protected void btnLogout_Click(object sender, EventArgs e)
    {
        // Abandoning the session discards the login and the cached menus, and the reload then
        // shows the page without them.
        this.Session.Abandon();
        JavaScript.ReloadPage(this.Page);
    }

    protected void articlesList_LoadingItems(object sender, ComboBoxLoadingItemsEventArgs e)
    {
        // Empty input clears the list and returns before the item counts are set.
        if (e.Text.Length < 1)
        {
            articlesList.Items.Clear();
            return;
        }

        // Wrapping the input in % makes this a substring match, and lowercasing both the input and
        // LOWER(title) makes it case-insensitive, so typing "Foo " searches for "%foo%". The text
        // is passed as the @title parameter rather than spliced into the SQL.
        string sqlComboboxValue = "%" + e.Text.Trim().ToLower() + "%";

        string sql = "SELECT * FROM Articles WHERE LOWER(title) like @title";

        DataTable articles = SqlInvoker.ExecuteReader(sql, false, "@title", sqlComboboxValue);

        foreach (DataRow dr in articles.Rows)
        {
            string text = dr["title"].ToString().Trim();
            string value = dr["id"].ToString().Trim();

            // Each item shows the trimmed title and carries the trimmed id as its value, which the
            // selection handler uses for the redirect.
            articlesList.Items.Add(new ComboBoxItem(text, value));
        }

        // All matches come back from a single query, so the total and loaded counts are equal.
        e.ItemsCount = articles.Rows.Count; // set the total count
        e.ItemsLoadedCount = e.ItemsCount;  // set number of items returned
    }

    protected void articlesList_SelectedIndexChanged(object sender, ComboBoxItemEventArgs e)
    {
        // An index of -1 means nothing is selected, so no redirect happens.
        if (articlesList.SelectedIndex == -1)
        {
            return;
        }

        string articleId = articlesList.SelectedValue.Trim();

        // Response.Redirect with one argument ends the current response, so nothing after it runs.
        this.Response.Redirect("Default.aspx?m=articles&id=" + articleId);
    }
}
