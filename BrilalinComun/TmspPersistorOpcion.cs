/*
 * Reads and writes one OPCIONES row keyed by the pair LLAVE and NOMBRE, which holds a short value
 * and a blob value. The session can be injected or defaults to the company session. Writes run in
 * a transaction owned by a new object.
 */
using System;
using System.Data;

namespace BrilalinComun
{
    /// <summary>
    /// Lee y guarda opciones en la tabla OPCIONES de la empresa (llave, nombre, valor). Las opciones
    /// del usuario llevan su nombre en la llave.
    /// </summary>
    public class TmspPersistorOpcion : TmspPersistor
    {
        public TmspPersistorOpcion()
        {
            SetSesion("Empresa");
        }

        public TmspPersistorOpcion(TmspSesionBD ASesion)
        {
            FSesionBD = ASesion;
        }

        //Si la opción no existe, conserva el valor que trae
        public void Recuperar(TmspOpcion AOpcion)
        {
            FSesionBD.SetQuery("SELECT VALOR, VALOR_BLOB FROM OPCIONES WHERE LLAVE = @LLAVE AND NOMBRE = @NOMBRE");
            FSesionBD.SetQueryParam("LLAVE", AOpcion.Llave);
            FSesionBD.SetQueryParam("NOMBRE", AOpcion.Nombre);
            DataTable lTabla = FSesionBD.EjecutarQueryVista();
            if (lTabla.Rows.Count == 0)
                return;
            AOpcion.ValorString = lTabla.Rows[0]["VALOR"].ToString();
            // DB nulls come back as empty strings, not null.
            AOpcion.ValorBlobString = lTabla.Rows[0]["VALOR_BLOB"].ToString();
        }

        public void Guardar(TmspOpcion AOpcion)
        {
            // With a fresh owner, Commit and Rollback act only if this call opened the
            // transaction. If one was already open, both are skipped and the outer owner decides.
            object lOwner = new object();
            try
            {
                FSesionBD.StartTransaction(lOwner);
                // UPDATE OR INSERT ... MATCHING updates the row with the same key and name, or
                // inserts it, so saving twice never creates a duplicate.
                FSesionBD.SetQuery("UPDATE OR INSERT INTO OPCIONES (LLAVE, NOMBRE, VALOR, VALOR_BLOB) VALUES (@LLAVE, @NOMBRE, @VALOR, @VALOR_BLOB) MATCHING (LLAVE, NOMBRE)");
                FSesionBD.SetQueryParam("LLAVE", AOpcion.Llave);
                FSesionBD.SetQueryParam("NOMBRE", AOpcion.Nombre);
                FSesionBD.SetQueryParam("VALOR", AOpcion.ValorString);
                FSesionBD.SetQueryParam("VALOR_BLOB", AOpcion.ValorBlobString);
                FSesionBD.EjecutarQueryUpdate();
                FSesionBD.CommitTransaction(lOwner);
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(lOwner);
                throw;
            }
        }
    }
}
