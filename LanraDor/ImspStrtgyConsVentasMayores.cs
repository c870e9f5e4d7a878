namespace LanraDor
{
    /// <summary>
    /// Strategy for the top sales query. Unlike the period and year strategies it exposes no result
    /// tables, and results are stored in AConsulta. LlaveRegistry is get-only and is fixed by each
    /// implementation.
    /// </summary>
    public interface ImspStrtgyConsVentasMayores
    {
        #region Propiedades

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
        void EjecutarConsulta(TmspConsVentasMayores AConsulta, BrilalinComun.TmspSesionBD ASesionBD);
        #endregion
    }
}
