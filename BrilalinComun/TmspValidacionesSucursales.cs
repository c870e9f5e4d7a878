/*
 * Branch-access checks shared by the applications: the validator asks TmspOperacionesSucursales
 * whether a user may work in a branch, and the second class raises the error for a user with no
 * branch at all. Both report through TmspException.
 */
namespace BrilalinComun
{
    /// <summary>
    /// Validaciones de sucursales comunes a las aplicaciones.
    /// </summary>
    public class TmspValidacionesSucursales
    {
        protected TmspOperacionesSucursales FOperacionesSucursales;

        public TmspValidacionesSucursales()
        {
            FOperacionesSucursales = new TmspOperacionesSucursales();
        }

        public void ValidarQueElUsuarioTengaAccesoASucursal(string AUsuario, int ASucursalId)
        {
            // SYSDBA, in any letter case, skips the lookup through short-circuit evaluation;
            // AUsuario must not be null.
            if (AUsuario.ToUpper() != "SYSDBA" && !FOperacionesSucursales.VerificarSiUsuarioTieneAccesoASucursal(ASucursalId, AUsuario))
                throw new TmspException("El usuario " + AUsuario + " no tiene acceso a la sucursal seleccionada.", 0, "TmspValidacionesSucursales");
        }
    }

    /// <summary>
    /// Excepciones de las validaciones de sucursales.
    /// </summary>
    public class TmspExcepcionesSucursales
    {
        public void LevantarExcepcionCuandoUnUsuarioNoTieneAccesoANingunaSucursal()
        {
            // Always throws and never returns normally.
            throw new TmspException("El usuario no está autorizado para operar en alguna sucursal. Consulte al Administrador.", 0, "TmspExcepcionesSucursales");
        }
    }
}
