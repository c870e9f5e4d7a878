/*
 * Loads the company's name, tax id and address so they can be printed or mailed. The business
 * object only holds strings. Its TmspPersistorDatosEmpresa, created in the constructor on the
 * "Empresa" session, reads one row of DATOS_EMPRESA and writes each column into the object through
 * the reference it keeps.
 */
using System;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Datos de la empresa para tickets y correos (tabla DATOS_EMPRESA).
    /// </summary>
    [Serializable]
    public class TmspBoDatosEmpresa : TmspObjetoDeNegocio
    {
        public string Nombre { get; set; }
        public string Rfc { get; set; }
        public string Calle { get; set; }
        public string Ciudad { get; set; }
        public string Estado { get; set; }
        public string CodigoPostal { get; set; }
        public string Pais { get; set; }

        public TmspBoDatosEmpresa()
        {
            FDescripcionSingular = "datos de la empresa";
            FDescripcionPlural = "datos de la empresa";
            Persistor = new TmspPersistorDatosEmpresa(this);
        }
    }

    /// <summary>
    /// Persistor de los datos de la empresa.
    /// </summary>
    public class TmspPersistorDatosEmpresa : TmspPersistor
    {
        private readonly TmspBoDatosEmpresa FBoDatos;

        public TmspPersistorDatosEmpresa(TmspBoDatosEmpresa ADatos)
        {
            FBoDatos = ADatos;
            SetSesion("Empresa");
        }

        public override void Recuperar()
        {
            // FIRST 1 takes a single row, so if the table holds several, whichever the database
            // returns first is used.
            FSesionBD.SetQuery("SELECT FIRST 1 * FROM DATOS_EMPRESA");
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            // An empty table raises an error with code 1 instead of leaving blank fields, so once
            // Recuperar returns the caller has read data.
            if (lTabla.Rows.Count == 0)
                throw new TmspException("No están registrados los datos de la empresa.", 1, "TmspPersistorDatosEmpresa");
            DataRow lRow = lTabla.Rows[0];
            // ToString on a null column (DBNull) yields an empty string, so missing values become
            // "" instead of throwing.
            FBoDatos.Nombre = lRow["NOMBRE"].ToString();
            FBoDatos.Rfc = lRow["RFC"].ToString();
            FBoDatos.Calle = lRow["CALLE"].ToString();
            FBoDatos.Ciudad = lRow["CIUDAD"].ToString();
            FBoDatos.Estado = lRow["ESTADO"].ToString();
            FBoDatos.CodigoPostal = lRow["CODIGO_POSTAL"].ToString();
            FBoDatos.Pais = lRow["PAIS"].ToString();
            // Marks the object as loaded from the database rather than new.
            FBoDatos.EsNuevo = false;
        }
    }
}
