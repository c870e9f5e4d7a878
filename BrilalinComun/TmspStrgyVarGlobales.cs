/*
 * Keeps per-user global state: each ASP.NET session gets its own instance, stored in the session
 * under "StrgyVarGlobales", and outside a request (no HttpContext or no session) all callers share
 * one process-wide instance. Usuario and ListaSesionesBD are kept in a private dictionary, and
 * when assigned during a request they are also copied into the session under their own key names.
 * The remaining properties are plain auto-properties of the instance. GetSesion passes the lookup
 * on to ListaSesionesBD, so a list must be assigned before any database session is requested.
 */
using System.Collections.Generic;
using System.Web;

namespace BrilalinComun
{
    /// <summary>
    /// Variables globales del usuario conectado. En la aplicación web se guardan en la sesión
    /// de ASP.NET (Usuario en Session["Usuario"] y las bases de datos en Session["ListaBDs"]);
    /// fuera de una petición web se usa una sola instancia del proceso.
    /// </summary>
    public class TmspStrgyVarGlobales
    {
        public enum EnumSesion
        {
            Config,
            Metadatos,
            Empresa
        }

        /// <summary>
        /// Shared by every caller outside a request; created on the first GetInstancia call that
        /// finds no session.
        /// </summary>
        private static TmspStrgyVarGlobales FInstanciaProceso;
        /// <summary>
        /// Backing store for Usuario and ListaSesionesBD only.
        /// </summary>
        private readonly Dictionary<string, object> FValores = new Dictionary<string, object>();

        /// <summary>
        /// Gets or creates the instance for the current session; when there is no request or
        /// session, uses the single process instance instead.
        /// </summary>
        public static TmspStrgyVarGlobales GetInstancia()
        {
            HttpContext lContexto = HttpContext.Current;
            if (lContexto != null && lContexto.Session != null)
            {
                TmspStrgyVarGlobales lInstancia = lContexto.Session["StrgyVarGlobales"] as TmspStrgyVarGlobales;
                if (lInstancia == null)
                {
                    lInstancia = new TmspStrgyVarGlobales();
                    lContexto.Session["StrgyVarGlobales"] = lInstancia;
                }
                return lInstancia;
            }
            if (FInstanciaProceso == null)
                FInstanciaProceso = new TmspStrgyVarGlobales();
            return FInstanciaProceso;
        }

        /// <summary>
        /// Private, so instances come only from GetInstancia; Sistema is null if the NombreApp app
        /// setting is absent.
        /// </summary>
        private TmspStrgyVarGlobales()
        {
            Sistema = System.Configuration.ConfigurationManager.AppSettings["NombreApp"];
        }

        //Valores que también se publican en la sesión web con otro nombre
        private object LeerValor(string AClave)
        {
            object lValor;
            // TryGetValue leaves lValor null for a missing key, so both getters return null until
            // first assigned.
            FValores.TryGetValue(AClave, out lValor);
            return lValor;
        }

        /// <summary>
        /// The dictionary is always updated; the session copy is written only when a session key is
        /// given and a request with a session exists.
        /// </summary>
        private void EscribirValor(string AClave, string AClaveSesion, object AValor)
        {
            FValores[AClave] = AValor;
            HttpContext lContexto = HttpContext.Current;
            if (AClaveSesion != null && lContexto != null && lContexto.Session != null)
                lContexto.Session[AClaveSesion] = AValor;
        }

        public TmspBoUsuario Usuario
        {
            get { return (TmspBoUsuario)LeerValor("Usuario"); }
            set { EscribirValor("Usuario", "Usuario", value); }
        }

        public TmspListaSesionesBD ListaSesionesBD
        {
            get { return (TmspListaSesionesBD)LeerValor("ListaSesionesBD"); }
            // Published to the session as "ListaBDs", not under its dictionary key.
            set { EscribirValor("ListaSesionesBD", "ListaBDs", value); }
        }

        public string Sistema { get; set; }
        public string Empresa { get; set; }
        public int EmpresaId { get; set; }
        public string Sucursal { get; set; }
        public int SucursalId { get; set; }
        public List<string> Historial { get; set; }

        public TmspSesionBD GetSesion(string ANombre)
        {
            // Fails with TmspException when no list is assigned, for example after the login
            // controller clears it.
            if (ListaSesionesBD == null)
                throw new TmspException("No hay sesiones de base de datos abiertas.", 0, "TmspStrgyVarGlobales.GetSesion");
            return ListaSesionesBD.GetSesion(ANombre);
        }
    }
}
