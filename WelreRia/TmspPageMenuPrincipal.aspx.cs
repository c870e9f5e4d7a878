using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Schema;
using BrilalinComun;
using LanraDor;
using CyteMex.Pages;
using CyteMex;

namespace WelreRia {
    public partial class TmspPageMenuPrincipal : TmspPage {

        # region Declaración de controles

        # region Controles de color

        # endregion

        # region Controles de imagen

        # endregion

        # region Controles de usuario

        # endregion

        # region Controles de link
        
        # endregion

        # region Controles de texto
        /// <summary>
        /// Control que muestra la empresa.
        /// </summary>
        protected Label lblEmpresaEnUso;    
        #endregion

        # region Controles de botón
            
        #endregion

        # region Controles de combo

        # endregion

        # region Controles de cuadricula
        /// <summary>
        /// Control que muestra el visor de clientes.
        /// </summary>
        protected LinkButton lnkbtnClientes;

        /// <summary>
        /// Control que muestra el visor de visitas.
        /// </summary>
        protected LinkButton lnkbtnVisitas;

        /// <summary>
        /// Control que muestra el visor de pedidos.
        /// </summary>
        protected LinkButton lnkbtnPedidos;

        /// <summary>
        /// Control que muestra los cobros
        /// </summary>
        protected LinkButton lnkbtnCobros; 
        # endregion

        # region Controles de panel

        # endregion
        # endregion

        #region Hook methods

        /// <summary>
        /// Supports the page load event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event arguments</param>
        protected override void Page_Load_Hook(object sender, EventArgs e) {
            // This runs on every load. The company label is filled first, then the master page's
            // about button is shown.
            MostrarEmpresa();
            MostrarLnkBtnAcercaDe();            
        }

        /// <summary>
        /// Shows the picture of the acerca de button
        /// </summary>
        private void MostrarLnkBtnAcercaDe() {
            // The about button lives on the master page, so it is looked up by id on Page.Master.
            // The cast throws InvalidCastException if a control with that id exists but is not a
            // LinkButton.
            LinkButton lnkbtnAcercaDe = (LinkButton) this.Page.Master.FindControl("lnkbtnAcercaDe");
            if (lnkbtnAcercaDe != null) {
               lnkbtnAcercaDe.Visible = true;
            } else {
               // A missing control stops the page instead of being ignored, so a renamed id in the
               // master page shows up at once.
               throw new ApplicationException("No se pudo encontrar el control LinkButton del Acerca de.");
            }            
        }

        /// <summary>
        /// Metodo para mostrar la empresa en la caja de texto
        /// </summary>
        private void MostrarEmpresa() {
            // When Empresa is null the label keeps the text from the markup.
            if (TmspStrgyVarGlobales.GetInstancia().Empresa != null) {
                lblEmpresaEnUso.Text = TmspStrgyVarGlobales.GetInstancia().Empresa;
            }
        }

        /// <summary>
        /// Method that allows the configuration of properties in the master page of a web page
        /// </summary>
        protected override void SetParamsMasterPage() {
            // This is the start page, so the navigation button reads "Salir" and the home button
            // is hidden.
            FTextoBotonNav = "Salir";
            FMostrarBotonInicio = false;
            TextoPathUbicacion = "Inicio";

            // Names longer than 9 characters are cut to 9 plus "...". For example "ABCDEFGHIJK"
            // shows as "ABCDEFGHI...", while a name of exactly 9 characters stays whole.
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9) {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
            } else {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            }
            
            FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema;
            FMostrarLogo = true;
            FMostrarLinkArriba = false;
        }

        /// <summary>
        /// Allows the return to the previous page (or the menu) 
        /// of the application.
        /// </summary>
        protected override void RegresarPaginaAnterior() {
            // On this page the navigation button logs out. Response.Redirect ends the response, so
            // the sign-out and the session abandon must come before it.
            System.Web.Security.FormsAuthentication.SignOut();
            Session.Abandon();
            Response.Redirect("TmspPageLogin.aspx");
        }
        # endregion
        
        #region Métodos de eventos Click
        /// <summary>
        /// Procedimiento de la entrada de consulta a visor de pedidos.
        /// </summary>
        /// <param name="sender">Objeto de llamada.</param>
        /// <param name="e">Eventual arguments</param>
        protected void lnkbtnPedidos_Click(object sender, EventArgs e) {
            Response.Redirect("TmspPageVisorPedidos.aspx");
        }

        /// <summary>
        /// Procedimiento de la entrada de consulta de visor de clientes.
        /// </summary>
        /// <param name="sender">Objeto de llamada.</param>
        /// <param name="e">Eventual arguments</param>
        protected void lnkbtnClientes_Click(object sender, EventArgs e) {
            Response.Redirect("TmspPageVisorClientes.aspx");
        }

        /// <summary>
        /// Opens the visits viewer. The redirect ends the request.
        /// </summary>
        protected void lnkbtnVisitas_Click(object sender, EventArgs e) {
            Response.Redirect("TmspPageVisorVisitas.aspx");
        } 

        /// <summary>
        /// Procedimiento de la entrada de consulta a visor de cobros.
        /// </summary>
        /// <param name="sender">Objeto de llamada.</param>
        /// <param name="e">Eventual arguments</param>
        protected void lnkbtnCobros_Click(object sender, EventArgs e) {
            Response.Redirect("TmspPageVisorCobros.aspx");
        }
        #endregion
    }
}
