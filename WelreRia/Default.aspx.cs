using CyteMex;
using CyteMex.Pages;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BrilalinComun;
using LanraDor;
using ObdeBex;

namespace WelreRia {
    public partial class Default : TmspPage {
        #region Hooks Methods

        /// <summary>
        /// Supports the page load event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        protected override void Page_Load_Hook(object sender, EventArgs e) {
            // Only the first GET creates the session calculators. Response.Redirect then ends the
            // request, so nothing after it runs.
            if (!Page.IsPostBack) {
                CrearObjetosDeSesion();
                Response.Redirect("TmspPageMenuPrincipal.aspx");
            }
        }

        /// <summary>
        /// Method that allows the configuration of properties in the master page of a web page
        /// </summary>
        protected override void SetParamsMasterPage() {
            FMostrarBotonNav = false;
            TextoPathUbicacion = "Validar";

            // Longer names are cut to fit. A 12-character name shows its first 9 characters
            // followed by "...".
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9) {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
            } else {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            }

            FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema + " - " + TmspStrgyVarGlobales.GetInstancia().Empresa;
        }
        #endregion

        #region Metodos auxiliares

        /// <summary>
        /// TmspPageCRUDPartida casts these session entries directly, so they must exist before a
        /// partida is edited.
        /// </summary>
        private void CrearObjetosDeSesion() {
            // Crear instancias de la base de datos
            this.Session["CalcPrecioArtCli"] = new TmspCalcPrecioArtCliSp();
            this.Session["CalcDsctoArt"] = new TmspCalcDsctoArtSp();
            
        }
        #endregion
    }
}
