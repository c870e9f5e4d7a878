using System;

namespace BrilalinComun
{
    /// <summary>
    /// Login del módulo: el usuario y la contraseña se validan contra el servidor Firebird al
    /// conectarse a la base de datos Config con el rol indicado; después se lee su registro en
    /// USUARIOS para saber si debe registrar una contraseña nueva.
    /// </summary>
    public class TmspLoginModuloBrilalin : ImspLogin
    {
        public bool ReiniciarContrasena { get; set; }

        /// <summary>
        /// A wrong user, password or role fails at Conectar and the exception propagates;
        /// ReiniciarContrasena is then left as it was.
        /// </summary>
        public void EjecutarValidacion(TmspParametrosDeSesion AParametros)
        {
            // Built as a copy, so the caller's parameters keep their own path and database name.
            TmspParametrosDeSesion lParametros = new TmspParametrosDeSesion
            {
                Servidor = AParametros.Servidor,
                DatabasePath = TmspListaSesionesBD.DirectorioSistema(AParametros.DatabasePath),
                NombreBD = "Config",
                Usuario = AParametros.Usuario,
                Password = AParametros.Password,
                RoleName = AParametros.RoleName
            };
            TmspSesionBD lSesion = new TmspSesionBD("Config", lParametros);
            try
            {
                lSesion.Conectar();
                TmspBoUsuario lUsuario = new TmspBoUsuario();
                lUsuario.Nombre = AParametros.Usuario;
                TmspPersistorUsuario.Recuperar(lSesion, lUsuario);
                ReiniciarContrasena = lUsuario.ReiniciarContrasena;
            }
            finally
            {
                // Runs even when the connection or the read fails.
                lSesion.Desconectar();
            }
        }
    }
}
