namespace BrilalinComun
{
    /// <summary>
    /// Privilegios de los usuarios, en la tabla PRIVILEGIOS_USUARIOS de Config. SYSDBA los tiene todos.
    /// </summary>
    public static class TmspVerificadorDePrivilegio
    {
        public static bool VerificarPrivilegio(TmspBoUsuario AUsuario, string APrivilegio)
        {
            // SYSDBA in any letter case gets every privilege without a query.
            if (AUsuario.Nombre.ToUpper() == "SYSDBA")
                return true;
            TmspSesionBD lSesion = TmspStrgyVarGlobales.GetInstancia().GetSesion("Config");
            // The user name is uppercased on the server and the privilege key is compared exactly
            // as given. This replaces whatever query the shared Config session held.
            lSesion.SetQuery("SELECT COUNT(*) FROM PRIVILEGIOS_USUARIOS WHERE NOMBRE_USUARIO = UPPER(@USUARIO) AND CLAVE_PRIVILEGIO = @PRIVILEGIO");
            lSesion.SetQueryParam("USUARIO", AUsuario.Nombre);
            lSesion.SetQueryParam("PRIVILEGIO", APrivilegio);
            // COUNT always returns exactly one row, so Rows[0] exists.
            return System.Convert.ToInt32(lSesion.EjecutarQueryVista().Rows[0][0]) > 0;
        }
    }
}
