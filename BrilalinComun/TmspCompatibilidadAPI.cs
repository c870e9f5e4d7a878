namespace BrilalinComun
{
    /// <summary>
    /// Verifica que la base de datos de la empresa tenga los módulos que el Api Microsip
    /// escribe: cuentas por cobrar (DOCTOS_CC) y ventas (DOCTOS_VE).
    /// </summary>
    public class TmspCompatibilidadAPI
    {
        public void ChecaCompatibilidadCxc()
        {
            ChecaTabla("DOCTOS_CC", "Cuentas por cobrar");
        }

        public void ChecaCompatibilidadVentas()
        {
            ChecaTabla("DOCTOS_VE", "Ventas");
        }

        private void ChecaTabla(string ATabla, string AModulo)
        {
            // The Empresa session is always checked, whichever module is asked for.
            TmspSesionBD lSesion = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            // RDB$RELATIONS is Firebird's catalog of tables; the name must match as passed, in
            // upper case.
            lSesion.SetQuery("SELECT COUNT(*) FROM RDB$RELATIONS WHERE RDB$RELATION_NAME = @TABLA");
            lSesion.SetQueryParam("TABLA", ATabla);
            // A count of zero means the module's table is missing.
            if (System.Convert.ToInt32(lSesion.EjecutarQueryVista().Rows[0][0]) == 0)
                throw new TmspException("La empresa no tiene el módulo de " + AModulo + " que requiere el Api Microsip.", 0, "TmspCompatibilidadAPI");
        }
    }
}
