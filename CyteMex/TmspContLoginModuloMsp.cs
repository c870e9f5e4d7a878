using BrilalinComun;

namespace CyteMex
{
    /// <summary>
    /// Controlador de entrada del módulo: registrar contraseña, seleccionar empresa y sucursal,
    /// y al final las validaciones propias de la aplicación.
    /// </summary>
    public class TmspContLoginModuloMsp : TmspControlador
    {
        private readonly ImspValLogin FValidacion;

        /// <summary>
        /// These pages follow the login page added by the base constructor. The order of these
        /// calls is the order of the steps.
        /// </summary>
        public TmspContLoginModuloMsp(ImspValLogin AValidacion)
        {
            FValidacion = AValidacion;
            FListaPaginas.Add(new TmspValorDescripcion("TmspPageReiniciarContrasena.aspx", "Registrar contraseña"));
            FListaPaginas.Add(new TmspValorDescripcion("TmspPageSeleccionarEmpresa.aspx", "Seleccionar empresa"));
            FListaPaginas.Add(new TmspValorDescripcion("TmspPageSeleccionarSucursal.aspx", "Seleccionar sucursal"));
        }

        /// <summary>
        /// Runs after the last page. A TmspException here makes SiguientePaso clear the session and
        /// return to the login page with the error.
        /// </summary>
        protected override void FinalizarProceso()
        {
            FValidacion.EjecutarValidacion();
        }
    }
}
