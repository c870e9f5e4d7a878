/*
 * Returns the companies a user may open, as id and short name sorted by short name, read from the
 * Config database through a session opened just for this call and disconnected in the finally
 * block even when the query throws. SYSDBA, in any letter case, gets every company; any other user
 * gets only those joined to a row of theirs in EMPRESAS_USUARIOS.
 */
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Empresas registradas en Config a las que el usuario tiene acceso (EMPRESAS_USUARIOS).
    /// </summary>
    public class TmspEmpresasRegistradas
    {
        public DataTable GetEmpresas(TmspParametrosDeSesion AParametros, string AUsuario)
        {
            TmspSesionBD lSesion = new TmspSesionBD("Config", AParametros);
            try
            {
                if (AUsuario.ToUpper() == "SYSDBA")
                {
                    lSesion.SetQuery("SELECT EMPRESA_ID, NOMBRE_CORTO FROM EMPRESAS ORDER BY NOMBRE_CORTO");
                }
                else
                {
                    // Only the parameter is upper-cased in SQL, so a row matches only if its
                    // NOMBRE_USUARIO is stored in upper case.
                    lSesion.SetQuery("SELECT E.EMPRESA_ID, E.NOMBRE_CORTO FROM EMPRESAS E JOIN EMPRESAS_USUARIOS U ON U.EMPRESA_ID = E.EMPRESA_ID " +
                        "WHERE U.NOMBRE_USUARIO = UPPER(@USUARIO) ORDER BY E.NOMBRE_CORTO");
                    lSesion.SetQueryParam("USUARIO", AUsuario);
                }
                return lSesion.EjecutarQueryVista();
            }
            finally
            {
                lSesion.Desconectar();
            }
        }
    }
}
