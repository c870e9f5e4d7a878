using System;
using System.Data.Common;

namespace BrilalinComun
{
    /// <summary>
    /// Persistor de usuarios sobre la sesión "Config". Los usuarios son los de Firebird; la tabla
    /// USUARIOS guarda si el usuario debe registrar una contraseña nueva.
    /// </summary>
    public class TmspPersistorUsuario : TmspPersistor
    {
        private readonly TmspBoUsuario FBoUsuario;

        public TmspPersistorUsuario()
        {
            // Sets no user object. The instance has only the "Config" session.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Config");
        }

        public TmspPersistorUsuario(TmspBoUsuario AUsuario)
        {
            // Sets no session. Recuperar() assigns it.
            FBoUsuario = AUsuario;
        }

        public override void Recuperar()
        {
            SetSesion("Config");
            Recuperar(FSesionBD, FBoUsuario);
        }

        //Lee el usuario por nombre con la sesión indicada
        public static void Recuperar(TmspSesionBD ASesion, TmspBoUsuario AUsuario)
        {
            // Only the parameter is upper-cased, so names must be stored in upper case.
            ASesion.SetQuery("SELECT USUARIO_ID, NOMBRE, REINICIAR_CONTRASENA FROM USUARIOS WHERE NOMBRE = UPPER(@NOMBRE)");
            ASesion.SetQueryParam("NOMBRE", AUsuario.Nombre);
            using (DbDataReader lReader = ASesion.EjecutarQuery())
            {
                // A missing user throws instead of leaving the object as it came in.
                if (!lReader.Read())
                    throw new TmspException("El usuario " + AUsuario.Nombre + " no está registrado.", 0, "TmspPersistorUsuario.Recuperar");
                AUsuario.Id = Convert.ToInt32(lReader["USUARIO_ID"]);
                // Replaces the given name with the stored, trimmed one.
                AUsuario.Nombre = lReader["NOMBRE"].ToString().Trim();
                // Any value other than "S" means false.
                AUsuario.ReiniciarContrasena = lReader["REINICIAR_CONTRASENA"].ToString() == "S";
                AUsuario.EsNuevo = false;
                AUsuario.EsModificado = false;
            }
        }

        //Cambia la contraseña del usuario de Firebird y quita la marca de reinicio
        public void ReiniciarContrasena(string AUsuario, string AContrasenaNueva)
        {
            try
            {
                FSesionBD.StartTransaction(this);
                // DDL takes no parameters, so single quotes are doubled. ALTER CURRENT USER
                // changes the connected user, while the UPDATE below uses AUsuario, so both must
                // be the same user.
                FSesionBD.SetQuery("ALTER CURRENT USER SET PASSWORD '" + AContrasenaNueva.Replace("'", "''") + "'");
                FSesionBD.EjecutarQueryUpdate();
                FSesionBD.SetQuery("UPDATE USUARIOS SET REINICIAR_CONTRASENA = 'N' WHERE NOMBRE = UPPER(@NOMBRE)");
                FSesionBD.SetQueryParam("NOMBRE", AUsuario);
                FSesionBD.EjecutarQueryUpdate();
                // One commit covers both statements.
                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }
    }
}
