using System.Web.UI;

namespace BrilalinComun
{
    /// <summary>
    /// Foco inicial de un control y desplazamiento a un ancla al cargar la página.
    /// </summary>
    public static class TmspFocoControl
    {
        /// <summary>
        /// Skips null or invisible controls, since an invisible control is not rendered and there
        /// is nothing to focus.
        /// </summary>
        public static void EstablecerFocoControl(Control AControl, Page APage)
        {
            if (AControl != null && AControl.Visible)
                APage.SetFocus(AControl);
        }

        public static void MoverScroll(Page APage, string AAncla)
        {
            // The fixed key means only the first registration per page is emitted. Quotes are
            // removed so the anchor cannot end the JavaScript string early.
            APage.ClientScript.RegisterStartupScript(APage.GetType(), "MoverScroll",
                "window.location.hash = '" + AAncla.Replace("'", "") + "';", true);
        }
    }
}

namespace JalreVo.Functions
{
    /// <summary>
    /// Mismo ayudante bajo el espacio de nombres de los controles.
    /// </summary>
    public static class TmspFocoControl
    {
        /// <summary>
        /// Forwards unchanged to BrilalinComun.TmspFocoControl.
        /// </summary>
        public static void EstablecerFocoControl(Control AControl, Page APage)
        {
            BrilalinComun.TmspFocoControl.EstablecerFocoControl(AControl, APage);
        }
    }
}
