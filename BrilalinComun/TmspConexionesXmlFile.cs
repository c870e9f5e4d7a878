using System.Data;
using System.IO;

namespace BrilalinComun
{
    /// <summary>
    /// Conexiones a bases de datos que ofrece el login, leídas de Conexiones.xml en la carpeta
    /// de la aplicación: elementos Conexion con Nombre, Directorio y Servidor.
    /// </summary>
    public static class TmspConexionesXmlFile
    {
        /// <summary>
        /// AArchivo is a folder, and Conexiones.xml is combined onto it.
        /// </summary>
        public static DataTable GetConexiones(string AArchivo)
        {
            DataTable lTabla = new DataTable("Conexion");
            lTabla.Columns.Add("Nombre");
            lTabla.Columns.Add("Directorio");
            lTabla.Columns.Add("Servidor");
            string lArchivo = Path.Combine(AArchivo, "Conexiones.xml");
            // A missing file raises TmspException before ReadXml is ever reached.
            if (!File.Exists(lArchivo))
                throw new TmspException("No se encontró el archivo de conexiones " + lArchivo + ".", 0, "TmspConexionesXmlFile");
            // ReadXml fills the three columns declared above.
            lTabla.ReadXml(lArchivo);
            return lTabla;
        }
    }
}
