using System;

namespace BrilalinComun
{
    /// <summary>
    /// Verifica que la versión de una base de datos sea compatible con la del sistema, según la tabla
    /// VERSIONES_COMPATIBLES de Metadatos (versión mínima de base de datos por sistema y versión).
    /// </summary>
    public class TmspCtrlVersionesBrilalin
    {
        /// <summary>
        /// Throws when the system version has no row at or below it in VERSIONES_COMPATIBLES, or
        /// when the database version is below the minimum required.
        /// </summary>
        public void ChecaCompatiblidad(string ASistema, int AVersion, int A3, TmspSesionBD ASesionMetadatos, TmspSesionBD ASesionAVerificar)
        {
            // MAX over every row at or below AVersion, so the highest minimum registered for
            // earlier versions also applies.
            ASesionMetadatos.SetQuery("SELECT MAX(VERSION_BD_MIN) FROM VERSIONES_COMPATIBLES WHERE CLAVE_SISTEMA = @CLAVE_SISTEMA AND VERSION_SISTEMA <= @VERSION");
            ASesionMetadatos.SetQueryParam("CLAVE_SISTEMA", ASistema);
            ASesionMetadatos.SetQueryParam("VERSION", AVersion);
            // An aggregate always returns one row, so Rows[0][0] exists; it holds DBNull when no
            // row matched.
            object lMinima = ASesionMetadatos.EjecutarQueryVista().Rows[0][0];
            if (lMinima == DBNull.Value)
                throw new TmspException("La versión " + TmspVersionesSis.VersionToStr(AVersion) + " del sistema no está registrada en los metadatos.", 0, "TmspCtrlVersionesBrilalin");

            ASesionAVerificar.SetQuery("SELECT MAX(VERSION) FROM VERSION_BD");
            object lVersionBd = ASesionAVerificar.EjecutarQueryVista().Rows[0][0];
            // An empty VERSION_BD table also counts as incompatible.
            if (lVersionBd == DBNull.Value || Convert.ToInt32(lVersionBd) < Convert.ToInt32(lMinima))
                throw new TmspException("La base de datos " + ASesionAVerificar.ParametrosDeSesion.NombreBD +
                    " no es compatible con esta versión del sistema. Actualice la base de datos.", 0, "TmspCtrlVersionesBrilalin");
        }
    }
}
