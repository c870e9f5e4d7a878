/*
 * Reads and maintains sales-document records through a database session held in FSesionBD, a field
 * inherited from TmspPersistor; the constructors pick that session by name. Every public method
 * follows the same order: set the transaction type, start a transaction, set the query text and
 * its id parameter, execute, then commit. When an exception is caught, the method rolls back and
 * rethrows it. Two methods read totals, one from the CALC_TOTALES_DOCTO_VE routine and one from
 * stored DOCTOS_VE columns; a third calls that routine with another flag, and the last deletes a
 * document row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using BrilalinComun;
using BrilalinComun.Mensajes;
using ObdeBex.Fabricas;
using ObdeBex.Clases;


namespace LanraDor
{
    public class TmspPersDoctoVe : TmspPersistor
    {
        /// <summary>
        /// Uses the session registered under "Empresa" in the global-variables singleton; the
        /// overload below lets the caller name a different session.
        /// </summary>
        public TmspPersDoctoVe()
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
        }

        public TmspPersDoctoVe(string ASesion)
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);            
        }

        /// <summary>
        /// Returns the six totals produced by CALC_TOTALES_DOCTO_VE under the keys Subtotal,
        /// Descuento, Descuento_Extra, Importe_Neto, Impuestos and Total_A_Pagar. If the query
        /// returns no rows the dictionary comes back empty, so callers should check Count or
        /// ContainsKey before indexing a key.
        /// </summary>
        public Dictionary<string, Decimal> RecuperarTotalesDocto(int ADoctoId)
        {
            Dictionary<String, Decimal> ltotales = new Dictionary<String, Decimal>();
            try
            {
                // The transaction type and StartTransaction must come before SetQuery and
                // execution, matching the order every method in this class uses.
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.DtForward, false);
                FSesionBD.StartTransaction(this);

                StringBuilder lselect = new StringBuilder();

                lselect.AppendLine("SELECT SUBTOTAL, DSCTO_ARTS, DSCTO_EXTRA_IMPORTE, IMPORTE_NETO, TOTAL_IMPUESTOS, TOTAL_A_PAGAR ");
                lselect.AppendLine("FROM CALC_TOTALES_DOCTO_VE( @ADoctoId , 'S') ");

                FSesionBD.SetQuery(lselect.ToString());
                FSesionBD.SetQueryParamAsId("ADoctoId", ADoctoId);

                DataTable ltotal = FSesionBD.EjecutarQueryVista();

                // Only the first row is read. Each null column is stored as zero, so all six keys
                // are present whenever a row exists.
                if (ltotal != null && ltotal.Rows.Count > 0)
                {
                    if(ltotal.Rows[0]["SUBTOTAL"] != DBNull.Value)
                    {
                        ltotales.Add("Subtotal", Convert.ToDecimal(ltotal.Rows[0]["SUBTOTAL"]));
                    }
                    else
                    {
                        ltotales.Add("Subtotal", 0.0M);
                    }

                    if (ltotal.Rows[0]["DSCTO_ARTS"] != DBNull.Value)
                    {
                        ltotales.Add("Descuento", Convert.ToDecimal(ltotal.Rows[0]["DSCTO_ARTS"]));
                    }
                    else
                    {
                        ltotales.Add("Descuento", 0.0M);
                    }

                    if (ltotal.Rows[0]["DSCTO_EXTRA_IMPORTE"] != DBNull.Value)
                    {
                        ltotales.Add("Descuento_Extra", Convert.ToDecimal(ltotal.Rows[0]["DSCTO_EXTRA_IMPORTE"]));
                    }
                    else
                    {
                        ltotales.Add("Descuento_Extra", 0.0M);
                    }

                    if (ltotal.Rows[0]["IMPORTE_NETO"] != DBNull.Value)
                    {
                        ltotales.Add("Importe_Neto", Convert.ToDecimal(ltotal.Rows[0]["IMPORTE_NETO"]));
                    }
                    else
                    {
                        ltotales.Add("Importe_Neto", 0.0M);
                    }

                    if (ltotal.Rows[0]["TOTAL_IMPUESTOS"] != DBNull.Value)
                    {
                        ltotales.Add("Impuestos", Convert.ToDecimal(ltotal.Rows[0]["TOTAL_IMPUESTOS"]));
                    }
                    else
                    {
                        ltotales.Add("Impuestos", 0.0M);
                    }

                    if (ltotal.Rows[0]["TOTAL_A_PAGAR"] != DBNull.Value)
                    {
                        ltotales.Add("Total_A_Pagar", Convert.ToDecimal(ltotal.Rows[0]["TOTAL_A_PAGAR"]));
                    }
                    else
                    {
                        ltotales.Add("Total_A_Pagar", 0.0M);
                    }

                }

                // The commit runs even when no row came back, ending the transaction started
                // above.
                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {
                // Only ApplicationException is caught here; it is rolled back and then rethrown
                // with throw, which keeps its original stack trace.
                FSesionBD.RollbackTransaction(this);
                throw;
            }

            return ltotales;
        }

        /// <summary>
        /// Builds the amount from columns stored on the DOCTOS_VE row instead of recalculating:
        /// IMPORTE_NETO + FLETES + OTROS_CARGOS + TOTAL_IMPUESTOS − TOTAL_RETENCIONES. Null columns
        /// add nothing, and a document id with no row yields 0. Example: 100 + 10 + 5 + 16 − 4 =
        /// 127.
        /// </summary>
        public decimal RecuperarTotalGuardadosEnDoctoVe(int ADoctoId)
        {
            Decimal lresultado = 0.0M;

            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.DtForward, false);
                FSesionBD.StartTransaction(this);

                StringBuilder lselect = new StringBuilder();

                lselect.AppendLine("SELECT IMPORTE_NETO, FLETES, OTROS_CARGOS, TOTAL_IMPUESTOS, TOTAL_RETENCIONES ");
                lselect.AppendLine("FROM DOCTOS_VE D WHERE D.DOCTO_VE_ID = @ADoctoId ");

                FSesionBD.SetQuery(lselect.ToString());
                FSesionBD.SetQueryParamAsId("ADoctoId", ADoctoId);

                DataTable ltotal = FSesionBD.EjecutarQueryVista();

                if (ltotal != null && ltotal.Rows.Count > 0)
                {
                    if (ltotal.Rows[0]["IMPORTE_NETO"] != DBNull.Value)
                    {
                        lresultado += Convert.ToDecimal(ltotal.Rows[0]["IMPORTE_NETO"]);
                    }

                    if (ltotal.Rows[0]["FLETES"] != DBNull.Value)
                    {
                        lresultado += Convert.ToDecimal(ltotal.Rows[0]["FLETES"]);
                    }

                    if (ltotal.Rows[0]["OTROS_CARGOS"] != DBNull.Value)
                    {
                        lresultado += Convert.ToDecimal(ltotal.Rows[0]["OTROS_CARGOS"]);
                    }

                    if (ltotal.Rows[0]["TOTAL_IMPUESTOS"] != DBNull.Value)
                    {
                        lresultado += Convert.ToDecimal(ltotal.Rows[0]["TOTAL_IMPUESTOS"]);
                    }
                    // Retentions are the only term subtracted from the running sum.
                    if (ltotal.Rows[0]["TOTAL_RETENCIONES"] != DBNull.Value)
                    {
                        lresultado -= Convert.ToDecimal(ltotal.Rows[0]["TOTAL_RETENCIONES"]);
                    }
                }

                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }

            return lresultado;
        }

        /// <summary>
        /// Calls CALC_TOTALES_DOCTO_VE with the flag 'N' rather than the 'S' used by
        /// RecuperarTotalesDocto, and discards the returned table. Any result of this method
        /// therefore rests on what the routine does in the database, and that work is committed on
        /// success.
        /// </summary>
        public void RecalcularTotales(int ADoctoId)
        {
            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.DtForward, false);
                FSesionBD.StartTransaction(this);

                StringBuilder lselect = new StringBuilder();

                lselect.AppendLine("SELECT * ");
                lselect.AppendLine("FROM CALC_TOTALES_DOCTO_VE( @ADoctoId , 'N') ");                

                FSesionBD.SetQuery(lselect.ToString());
                FSesionBD.SetQueryParamAsId("ADoctoId", ADoctoId);

                FSesionBD.EjecutarQueryVista();

                FSesionBD.CommitTransaction(this);
            }
            catch
            {
                // Unlike the two reading methods, this catch takes every exception type and rolls
                // back before rethrowing.
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }

        /// <summary>
        /// Deletes the DOCTOS_VE row with the given id. It uses the DtNothing transaction type and
        /// EjecutarQueryUpdate, while the read methods use DtForward and EjecutarQueryVista.
        /// </summary>
        public void EliminarDoctoVE(int ADoctoId)
        {
            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.DtNothing, false);
                FSesionBD.StartTransaction(this);

                StringBuilder LQuery = new StringBuilder();
                LQuery.Append("DELETE FROM DOCTOS_VE ");
                LQuery.Append("WHERE DOCTO_VE_ID = @DOCTO_VE_ID");

                FSesionBD.SetQuery(LQuery.ToString());
                FSesionBD.SetQueryParamAsId("DOCTO_VE_ID", ADoctoId);
                FSesionBD.EjecutarQueryUpdate();
                
                // The delete becomes permanent only at this commit; any exception thrown before it
                // is rolled back by the catch below.
                FSesionBD.CommitTransaction(this);                
            }
            catch
            {
                FSesionBD.RollbackTransaction(this);
                throw;
            }
        }
    }
}
