using CyteMex;
using CyteMex.Pages;
using JalreVo;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace WelreRia {
    public partial class TmspPageError : TmspPageErrorBase {

        # region Declaración de controles

        # region Controles de color
        /// <summary>
        /// Control Head.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlHead Head1;

        /// <summary>
        /// Control Form.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        # endregion

        # region Controles de imagen

        # endregion

        # region Controles de botón

        # endregion

        # region Controles de combo

        # endregion

        # region Controles de usuario

        /// <summary>
        /// Control con el usuario para los usuarios. 
        /// </summary>
        protected TmspUCError usrctrlError;
        # endregion

        # region Controles de link

        # endregion

        # region Controles de texto

        # endregion

        # region Controles de cuadricula

        # endregion

        # region Controles de panel

        # endregion
        # endregion

        # region Métodos GetView y Controlador

        /// <summary>
        /// Returns the view for the error login page.
        /// </summary>
        /// <returns>View for the login page.</returns>
        protected override ImspVistaError GetView() {
            // The error user control declared above is the view handed back to the base page.
            // ASP.NET assigns this protected field from the control with the same ID in the page
            // markup, so that control must keep the ID usrctrlError.
            return usrctrlError;
        }
        # endregion
    }
}
