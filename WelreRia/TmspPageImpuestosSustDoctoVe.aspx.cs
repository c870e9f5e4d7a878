/*
 * Lets the user choose which tax on the order held in session as "Bo" is replaced and which tax
 * replaces it, and can store that choice as the default. On first load the page checks a
 * privilege, sets edit, browse or add mode from the "Modo" query value, fills both tax lists, then
 * selects the order's current taxes. On Accept the choice is checked, both taxes are loaded and
 * must be of nature Impuesto, the order is updated, the choice is optionally saved, and control
 * returns to the previous page. In browse mode Accept changes nothing and only navigates back.
 */
using CyteMex;
using CyteMex.Pages;
using ObdeBex;
using System;
using System.Data;
using System.Web.UI.WebControls;
using BrilalinComun;
using JalreVo;
using System.Text;
using LanraDor;
using System.Globalization;

namespace WelreRia {
    public partial class TmspPageImpuestosSustDoctoVe : TmspPage {

        # region Declaración de controles

        # region Controles de combo

        # endregion

        # region Controles de color

        # endregion

        # region Controles de imagen

        # endregion

        # region Controles de usuario

        # endregion

        # region Controles de link

        # endregion

        # region Controles de texto

        # endregion

        # region Controles de botón

        # endregion

        # region Controles de combo
        /// <summary>
        /// Control para mensajes 
        /// </summary>
        protected Label lblMensaje;
        
        /// <summary>
        /// Panel general.
        /// </summary>
        protected Panel pnlGeneral;

        /// <summary>
        /// Label Observaciones.
        /// </summary>
        protected Label lblObservaciones;

        /// <summary>
        /// Label Imp sustituido.
        /// </summary>
        protected Label lblImpSustituido;

        /// <summary>
        /// Label del find imp sustituido.
        /// </summary>
        protected Label lblbrowseImpSustituido;

        /// <summary>
        /// DropDownList para impuesto sustituido.
        /// </summary>
        protected DropDownList drpdnImpSustituido;

        /// <summary>
        /// Label para impuesto sustituto.
        /// </summary>
        protected Label lblImpSustituto;

        /// <summary>
        /// Label para el find.
        /// </summary>
        protected Label lblbrowseImpSustituto;

        /// <summary>
        /// Drop down para impuesto sustituto.
        /// </summary>
        protected DropDownList drpdnImpSustituto;

        /// <summary>
        /// Checkbox para hacer al impuesto predeterminado.
        /// </summary>
        protected CheckBox chkbxPredeterminado;

        /// <summary>
        /// Botón de aceptar.
        /// </summary>
        protected Button btnAceptar;

        /// <summary>
        /// Bóton de cancelar.
        /// </summary>
        protected Button btnCancelar;

        # endregion
        #endregion

        #region Hook methods

        /// <summary>
        /// Supports the page load event.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="e">Event arguments.</param>
        protected override void Page_Load_Hook(object sender, EventArgs e) {
            // Runs on every request, postbacks included, so the message label is assigned before
            // any button handler reports an error.
            SetParams();
            if (!Page.IsPostBack) {
                // Response.Redirect ends the response, so a user without the privilege never
                // reaches the setup steps below.
                VerificarPermisos();
                // Mode is set before the lists are filled; only the visibility and focus of
                // controls depend on it.
                ConfiguraModo();
                ConfigurarPantalla();
                // Must follow ConfigurarPantalla: the selected values must already exist in the
                // bound lists, and the browse labels copy the selected item's text.
                CargarDatosEnPantalla();
            }
        }
         
        private void VerificarPermisos() {
            if (!TmspVerificadorDePrivilegio.VerificarPrivilegio(TmspStrgyVarGlobales.GetInstancia().Usuario, "B66")) {
                Response.Redirect("TmspPageMenuPrincipal.aspx");
            }
        }

        /// <summary>
        /// Método para configurar el modo de manejo de la página (Alto/Consulta).
        /// </summary>
        private void ConfiguraModo() {
            string modo;
            modo = Request.QueryString["Modo"];
            // "alta" leaves controls as the markup defines them; a missing or unknown value
            // throws, so the page cannot load without a valid mode.
            switch (modo) {
                case ("edicion"): InicioEdicion(); break;
                case ("browse"): InicioBrowse(); break;
                case ("alta"): break;
                default: throw new Exception("El modo para la forma de captura es incorrecto.");
            }
        }

        /// <summary>
        /// Establece valores de parámetros.
        /// </summary>
        private void SetParams() {
            // LabelMensajes is the label that SetMensajeError calls in this page write into.
            LabelMensajes = lblMensaje;
        }

        /// <summary>
        /// Pone la página en modo de inicio habilitado.
        /// </summary>
        private void InicioEdicion() {  
            // Edit mode shows the drop-downs and enables the default checkbox, hiding the
            // read-only labels.
            lblbrowseImpSustituido.Visible = false;
            lblbrowseImpSustituto.Visible = false;
            drpdnImpSustituido.Visible = true;
            drpdnImpSustituto.Visible = true;
            chkbxPredeterminado.Enabled = true;
            btnCancelar.Visible = true;
            TmspFocoControl.EstablecerFocoControl(drpdnImpSustituido, this);
        }

        /// <summary>
        /// Pone la página en Modo browse.
        /// </summary>
        private void InicioBrowse() {  
            // Browse mode is the reverse: labels show the chosen names, the lists and Cancel are
            // hidden, and the checkbox cannot change.
            lblbrowseImpSustituido.Visible = true;
            lblbrowseImpSustituto.Visible = true;
            drpdnImpSustituido.Visible = false;
            drpdnImpSustituto.Visible = false;
            btnCancelar.Visible = false;
            chkbxPredeterminado.Enabled = false;
            TmspFocoControl.EstablecerFocoControl(btnAceptar, this);
        }
        # endregion

        # region Métodos de construcción de la pantalla
        
        /// <summary>
        /// Instrucciones para configurar los componentes de la pantalla.
        /// </summary>
        private void ConfigurarPantalla() {
            // Two separate selector instances are loaded so each list gets its own table; both
            // list taxes by IMPUESTO_ID with NOMBRE as the shown text.
            TmspListaDeSeleccionImpuestosTipoImpuesto sImpSust = new TmspListaDeSeleccionImpuestosTipoImpuesto();
            TmspListaDeSeleccionImpuestosTipoImpuesto sImpNuevo = new TmspListaDeSeleccionImpuestosTipoImpuesto();
            sImpSust.ObtenerDatos();
            drpdnImpSustituido.DataValueField = "IMPUESTO_ID";
            drpdnImpSustituido.DataTextField = "NOMBRE";

            sImpNuevo.ObtenerDatos();
            drpdnImpSustituto.DataValueField = "IMPUESTO_ID";
            drpdnImpSustituto.DataTextField = "NOMBRE"; 

            // Agregar el "Ninguno".
            DataRow nuevaFila = sImpSust.DatosSelector.NewRow();
            // A row with IMPUESTO_ID 0 is inserted at index 0 of each table, so "Ninguno" is the
            // first item and the value "0" always exists for CargarDatosEnPantalla and
            // AceptarSelected.
            nuevaFila["IMPUESTO_ID"] = 0;
            nuevaFila["NOMBRE"] = "Ninguno";
            sImpSust.DatosSelector.Rows.InsertAt(nuevaFila, 0);

            // Agregar el "Ninguno".
            nuevaFila = sImpNuevo.DatosSelector.NewRow();
            nuevaFila["IMPUESTO_ID"] = 0;
            nuevaFila["NOMBRE"] = "Ninguno";
            sImpNuevo.DatosSelector.Rows.InsertAt(nuevaFila, 0);

            // Binding happens after the "Ninguno" rows are inserted, so they appear in the lists.
            drpdnImpSustituto.DataSource = sImpNuevo.DatosSelector;
            drpdnImpSustituto.DataBind();

            drpdnImpSustituido.DataSource = sImpSust.DatosSelector;
            drpdnImpSustituido.DataBind();
        }


        
        /// <summary>
        /// Carga datos con los que se inicializan los componentes de la pantalla.
        /// </summary>
        private void CargarDatosEnPantalla() {
            // The order object must already be in session under "Bo"; if it is not, the cast
            // yields null and reading its taxes throws.
            TmspBoPedido bo = (TmspBoPedido)Session["Bo"];

            // An id of 0 selects the "Ninguno" item; any other id is selected by its string form,
            // e.g. id 12 selects the item with value "12".
            if (bo.ImpuestoSustituido.Id != 0) {
                drpdnImpSustituido.SelectedValue = bo.ImpuestoSustituido.Id.ToString(CultureInfo.CurrentCulture);
            } else {
                drpdnImpSustituido.SelectedValue = "0";
            }

            if (bo.ImpuestoSustituido.Id != 0) {
                drpdnImpSustituto.SelectedValue = bo.ImpuestoSustituto.Id.ToString(CultureInfo.CurrentCulture);
            } else {
                drpdnImpSustituto.SelectedValue = "0";
            }

            // Establece los textos de las consultas
            lblbrowseImpSustituido.Text = drpdnImpSustituido.SelectedItem.Text;
            // Copies the shown text of each selected item into the labels used in browse mode.
            lblbrowseImpSustituto.Text = drpdnImpSustituto.SelectedItem.Text;
        }
        # endregion

        # region Métodos para el manejo de la pantalla

        #region Hook Methods
        /// <summary>
        /// Method that allows the configuration of properties in the master page of a web page
        /// </summary>
        protected override void SetParamsMasterPage() {
            FTextoBotonNav = "";
            FMostrarBotonInicio = false;
            TextoPathUbicacion = "Reemplazar impuesto";

            // Names longer than 9 characters are cut: a 12-character name shows as its first 9
            // characters followed by "...".
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9) {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
            } else {
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            }

            // The page title joins the system and company names with " - ".
            FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema + " - " + TmspStrgyVarGlobales.GetInstancia().Empresa;
            FMostrarLinkArriba = false;
        }
        # endregion
        # endregion

        # region Eventos de los Buttons

        /// <summary>
        /// Procedimiento de botón aceptar.
        /// </summary>
        /// <param name="sender">Objeto que manda a llamar.</param>
        /// <param name="e">Eventual arguments.</param>
        protected void btnAceptar_Click(object sender, EventArgs e) {
            // All validation and saving is in AceptarSelected.
            AceptarSelected();
        }

        /// <summary>
        /// Procedimiento de botón cancelar.
        /// </summary>
        /// <param name="sender">Objeto que manda a llamar.</param>
        /// <param name="e">Eventual arguments.</param>
        protected void btnCancelar_Click(object sender, EventArgs e) {
            // Reloads the lists from the order before leaving; the order object is not changed on
            // this path.
            CargarDatosEnPantalla();
            RegresarPaginaAnterior();
        }
        # endregion

        # region Métodos para el manejo de componentes visuales de la vista

        /// <summary>
        /// Método para aceptar.
        /// </summary>
        private void AceptarSelected() {
            // In browse mode the checks and updates are skipped and only the return below runs.
            if (Request.QueryString["Modo"] != "browse") { 
                TmspBoPedido bo = (TmspBoPedido)Session["Bo"];

                int filtroIdImpuestoSustituido;
                int filtroIdImpuestoNuevo;

                // "0" is the value of the "Ninguno" item; other values are parsed from
                // IMPUESTO_ID, so int.Parse receives only numbers bound from the lists.
                if (drpdnImpSustituido.SelectedValue == "0") {
                    filtroIdImpuestoSustituido = 0; // Ninguno.
                } else {
                    filtroIdImpuestoSustituido = int.Parse(drpdnImpSustituido.SelectedValue);    
                }
                
                if (drpdnImpSustituto.SelectedValue == "0") {    
                    filtroIdImpuestoNuevo = 0; // Ninguno.
                } else {  
                    filtroIdImpuestoNuevo = int.Parse(drpdnImpSustituto.SelectedValue);
                }

                // The first three checks work on ids only. Replaced 0 with new 7 fails here;
                // replaced 7 with new 0 fails at the next check; 7 with 7 fails at the third. Both
                // 0 passes all three and goes on to retrieval.
                if (filtroIdImpuestoNuevo != 0 && filtroIdImpuestoSustituido == 0) {
                    StringBuilder mostrarMensaje = new StringBuilder();
                    mostrarMensaje.AppendLine("El impuesto a reemplazar del pedido no ha sido indicado.");
                    SetMensajeError(mostrarMensaje.ToString());
                    return;
                }

                // Each failing check shows its message and returns, so the order in session is
                // left unchanged and the user stays on the page.
                if (filtroIdImpuestoSustituido != 0 && filtroIdImpuestoNuevo == 0) { 
                    StringBuilder mostrarMensaje = new StringBuilder();
                    mostrarMensaje.AppendLine("El impuesto nuevo del pedido no ha sido indicado.");
                    SetMensajeError(mostrarMensaje.ToString());
                    return;
                }

                // Catches choosing the same tax on both sides, e.g. 7 and 7.
                if (filtroIdImpuestoSustituido != 0 && filtroIdImpuestoNuevo != 0 && filtroIdImpuestoSustituido == filtroIdImpuestoNuevo) {
                    SetMensajeError("La tasa de impuesto reemplazada del pedido debe ser diferente a la tasa nueva.");
                    return;
                }

                TmspBoImpuesto impSustituido = new TmspBoImpuesto();
                
                // Loads the replaced tax by id; its TipoImpuesto.Naturaleza decides whether it may
                // be used.
                impSustituido.Recuperar(filtroIdImpuestoSustituido, false);

                // Only taxes of nature Impuesto are accepted; any other nature, such as a
                // withholding, stops with a message.
                if (impSustituido.TipoImpuesto.Naturaleza != TmspCommon.TmspNaturalezaImpuestoType.Impuesto) {
                    SetMensajeError("La tasa de impuesto reemplazada del pedido no debe ser una retención.");
                    return;
                }

                TmspBoImpuesto impNuevo = new TmspBoImpuesto();
                
                impNuevo.Recuperar(filtroIdImpuestoNuevo, false);

                if (impNuevo.TipoImpuesto.Naturaleza != TmspCommon.TmspNaturalezaImpuestoType.Impuesto) {
                    SetMensajeError("La tasa de impuesto del pedido no debe ser una retención.");
                    return;
                }

                // Both taxes are assigned to the order only after both pass, so a failure never
                // leaves it half updated.
                bo.ImpuestoSustituido = impSustituido;
                bo.ImpuestoSustituto = impNuevo;

                // Saving defaults follows the order update and only happens when every check
                // passed.
                GuardarValores();
            }
            
            // Reached in browse mode and after a successful update; failed checks return earlier
            // and skip it.
            RegresarPaginaAnterior();
        }

        /// <summary>
        /// Guarda los impuestos predeterminados en el registry.
        /// </summary>
        private void GuardarValores() {
            // Nothing is stored unless the user ticked the default checkbox.
            if (chkbxPredeterminado.Checked) {
                TmspBoUsuario lUsuario = TmspStrgyVarGlobales.GetInstancia().Usuario;
                TmspPersistorOpcion persistor = new TmspPersistorOpcion();
                // The option path is built from the user name, the fixed segment "Ventas" and the
                // current company id, so defaults are kept per user and company.
                TmspOpcion opcion = new TmspOpcion("\\" + lUsuario.Nombre + "\\" + "Ventas" + "\\" + TmspStrgyVarGlobales.GetInstancia().EmpresaId,
                "dummy");
                opcion.GuardarEnRegistry = true;
                opcion.Nombre = "Impuesto sustituido";
                opcion.ValorString = drpdnImpSustituido.SelectedValue;
                // The stored value is the list's value string, so "Ninguno" is saved as "0".
                persistor.Guardar(opcion);

                // The same option object is reused with a new name and value, writing a second
                // entry under the same path.
                opcion.Nombre = "Impuesto sustituto";
                opcion.ValorString = drpdnImpSustituto.SelectedValue;
                persistor.Guardar(opcion);
            }
        }
        # endregion
        
    }
}
