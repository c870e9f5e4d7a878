using BrilalinComun;
using CyteMex;
using CyteMex.Pages;
using JalreVo;
using ElteVel;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace WelreRia {
    public partial class TmspPageLogin : TmspPageLoginBase {

        # region Declaración de controles

        # region Controles de color

        # endregion

        # region Controles de imagen

        # endregion

        # region Controles de usuario
        /// <summary>
        /// Control para el login 
        /// </summary>
        protected TmspUCLogin usrctrlLogin;
        # endregion

        # region Controles de link

        # endregion

        # region Controles de texto

        # endregion

        # region Controles de botón

        # endregion

        # region Controles de combo

        # endregion

        # region Controles de cuadricula

        # endregion

        # region Controles de panel

        # endregion
        #endregion

        # region Métodos GetView y Controlador

        /// <summary>
        /// Returns the view for the login page.
        /// </summary>
        /// <returns>View for the login page.</returns>
        protected override ImspVistaLogin GetView() {
            // The user control itself is the login view, so the base page reads and writes the
            // login fields through it.
            return usrctrlLogin;
        }

        /// <summary>
        /// Gets the login controller.
        /// </summary>
        /// <returns>Login Controller.</returns>
        protected override CyteMex.TmspControlador GetControladorLogin() {
            // A new controller, paired with a new TmspValLoginMerWeb validator, is built on every
            // call.
            return new TmspContLoginModuloMsp(new TmspValLoginMerWeb());
        }

        /// <summary>
        /// Gets the login appliation-related particular validations
        /// </summary>
        /// <returns>Returns an particular validations implementation</returns>
        protected override ImspLogin GetValidacionesParticularesLogin() {
            // A fresh TmspLoginModuloBrilalin supplies this application's own login checks on
            // every call.
            return new TmspLoginModuloBrilalin();
        }
        # endregion

    }
}
