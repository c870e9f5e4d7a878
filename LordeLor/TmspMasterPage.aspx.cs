/*
 * Master page code-behind whose single event handler answers a click on the about link by sending
 * the browser to the about page.
 */
using System;
using System.Web.Security;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using System.Web.Services;
using System.Web.Routing;
using System.Web.Security;

namespace LordeLor
{
    public partial class TmspMasterPage : System.Web.UI.MasterPage
    {
        #region Events

        protected void lnkbtnAcercaDe_Click(Object sender, EventArgs e)
        {
            // The relative path resolves against the current page's folder, and the one-argument
            // Redirect also ends the current response.
            Response.Redirect("TmspPageAcercaDe.aspx");
        }
        #endregion
    } //Class

} //NameSpace
