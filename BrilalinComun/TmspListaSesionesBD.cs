/*
 * Keeps a user's open database sessions keyed by name. ConfigurarSesiones opens "Config" and
 * "Metadatos" in the System folder under the data path, then "Empresa" on the chosen company
 * database; each session gets its own copy of the connection parameters with only directory and
 * database name changed. Re-adding an existing name connects the new session first, then
 * disconnects and replaces the old one. GetSesion maps two alias names to "Empresa" and throws
 * TmspException for an unknown name.
 */
using System.Collections.Generic;

namespace BrilalinComun
{
    /// <summary>
    /// Sesiones de base de datos abiertas por el usuario: "Config" y "Metadatos" en la carpeta
    /// System del directorio de datos, y "Empresa" con la base de datos de la empresa elegida.
    /// </summary>
    public class TmspListaSesionesBD
    {
        private readonly Dictionary<string, TmspSesionBD> FSesiones = new Dictionary<string, TmspSesionBD>();

        public TmspSesionBD GetSesion(string ANombre)
        {
            //"EmpresaBrilalin" y "EmpresaMsp" son nombres anteriores de la sesión de la empresa
            if (ANombre == "EmpresaBrilalin" || ANombre == "EmpresaMsp")
                ANombre = "Empresa";
            TmspSesionBD lSesion;
            if (!FSesiones.TryGetValue(ANombre, out lSesion))
                throw new TmspException("No existe la sesión de base de datos " + ANombre + ".", 0, "TmspListaSesionesBD.GetSesion");
            return lSesion;
        }

        public void ConfigurarSesionesConfigMetadatos(TmspParametrosDeSesion AParametros)
        {
            AgregarSesion("Config", AParametros, DirectorioSistema(AParametros.DatabasePath), "Config");
            AgregarSesion("Metadatos", AParametros, DirectorioSistema(AParametros.DatabasePath), "Metadatos");
        }

        public void ConfigurarSesiones(TmspParametrosDeSesion AParametros)
        {
            ConfigurarSesionesConfigMetadatos(AParametros);
            AgregarSesion("Empresa", AParametros, AParametros.DatabasePath, AParametros.NombreBD);
        }

        public void DesconectarSesiones()
        {
            foreach (TmspSesionBD lSesion in FSesiones.Values)
                lSesion.Desconectar();
            // Clearing after disconnecting makes GetSesion fail for every name until the sessions
            // are configured again.
            FSesiones.Clear();
        }

        private void AgregarSesion(string ANombre, TmspParametrosDeSesion AParametros, string ADirectorio, string ANombreBD)
        {
            // A fresh parameter object per session lets the three point at different directories
            // and databases without altering the caller's AParametros.
            TmspParametrosDeSesion lParametros = new TmspParametrosDeSesion
            {
                Conexion = AParametros.Conexion,
                Servidor = AParametros.Servidor,
                DatabasePath = ADirectorio,
                NombreBD = ANombreBD,
                Usuario = AParametros.Usuario,
                Password = AParametros.Password,
                RoleName = AParametros.RoleName
            };
            TmspSesionBD lSesion = new TmspSesionBD(ANombre, lParametros);
            // Connecting before touching the dictionary means that, if Conectar throws, the
            // previous session under that name stays registered and connected.
            lSesion.Conectar();
            TmspSesionBD lAnterior;
            if (FSesiones.TryGetValue(ANombre, out lAnterior))
                lAnterior.Desconectar();
            FSesiones[ANombre] = lSesion;
        }

        public static string DirectorioSistema(string ADatabasePath)
        {
            // Unix paths are concatenated, so ADatabasePath needs its trailing slash: "/datos/"
            // gives "/datos/System/"; other paths go through Path.Combine, so "C:\Datos" gives
            // "C:\Datos\System\".
            return TmspStrings.EsRutaUnix(ADatabasePath) ? ADatabasePath + "System/" : System.IO.Path.Combine(ADatabasePath, @"System\");
        }
    }
}
