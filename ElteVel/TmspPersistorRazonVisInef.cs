/*
 * Loads ineffective-visit reasons from the RAZONES_VIS_INEF table for a TmspBoRazonVisInef,
 * through the "Empresa" database session. Recuperar reads the row that matches the object's Id
 * inside a read-only transaction and copies its fields back, or resets the object when no row
 * matches. Recuperar(int) sets the Id first and then does the same. GetRazonVisInefPredet returns
 * the Id of a reason marked as default.
 */
using System;
using BrilalinComun;

namespace ElteVel
{
    /// <summary>
    /// Persistor de razones de visita inefectiva.
    /// </summary>
    public class TmspPersistorRazonVisInef : TmspPersistor
    {
        readonly TmspBoRazonVisInef FBORazonVisInef;

        #region Constructores

        public TmspPersistorRazonVisInef(TmspBoRazonVisInef ARazonVisInef)
        {
            if (ARazonVisInef == null)
            {
				throw new TmspException("No se indicó Razón de visita inefectiva.", 0);
            }
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FBORazonVisInef = ARazonVisInef;
        }

        #endregion
        #region Métodos

        /// <summary>
        /// Recupera los Datos de la razón de visita inefectiva de la base de datos.
        /// </summary>
        public override void Recuperar()
        {
            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadOnly);
                FSesionBD.StartTransaction(this);
                var query = new System.Text.StringBuilder();
                query.Append("SELECT A.* ");
                query.Append("FROM RAZONES_VIS_INEF A ");
                query.Append("WHERE A.RAZON_VIS_INEF_ID = @RAZON_VIS_INEF_ID");
                FSesionBD.SetQuery(query.ToString());
                // The Id is bound as a query parameter rather than written into the SQL text.
                FSesionBD.SetQueryParamAsId("RAZON_VIS_INEF_ID", FBORazonVisInef.Id);
                var reader = FSesionBD.EjecutarQuery();
                if (reader.Read())
                {
                    FBORazonVisInef.Id = TmspOpcion.OpcStrToInt(reader["RAZON_VIS_INEF_ID"].ToString());
                    FBORazonVisInef.Nombre = reader["NOMBRE"].ToString();
                    FBORazonVisInef.EsPredet = TmspOpcion.OpcStrToBool(reader["ES_PREDET"].ToString());
                    // A found row leaves the object flagged as stored and unchanged.
                    FBORazonVisInef.EsNuevo = false;
                    FBORazonVisInef.EsModificado = false;
                }
                else
                {
                    // With no match, Inicializar resets the object, so an unknown Id leaves it at
                    // its default values.
                    FBORazonVisInef.Inicializar();
                }
                reader.Close();
                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {
                // On an ApplicationException the transaction is rolled back and the exception
                // rethrown.
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        public override void Recuperar(int AElementoId)
        {
            FBORazonVisInef.Id = AElementoId;
            Recuperar();
        }

        public int GetRazonVisInefPredet()
        {
            var aResultado = 0;
            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadOnly);
                FSesionBD.StartTransaction(this);
            	var aConsulta = new System.Text.StringBuilder();
				aConsulta.AppendLine("SELECT A.RAZON_VIS_INEF_ID, A.ES_PREDET FROM RAZONES_VIS_INEF A ");
				aConsulta.AppendLine("WHERE A.ES_PREDET = 'S'");
                FSesionBD.SetQuery(aConsulta.ToString());
                var reader = FSesionBD.EjecutarQuery();
                // The loop stops after the first row, so only one Id is returned even when several
                // reasons are marked 'S'; 0 means none is. Without ORDER BY, the database decides
                // which row comes first.
                while (reader.Read())
                {
                    // The value is unboxed directly as int, whereas Recuperar parses the text.
                    aResultado = (int)reader["RAZON_VIS_INEF_ID"];
                    break;
                }
                reader.Close();
                FSesionBD.CommitTransaction(this);
                return aResultado;
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }
        #endregion

    }
}
