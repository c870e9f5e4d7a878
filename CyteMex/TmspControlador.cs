/*
 * Drives the multi-page login flow. The page list always starts with the login page, derived
 * controllers append their own pages, and FPasoActual indexes the current one. SiguientePaso
 * redirects to the next page; past the last page it runs FinalizarProceso, saves the
 * remembered-login cookie, issues the forms-authentication cookie and goes to Default.aspx.
 * PasoAnterior steps back, and VerificarEsPaginaSiguiente lets a page restart the flow when it is
 * reached out of order. Restarts and errors share LimpiarSesion, which removes the registered
 * session variables and disconnects the databases.
 */
using System;
using System.Collections.Generic;
using System.Web;
using BrilalinComun;

namespace CyteMex
{
    /// <summary>
    /// Controlador del proceso de entrada: lleva la lista de páginas (login, contraseña, empresa,
    /// sucursal), avanza, regresa o reinicia el proceso, y recuerda los datos de la última entrada.
    /// </summary>
    public abstract class TmspControlador
    {
        private const string PAGINA_LOGIN = "TmspPageLogin.aspx";
        private const string COOKIE_DATOS = "DatosLogin";

        /// <summary>
        /// Index 0 is the login page; with three appended pages, steps 1 to 3 are those pages and
        /// the fourth SiguientePaso finishes the process.
        /// </summary>
        public List<TmspValorDescripcion> FListaPaginas;
        /// <summary>
        /// Starts at 0, the login page.
        /// </summary>
        private int FPasoActual;
        /// <summary>
        /// Session keys removed on restart or error, without duplicates.
        /// </summary>
        private readonly List<string> FVarsSesion = new List<string>();

        public Dictionary<string, string> DatosPersistentesControlador { get; set; }

        protected TmspControlador()
        {
            FListaPaginas = new List<TmspValorDescripcion>();
            FListaPaginas.Add(new TmspValorDescripcion(PAGINA_LOGIN, "Login"));
            // Reads the request cookie, so a current HttpContext is required when the controller
            // is built.
            DatosPersistentesControlador = LeerDatosPersistentes();
        }

        //Se ejecuta cuando ya no hay más páginas en el proceso
        protected abstract void FinalizarProceso();

        protected HttpContext Contexto
        {
            get { return HttpContext.Current; }
        }

        public void SiguientePaso()
        {
            // With four pages, advancing from step 3 reaches 4, equal to Count, so the process
            // finishes instead of redirecting.
            FPasoActual++;
            if (FPasoActual < FListaPaginas.Count)
            {
                // Redirect(url) ends the current response.
                Contexto.Response.Redirect(FListaPaginas[FPasoActual].Valor);
                return;
            }
            try
            {
                // Only TmspException is caught; it sends the user back to login with the message.
                FinalizarProceso();
            }
            catch (TmspException ex)
            {
                ErrorEnPaso(ex);
                return;
            }
            // The cookie is saved only after FinalizarProceso succeeds; SetAuthCookie with false
            // issues a non-persistent cookie and needs Usuario assigned.
            GuardarDatosPersistentes();
            System.Web.Security.FormsAuthentication.SetAuthCookie(TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre, false);
            Contexto.Response.Redirect("Default.aspx");
        }

        public void PasoAnterior()
        {
            // Going back from the first page after login restarts the whole flow, which also
            // clears the session, instead of only returning to login.
            if (FPasoActual <= 1)
            {
                ReiniciarProceso();
                return;
            }
            FPasoActual--;
            Contexto.Response.Redirect(FListaPaginas[FPasoActual].Valor);
        }

        public void ReiniciarProceso()
        {
            LimpiarSesion();
            Contexto.Response.Redirect(PAGINA_LOGIN);
        }

        //Si la página pedida no es la del paso actual, se reinicia el proceso
        public void VerificarEsPaginaSiguiente(string APagina)
        {
            // A step past the end of the list, as after finishing, also restarts; page names are
            // compared ignoring case.
            if (FPasoActual >= FListaPaginas.Count ||
                !string.Equals(FListaPaginas[FPasoActual].Valor, APagina, StringComparison.OrdinalIgnoreCase))
            {
                ReiniciarProceso();
            }
        }

        public void RegistrarVarSesion(string ANombreVariable)
        {
            if (!FVarsSesion.Contains(ANombreVariable))
                FVarsSesion.Add(ANombreVariable);
        }

        public void ErrorEnPaso(TmspException AException)
        {
            LimpiarSesion();
            // Set after LimpiarSesion so the clearing cannot remove it; the query flag tells the
            // login page to show it.
            Contexto.Session["ErrorEnPaso"] = AException.MessageBrilalin;
            Contexto.Response.Redirect(PAGINA_LOGIN + "?ErrorEnPaso=1");
        }

        private void LimpiarSesion()
        {
            // Only registered names are removed; other session keys remain.
            foreach (string lVariable in FVarsSesion)
                Contexto.Session.Remove(lVariable);
            TmspStrgyVarGlobales lStvg = TmspStrgyVarGlobales.GetInstancia();
            if (lStvg.ListaSesionesBD != null)
            {
                // Disconnects before clearing; assigning null also publishes null to the session
                // under "ListaBDs".
                lStvg.ListaSesionesBD.DesconectarSesiones();
                lStvg.ListaSesionesBD = null;
            }
        }

        //Datos de la última entrada (usuario, conexión, empresa, sucursal) en una cookie
        private Dictionary<string, string> LeerDatosPersistentes()
        {
            Dictionary<string, string> lDatos = new Dictionary<string, string>();
            HttpCookie lCookie = Contexto.Request.Cookies[COOKIE_DATOS];
            // With no cookie or no subkeys the dictionary stays empty; a missing subkey becomes an
            // empty string.
            if (lCookie != null && lCookie.HasKeys)
            {
                foreach (string lLlave in new[] { "Usuario", "Conexion", "Empresa", "Sucursal" })
                    lDatos[lLlave] = HttpUtility.UrlDecode(lCookie.Values[lLlave] ?? string.Empty);
            }
            return lDatos;
        }

        private void GuardarDatosPersistentes()
        {
            TmspStrgyVarGlobales lStvg = TmspStrgyVarGlobales.GetInstancia();
            HttpCookie lCookie = new HttpCookie(COOKIE_DATOS);
            // Values are URL-encoded here and decoded in LeerDatosPersistentes; Convert.ToString
            // turns a missing Conexion session value into an empty string.
            lCookie.Values["Usuario"] = HttpUtility.UrlEncode(lStvg.Usuario.Nombre);
            lCookie.Values["Conexion"] = HttpUtility.UrlEncode(Convert.ToString(Contexto.Session["Conexion"]));
            lCookie.Values["Empresa"] = HttpUtility.UrlEncode(lStvg.Empresa);
            lCookie.Values["Sucursal"] = HttpUtility.UrlEncode(lStvg.Sucursal);
            // Expiring 30 days after the save keeps the data across browser restarts.
            lCookie.Expires = DateTime.Now.AddDays(30);
            Contexto.Response.Cookies.Add(lCookie);
        }
    }
}
