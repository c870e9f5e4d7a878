using System;
using System.Text;
using BrilalinComun;

#pragma warning disable 1591

namespace LanraDor {
    /// <summary>
    /// Loads a TmspBoImpuesto from the IMPUESTOS table by its Id. The load runs inside a shared
    /// transaction on the session this object holds.
    /// </summary>
    public class TmspPersistorImpuesto : TmspPersistor {
        private readonly TmspBoImpuesto FBoImpuesto;

        /// <summary>
        /// Uses the global "Empresa" session. The impuesto is checked before that session is looked
        /// up.
        /// </summary>
        public TmspPersistorImpuesto(TmspBoImpuesto AImpuesto) {
            if (AImpuesto == null) {
                throw new TmspException("No se indicó impuesto.");
            }

            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(@"Empresa");
            FBoImpuesto = AImpuesto;
        }

        /// <summary>
        /// Uses the caller's session as given. Only the impuesto is checked.
        /// </summary>
        public TmspPersistorImpuesto(TmspBoImpuesto AImpuesto, TmspSesionBD ASesion) {
            if (AImpuesto == null) {
                throw new TmspException("No se indicó impuesto.");
            }

            FSesionBD = ASesion;
            FBoImpuesto = AImpuesto;
        }

        /// <summary>
        /// Método que realiza la recuperación para actualizar los datos del Impuesto mediante el Id
        /// que viene en el objeto del Impuesto.
        /// </summary>
        public override void Recuperar() {
            try {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tttShared, false);
                FSesionBD.StartTransaction(this);

                var vSQLImpuestos = new StringBuilder();
                vSQLImpuestos.AppendLine("SELECT  * ");
                vSQLImpuestos.AppendLine("FROM IMPUESTOS ");
                vSQLImpuestos.AppendLine("WHERE IMPUESTO_ID = @IMPUESTO_ID");

                FSesionBD.SetQuery(vSQLImpuestos.ToString());
                FSesionBD.SetQueryParamAsId("IMPUESTO_ID", FBoImpuesto.Id);
                var lTabla = FSesionBD.EjecutarQueryVista();
                // If the table is null or has no rows, the object is reset with Inicializar and
                // nothing is thrown.
                if (lTabla == null || lTabla.Rows.Count < 1) {
                    FBoImpuesto.Inicializar();
                } else {
                    FBoImpuesto.Nombre = lTabla.Rows[0][@"NOMBRE"].ToString();
                    FBoImpuesto.PctjeImpuesto = TmspOpcion.OpcStrToDecimal(lTabla.Rows[0][@"PCTJE_IMPUESTO"].ToString());
                    FBoImpuesto.TipoImpuesto.Id = TmspOpcion.OpcStrToInt(lTabla.Rows[0][@"TIPO_IMPTO_ID"].ToString());
                    // Cleared so that freshly loaded values are not reported as new or as pending
                    // changes.
                    FBoImpuesto.EsModificado = false;
                    FBoImpuesto.EsNuevo = false;
                }

                FSesionBD.CommitTransaction(this);
            } catch (ApplicationException) {
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        /// <summary>
        /// Método que realiza la recuperación para actualizar los datos del Impuesto mediante el Id
        /// que viene en el objeto del Impuesto.
        /// </summary>
        /// <param name="AElementoId">ID del impuesto que se desea actualizar.</param>
        public override void Recuperar(int AElementoId) {
            // The Id on the held object is overwritten before loading.
            FBoImpuesto.Id = AElementoId;
            Recuperar();
        }
    }
}
#pragma warning restore 1591
