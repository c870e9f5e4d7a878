namespace LordeLor
{
    public partial class TmspMasterPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder head;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MasterPpalHeaderLogin;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl MasterPpalHeader;

        protected global::System.Web.UI.WebControls.Label lblPath;

        protected global::System.Web.UI.WebControls.LinkButton lnkbtnNav;

        protected global::System.Web.UI.WebControls.LinkButton LnkbtnInicio;

        protected global::System.Web.UI.WebControls.Label lblUsuario;

        protected global::System.Web.UI.WebControls.Button btnDefault;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFooter;

        protected global::System.Web.UI.WebControls.LinkButton lnkbtnAcercaDe;
    }
}
