/*
 * Reads the current date and time from the database server rather than the web host; the name
 * overloads resolve a session through the global session list, with "Empresa" as the default.
 */
using System;

namespace BrilalinComun
{
    /// <summary>
    /// Fecha y hora del servidor de base de datos.
    /// </summary>
    public static class TmspInfoServerBd
    {
        public static DateTime GetFechaHoraServer()
        {
            return GetFechaHoraServerSesion("Empresa");
        }

        public static DateTime GetFechaHoraServerSesion(string ANombreSesion)
        {
            return GetFechaHoraServerSesion(TmspStrgyVarGlobales.GetInstancia().GetSesion(ANombreSesion));
        }

        public static DateTime GetFechaHoraServerSesion(TmspSesionBD ASesion)
        {
            // RDB$DATABASE holds exactly one row in Firebird, so the query yields a single
            // timestamp.
            return Convert.ToDateTime(ASesion.EjecutarEscalar("SELECT CURRENT_TIMESTAMP FROM RDB$DATABASE"));
        }
    }
}
