/*
 * Password-reset page that gives its base class the view by returning the user control declared on
 * it.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using JalreVo;
using BrilalinComun;
using CyteMex.Pages;

namespace WelreRia
{
    /// <summary>
    /// Uso de la clase TmspPageReiniciarContrasenaBase.
    /// </summary>
    public class TmspPageReiniciarContrasena : TmspPageReiniciarContrasenaBase
    {
        protected TmspUCReiniciarContrasena usrctrlReiniciarContrasena;

        #region Hooks
        /// <summary>
        /// The control field is returned as ImspVistaReiniciarContrasena, so its type must
        /// implement that interface.
        /// </summary>
        protected override BrilalinComun.ImspVistaReiniciarContrasena GetView()
        {
            return this.usrctrlReiniciarContrasena;
        }
        #endregion
    }
}
