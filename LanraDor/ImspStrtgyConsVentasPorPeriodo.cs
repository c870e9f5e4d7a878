using System.Data;

namespace LanraDor
{
    /// <summary>
    /// Interfaz que se usa para hacer herencia de las distintas condiciones
    /// para sólo generar los registros. Dependiendo del programador dependerá el
    /// almacenamiento de los registros
    /// </summary>
    public interface ImspStrtgyConsVentasPorPeriodo
    {
        #region Propiedades

        /// <summary>
        /// Tabla a devolver al llamador que contiene el detalle de las ventas
        ///  correspondientes al periodo actual para comparación
        /// </summary>
        DataTable TblDetalleActual { get; set; }

        /// <summary>
        /// Tabla a devolver al llamador que contiene el detalle de las ventas
        ///  correspondientes al periodo anterior para comparación
        /// </summary>
        DataTable TblDetalleAnterior { get; set; }

        /// <summary>
        /// Tabla a devolver al llamador que contiene el total de las ventas
        ///  correspondientes al periodo actual para comparación
        /// </summary>
        DataTable TblTotalActual { get; set; }

        /// <summary>
        /// Tabla a devolver al llamador que contiene el total de las ventas
        ///  correspondientes al periodo anterior para comparación
        /// </summary>
        DataTable TblTotalAnterior { get; set; }

        /// <summary>
        /// Almacena la ruta en donde se guardarán los datos de la consulta
        /// en el registry de Windows
        /// </summary>
        string LlaveRegistry { get; }

        #endregion

        #region Metodos

        /// <summary>
        /// Ejecuta la rutina que resolverá el requerimiento
        /// </summary>
        /// <param name="AConsulta">Consulta con la que se realizará dicho calculo
        /// además de que los datos resultantes se almacenarán en dicho objeto al
        /// salir del método</param>
        /// <param name="ASesionBD">Objeto de sesion mediante el cual se puede
        /// realizar la comunicación con la base de datos y poder realizar la consulta</param>
        void EjecutarConsulta(TmspConsVentasPorPeriodo AConsulta, BrilalinComun.TmspSesionBD ASesionBD);

        #endregion
    }
}
