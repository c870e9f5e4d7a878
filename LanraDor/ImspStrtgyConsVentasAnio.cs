using System.Data;

namespace LanraDor
{
    /// <summary>
    /// Strategy for the yearly sales comparison. Results come back as four tables: semester 1
    /// (months 1-6) and semester 2 (months 7-12) of the current and the previous year.
    /// LlaveRegistry is get-only, so each implementation fixes its own registry path.
    /// EjecutarConsulta also stores results in AConsulta.
    /// </summary>
    public interface ImspStrtgyConsVentasAnio
    {
        #region Propiedades

        /// <summary>
        /// Tabla a devolver al llamador que contiene el detalle de las ventas
        ///  correspondientes al semestre 1 del año (1-6) actual para comparación
        /// </summary>
        DataTable TblDetalleActualSemestre1 { get; set; }

        /// <summary>
        /// Tabla a devolver al llamador que contiene el detalle de las ventas
        ///  correspondientes al semestre 2 del año (7-12) actual para comparación
        /// </summary>
        DataTable TblDetalleActualSemestre2 { get; set; }

        /// <summary>
        /// Tabla a devolver al llamador que contiene el detalle de las ventas
        ///  correspondientes al semestre 1 del año (1-6) anterior para comparación
        /// </summary>
        DataTable TblDetalleAnteriorSemestre1 { get; set; }

        /// <summary>
        /// Tabla a devolver al llamador que contiene el detalle de las ventas
        ///  correspondientes al semestre 2 del año (7-12) anterior para comparación
        /// </summary>
        DataTable TblDetalleAnteriorSemestre2 { get; set; }

        /// <summary>
        /// Almacena la ruta en donde se guardarán los datos de la consulta
        /// en el registry de Windows
        /// </summary>
        string LlaveRegistry { get; }

        #endregion

        #region Métodos

        /// <summary>
        /// Ejecuta la rutina que resolverá el requerimiento
        /// </summary>
        /// <param name="AConsulta">Consulta con la que se realizará dicho calculo
        /// además de que los datos resultantes se almacenarán en dicho objeto al
        /// salir del método</param>
        /// <param name="ASesionBD">Objeto de sesion mediante el cual se puede
        /// realizar la comunicación con la base de datos y poder realizar la consulta</param>
        void EjecutarConsulta(TmspConsVentasAnio AConsulta, BrilalinComun.TmspSesionBD ASesionBD);
        #endregion
    }

}
