/*
 * Shows one customer read-only in an ASP.NET Web Forms page and links to that customer's related
 * pages. The overrides of the catalog base class share the business object stored in
 * Session["Bo"], which must hold a TmspBoCliente: a null value fails on Recuperar or on Id, and
 * any other type makes the cast throw. ConfigurarPantalla hides the rows and links that don't
 * apply to the customer. CargarDatosEnPantalla reloads the object and fills the labels. Each link
 * handler redirects with the customer Id, and some first store the name in session for the target
 * page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ObdeBex;
using CyteMex;
using BrilalinComun;
using ElteVel;
using DorreRel;
using LanraDor;
using JalreVo;
using CyteMex.Pages;
using ObdeBex.Dts;

namespace WelreRia
{
    public class TmspPageCliente : TmspPageCRUDCatalogo
    {
        protected TmspUCCapturaAcciones usrctrlAcciones;
        protected System.Web.UI.WebControls.Label lblMensaje;
        protected System.Web.UI.WebControls.LinkButton lnkbtnNuevaVisita;
        protected System.Web.UI.WebControls.LinkButton lnkbtnCartera;
        protected System.Web.UI.WebControls.LinkButton lnkbtnVisitas;
        protected System.Web.UI.WebControls.LinkButton lnkbtnPedidos;
        protected global::System.Web.UI.WebControls.LinkButton lnkbtnCobros;
        protected System.Web.UI.WebControls.Panel pnlGeneral;
        protected System.Web.UI.WebControls.Label lblNombre;
        protected System.Web.UI.HtmlControls.HtmlAnchor aClienteSuspendido;
        protected System.Web.UI.WebControls.Label lblContacto;
        protected System.Web.UI.WebControls.Label lblBrowseContacto;
        protected System.Web.UI.WebControls.Label lblTelefono;
        protected System.Web.UI.WebControls.Label lblBrowseTelefono;
        protected System.Web.UI.WebControls.Label lblEmail;
        protected System.Web.UI.WebControls.Label lblBrowseEmail;
        protected System.Web.UI.WebControls.Label lblDireccion;
        protected System.Web.UI.WebControls.Label lblBrowseDireccion;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trSaldo;
        protected System.Web.UI.WebControls.Label lblSaldoActual;
        protected System.Web.UI.WebControls.Label lblBrowseSaldoActual;
        protected System.Web.UI.WebControls.Label lblMonedaSaldoActual;
        protected System.Web.UI.HtmlControls.HtmlTableRow trCredito;
        protected System.Web.UI.WebControls.Label lblCredDisponible;
        protected System.Web.UI.WebControls.Label lblBrowseCreditoDisp;
        protected System.Web.UI.WebControls.Label lblMonedaCreditoDisp;
        protected global::System.Web.UI.WebControls.Panel pnlRazonesSusp;
        protected global::System.Web.UI.WebControls.Label lblTituloRazonesSusp;
        protected global::System.Web.UI.WebControls.Label lblBrowseRazonesSuspension;

        #region Metodos de la clase base
        protected override void SetParamsCRUD()
        {
            // FTypeBo is set to TmspBoCliente, the same type every handler casts Session["Bo"] to.
            FUCCapturaAcciones = usrctrlAcciones;
            LabelMensajes = lblMensaje;
            FTypeBo = typeof(TmspBoCliente);
        }
        /// <summary>
        /// The suspension panel and its marker start hidden here. CargarDatosEnPantalla shows them
        /// only for an existing customer suspended from sales.
        /// </summary>
        protected override void InicioBrowse()
        {
            lblNombre.Visible = true;
            lblBrowseContacto.Visible = true;
            lblBrowseTelefono.Visible = true;
            lblBrowseEmail.Visible = true;
            lblBrowseDireccion.Visible = true;
            lblBrowseSaldoActual.Visible = true;
            lblBrowseCreditoDisp.Visible = true;
            pnlRazonesSusp.Visible = false;
            aClienteSuspendido.Visible = false;
        }
        protected override void ConfigurarPantalla()
        {
            // The object is reloaded with Recuperar so the visibility checks below use current
            // values, not whatever was cached in session.
            TmspBoCliente lBoCliente = (TmspBoCliente)(this.Session["Bo"]);
            lBoCliente.Recuperar();
            TmspBoPreferenciasEmpresa lBoPref = new TmspBoPreferenciasEmpresa();
            lBoPref.Recuperar();
            if (lBoCliente.EsClienteNuevo)
                trSaldo.Visible = false;
            // The credit row is hidden when any of three things holds: the customer is new, the
            // limit is zero, or company preferences turn off limit checking. For example, an
            // existing customer with LimiteCredito 0 still loses the row.
            if (lBoCliente.EsClienteNuevo || lBoCliente.LimiteCredito == 0 || !lBoPref.VerificarLimiteCredito)
                trCredito.Visible = false;
            if (lBoCliente.EsClienteNuevo)
                lnkbtnCartera.Enabled = false;
        }
        protected override void CargarDatosEnPantalla()
        {
            TmspBoCliente lBoCliente = (TmspBoCliente)(this.Session["Bo"]);
            lBoCliente.Recuperar();
            lBoCliente.CargarCargosyPlazos(null);
            // Every value is HTML-encoded before it goes into a label. The address label below
            // also carries a literal <br />, so its pieces are encoded one by one and the tag is
            // added unencoded.
            lblNombre.Text = HttpUtility.HtmlEncode(lBoCliente.Nombre);
            if (!lBoCliente.EsClienteNuevo)
            {
                lblBrowseContacto.Text = HttpUtility.HtmlEncode(lBoCliente.Contacto);
                lblBrowseTelefono.Text = HttpUtility.HtmlEncode(lBoCliente.ObtenerDireccionPrincipal().Telefono);
                lblBrowseEmail.Text = HttpUtility.HtmlEncode(lBoCliente.EmailImp);
            }
            else
            {
                lblBrowseContacto.Text = string.Empty;
                lblBrowseTelefono.Text = string.Empty;
                lblBrowseEmail.Text = string.Empty;
            }
            if (!lBoCliente.EsClienteNuevo)
            {
                // DireccionImp holds address parts separated by '@'. The first part goes on its
                // own line, and later parts are appended only when present and non-empty. For
                // example, "Calle 1@Centro@Monterrey@NL@64000" becomes "Calle 1<br />Centro,
                // Monterrey, NL CP: 64000", and "Calle 1" alone becomes "Calle 1<br />".
                string[] valores = lBoCliente.DireccionImp.Split('@');
                string lTextoDireccion = HttpUtility.HtmlEncode(valores[0]) + "<br />";

                if (valores.Length > 1 && !string.IsNullOrEmpty(valores[1])) lTextoDireccion = lTextoDireccion + HttpUtility.HtmlEncode(valores[1]);
                if (valores.Length > 2 && !string.IsNullOrEmpty(valores[2])) lTextoDireccion = lTextoDireccion + ", " + HttpUtility.HtmlEncode(valores[2]);
                if (valores.Length > 3 && !string.IsNullOrEmpty(valores[3])) lTextoDireccion = lTextoDireccion + ", " + HttpUtility.HtmlEncode(valores[3]);
                if (valores.Length > 4 && !string.IsNullOrEmpty(valores[4])) lTextoDireccion = lTextoDireccion + " CP: " + HttpUtility.HtmlEncode(valores[4]);
                lblBrowseDireccion.Text = lTextoDireccion;
            }
            else lblBrowseDireccion.Text = string.Empty;

            // The custom format "$#,##0.00" puts the dollar sign before the number and adds
            // thousands separators. For example, 1234.5 gives "$1,234.50" and -50 gives "-$50.00".
            // The balance is filled in for new customers too, but ConfigurarPantalla hides that
            // row for them.
            lblBrowseSaldoActual.Text = lBoCliente.ResumenDeActividades.ClienteSaldo.ToString("$#,##0.00");
            lblBrowseCreditoDisp.Text = lBoCliente.ResumenDeActividades.ClienteCreditoDisponible.ToString("$#,##0.00");
            // The currency symbol appears next to the amounts only for a non-local currency. For
            // the local currency it is cleared, so an earlier value doesn't stay behind.
            if (!lBoCliente.Moneda.EsMonedaLocal)
            {
                lblMonedaSaldoActual.Text = HttpUtility.HtmlEncode(lBoCliente.Moneda.Simbolo);
                lblMonedaCreditoDisp.Text = HttpUtility.HtmlEncode(lBoCliente.Moneda.Simbolo);
            }
            else
            {
                lblMonedaSaldoActual.Text = string.Empty;
                lblMonedaCreditoDisp.Text = string.Empty;
            }

            // The suspension reasons come from TmspRazonesSuspensionClienteMer and are turned into
            // a single label text by FormatearLista. Otherwise the text is cleared and the panel
            // and marker are hidden again.
            if (lBoCliente.SuspendidoVentas && !lBoCliente.EsClienteNuevo)
            {
                TmspRazonesSuspensionClienteMer lMerRazones = new TmspRazonesSuspensionClienteMer();
                lblBrowseRazonesSuspension.Text = TmspMensajesWeb.FormatearLista(
                                                    lMerRazones.RazonesSuspensionCliente(
                                                            lBoCliente));
                pnlRazonesSusp.Visible = true;
                aClienteSuspendido.Visible = true;
            }
            else
            {
                lblBrowseRazonesSuspension.Text = string.Empty;
                pnlRazonesSusp.Visible = false;
                aClienteSuspendido.Visible = false;
            }
        }
        /// <summary>
        /// Left empty because the page takes no input to copy back into the business object.
        /// </summary>
        protected override void CargarDatosEnBo()
        {}
        protected override void SetParamsMasterPage()
        {
            base.SetParamsMasterPage();
            this.TextoPathUbicacion = "Cliente";
            // User names longer than nine characters are cut to nine, with "..." added. For
            // example, "Administrador" (13 characters) is shown as "Administr...".
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9) + "...";
            else
                TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            // The page title joins the system and company names as "Sistema - Empresa".
            this.FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema + " - " +
                                 TmspStrgyVarGlobales.GetInstancia().Empresa;            
        }
        protected override void RegistrarScripts()
        {
            // The last argument is false because the string already includes the script tag. The
            // key "TmspToggleAccionesScript", together with the page type, keeps the include from
            // being registered twice.
            Page.ClientScript.RegisterStartupScript(this.GetType(), "TmspToggleAccionesScript", "<script type=\"text/javascript\" src=\"./js/ToggleMenu-min.js\"></script>", false);            
        }
        #endregion

        protected void lnkbtnCartera_Click(object sender, EventArgs e)
        {
            TmspBoCliente lBoCliente = (TmspBoCliente)(this.Session["Bo"]);
            // Response.Redirect(string) ends the current response, so code after it in this
            // handler would not run.
            Response.Redirect("TmspPageCartera.aspx?Id=" + lBoCliente.Id.ToString());
        }

        protected void lnkbtnPedidos_Click(object sender, EventArgs e)
        {
            TmspBoCliente lBoCliente = (TmspBoCliente)(this.Session["Bo"]);
            // HttpSessionState.Add overwrites an existing "NombreCliente" entry, so visiting
            // several customers leaves only the most recent name.
            this.Session.Add("NombreCliente", lBoCliente.Nombre);
            Response.Redirect("TmspPageVisorPedidos.aspx?Id=" + lBoCliente.Id.ToString());
        }

        protected void lnkbtnCobros_Click(object sender, EventArgs e)
        {
            TmspBoCliente lBoCliente = (TmspBoCliente)(this.Session["Bo"]);
            this.Session.Add("NombreCliente", lBoCliente.Nombre);
            Response.Redirect("TmspPageVisorCobros.aspx?Id=" + lBoCliente.Id.ToString());
        }

        protected void lnkbtnVisitas_Click(object sender, EventArgs e)
        {
            TmspBoCliente lBoCliente = (TmspBoCliente)(this.Session["Bo"]);
            this.Session.Add("NombreCliente", lBoCliente.Nombre);
            Response.Redirect("TmspPageVisorVisitas.aspx?Id=" + lBoCliente.Id.ToString());
        }

        protected void lnkbtnNuevaVisita_Click(object sender, EventArgs e)
        {
            TmspBoCliente lBoCliente = (TmspBoCliente)(this.Session["Bo"]);
            // Unlike the other handlers, this one stores no name in session. It passes only the Id
            // and the query flags LeerBd=false and Modo=alta to the visit page.
            Response.Redirect("TmspPageVisita.aspx?Id=" + lBoCliente.Id.ToString() + "&LeerBd=false&Modo=alta");
        }
    }
}
