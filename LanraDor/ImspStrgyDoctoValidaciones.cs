using BrilalinComun;

namespace LanraDor
{
    /// <summary>
    /// Validation strategy for sales documents. The two ValidarDatos overloads are the first and
    /// second validation calls, and only the second receives a database session. ValidarEliminacion
    /// is a separate check done before deleting.
    /// </summary>
    public interface ImspStrgyDoctoValidaciones
    {
        /// <summary>
        /// Método para realizar validaciones generales de datos
        /// Llamado 1
        /// </summary>
        /// <param name="ADoctoVe">Objeto documentos de venta</param>
        void ValidarDatos(TmspBoDoctoVe ADoctoVe);

        /// <summary>
        /// Método para realizar validaciones generales de datos
        /// Llamado 2
        /// </summary>
        /// <param name="ADoctoVe">Objeto documentos de venta</param>
        /// <param name="ASesion">Objeto de conexión a BD</param>
        void ValidarDatos(TmspBoDoctoVe ADoctoVe, TmspSesionBD ASesion);

        /// <summary>
        /// Método que se encarga de realizar las validaciones necesarias
        /// para poder hacer la baja del Documento
        /// </summary>
        /// <param name="ADoctoVe">Documento en venta</param>
        void ValidarEliminacion(TmspBoDoctoVe ADoctoVe);
    }
}
