/*
 * Runs the sales-by-period query through an interchangeable strategy and reshapes its current and
 * previous period tables into a totals table and an optional per-name breakdown, both stored on
 * the query object. The strategy also supplies the registry key under which the query's settings
 * are serialized. ObtenerDatos runs the strategy inside a serializable transaction and rolls back
 * and rethrows on a TmspException. Only after the commit does ProcesarDataTables combine the
 * strategy's four tables. Percentages compare amounts rounded to whole units, with 100 or -100
 * used when one period has no amount.
 */
using System;
using System.Data;

namespace LanraDor
{
    public class TmspPersConsVentasPorPeriodo : BrilalinComun.TmspPersConsulta
    {
        readonly ImspStrtgyConsVentasPorPeriodo FStrategyPersistor;

        /* 
         * Constructor por defecto
         */
        public TmspPersConsVentasPorPeriodo()
        {
            // Without an argument a TmspStrtgyConsVentasPorPeriodoTodas strategy is used, and its
            // key becomes the registry key for saved settings.
            FStrategyPersistor = new TmspStrtgyConsVentasPorPeriodoTodas();
            FPersValorSerializado.LlaveRegistry = FStrategyPersistor.LlaveRegistry;
        }

        /* 
         * Constructor que acepta una estrategia de persistencia de datos de la consulta de ventas por periodo
         */
        public TmspPersConsVentasPorPeriodo(ImspStrtgyConsVentasPorPeriodo AStrtgyConsVentasPorPeriodo)
        {
            FStrategyPersistor = AStrtgyConsVentasPorPeriodo;
            FPersValorSerializado.LlaveRegistry = FStrategyPersistor.LlaveRegistry;
        }

        protected override BrilalinComun.ImspConsulta Recuperar()
        {
            // Settings are read and written as a serialized TmspConsVentasPorPeriodo under the
            // strategy's registry key.
            return FPersValorSerializado.Recuperar<TmspConsVentasPorPeriodo>();
        }

        protected override void GuardarSerializado(BrilalinComun.ImspConsulta AConsulta)
        {
            var lCons = AConsulta as TmspConsVentasPorPeriodo;
            FPersValorSerializado.Guardar<TmspConsVentasPorPeriodo>(lCons);
        }

        public override void ObtenerDatos(BrilalinComun.ImspConsulta AConsVentasPeriodo)
        {
            var lConsVentasPeriodo = AConsVentasPeriodo as TmspConsVentasPorPeriodo;
            try
            {
                // The isolation level is set before the transaction starts, and the strategy runs
                // on this same session, so its queries share one serializable transaction.
                FSesionBD.SetTransactionType(BrilalinComun.TmspCommon.TmspTransactionType.SERIALIZABLE, false);
                FSesionBD.StartTransaction(this);

                FStrategyPersistor.EjecutarConsulta(lConsVentasPeriodo, FSesionBD);

                FSesionBD.CommitTransaction(this);
            }

            catch (BrilalinComun.TmspException lException)
            {
                // Rolling back before reporting leaves no open transaction on the session, and the
                // rethrow skips ProcesarDataTables so the query object keeps its previous tables.
                FSesionBD.RollbackTransaction(this);
                RedactarError(lException, "generar");
                throw;
            }

            ProcesarDataTables(FStrategyPersistor.TblTotalActual, FStrategyPersistor.TblDetalleActual,
                FStrategyPersistor.TblTotalAnterior, FStrategyPersistor.TblDetalleAnterior,
                lConsVentasPeriodo);
        }

        /// <summary>
        /// Builds fresh output tables rather than altering the strategy's tables in place, except
        /// for the current-detail rows removed while matching and the previous-totals row in the
        /// no-current-total case. Row 0 of the breakdown is reserved for whatever part of the
        /// totals the named rows do not explain.
        /// </summary>
        void ProcesarDataTables(DataTable ATablaTotalesAct, DataTable ATablaDetalleAct, DataTable ATablaTotalesAnt,
            DataTable ATablaDetalleAnt, TmspConsVentasPorPeriodo AConsVentasPeriodo)
        {
            // A missing current-detail table is replaced by an empty one with a NOMBRE column,
            // because that column is later made its primary key. A missing previous-detail table
            // simply gives the loop no rows.
            if (ATablaDetalleAct == null) { ATablaDetalleAct = new DataTable(); ATablaDetalleAct.Columns.Add("NOMBRE", typeof(string)); }
            if (ATablaDetalleAnt == null) { ATablaDetalleAnt = new DataTable(); }

            // lMontoAnterior starts at 0 so that a missing previous total counts as zero, and
            // lMontoActual is assigned before each use.
            decimal lMontoActual, lMontoAnterior = 0.0M;

            var lTblTotales = new DataTable();
            var lTblDesglose = new DataTable();
            var lColumna = new DataColumn("VENTA_CANTIDAD_ACTUAL", typeof(decimal));
            lTblTotales.Columns.Add(lColumna);
            lColumna = new DataColumn("VENTA_CANTIDAD_ANTERIOR", typeof(decimal));
            lTblTotales.Columns.Add(lColumna);
            lColumna = new DataColumn("PERC", typeof(decimal));
            lTblTotales.Columns.Add(lColumna);
            lColumna = new DataColumn("NOMBRE", typeof(string));
            lTblDesglose.Columns.Add(lColumna);
            lColumna = new DataColumn("VENTA_CANTIDAD_ACTUAL", typeof(decimal));
            lTblDesglose.Columns.Add(lColumna);
            lColumna = new DataColumn("VENTA_CANTIDAD_ANTERIOR", typeof(decimal));
            lTblDesglose.Columns.Add(lColumna);
            lColumna = new DataColumn("PERC", typeof(decimal));
            lTblDesglose.Columns.Add(lColumna);

            // Only the first row of each totals table is read.
            if(ATablaTotalesAnt != null && ATablaTotalesAnt.Rows.Count > 0)
            {
                lMontoAnterior = BrilalinComun.TmspOpcion.OpcStrToDecimal(ATablaTotalesAnt.Rows[0]["VENTA_CANTIDAD_ANTERIOR"].ToString());
            }

            if (ATablaTotalesAct != null && ATablaTotalesAct.Rows.Count > 0)
            {
                lMontoActual = BrilalinComun.TmspOpcion.OpcStrToDecimal(ATablaTotalesAct.Rows[0]["VENTA_CANTIDAD_ACTUAL"].ToString());
                
                lTblTotales.Rows.Add();
                lTblTotales.Rows[0]["VENTA_CANTIDAD_ACTUAL"] = lMontoActual;
                lTblTotales.Rows[0]["VENTA_CANTIDAD_ANTERIOR"] = lMontoAnterior;

                // When both totals are zero or negative, TblTotales ends up null. Otherwise, for
                // current 150 and previous 120 the PERC value is (150-120)*100/120 = 25. A
                // previous total that rounds to 0, such as 0.4, gives "100.00" instead of a
                // division, and that string is stored in the decimal column.
                if (lMontoActual <= 0 && lMontoAnterior <= 0)
                {
                    lTblTotales = null;
                }
                else if (Math.Round(lMontoAnterior, 0) <= 0)
                    lTblTotales.Rows[0]["PERC"] = "100.00";
                else
                    lTblTotales.Rows[0]["PERC"] = ((Math.Round(lMontoActual, 0) - Math.Round(lMontoAnterior, 0)) * 100) / Math.Round(lMontoAnterior, 0);
            }
            else if(ATablaTotalesAnt != null && ATablaTotalesAnt.Rows.Count > 0 && lMontoAnterior > 0.0M)
            {
                // With no current totals but a positive previous total, the strategy's
                // previous-totals row is marked -100 percent with a current amount of 0 and copied
                // into the totals table, so that table must have PERC and VENTA_CANTIDAD_ACTUAL
                // columns. If neither side has a totals row, TblTotales is an empty table rather
                // than null.
                ATablaTotalesAnt.Rows[0]["PERC"] = "-100.00";
                ATablaTotalesAnt.Rows[0]["VENTA_CANTIDAD_ACTUAL"] = "0.00";
                lTblTotales.ImportRow(ATablaTotalesAnt.Rows[0]);
            }

            // Previous-period names are matched to current-period names by NOMBRE. Each matched
            // current row is removed, so the second loop only sees names that are absent from the
            // previous period.
            if (AConsVentasPeriodo.DesglosarResultados)
            {
                DataRow lRenglon;
                int lPosRenglon;

                decimal lTotActual = 0.0M, lTotAnterior = 0.0M;

                // Making NOMBRE the primary key is what lets Rows.Find look rows up by name, and
                // setting it fails if the current detail holds duplicate or null names.
                ATablaDetalleAct.PrimaryKey = new[] { ATablaDetalleAct.Columns["NOMBRE"] };

                // This placeholder row with an empty name later receives the unexplained remainder
                // of the totals, or it is removed.
                lTblDesglose.Rows.Add();
                lPosRenglon = lTblDesglose.Rows.Count - 1;
                lTblDesglose.Rows[lPosRenglon]["NOMBRE"] = string.Empty;
                lTblDesglose.Rows[lPosRenglon]["VENTA_CANTIDAD_ACTUAL"] = 0.0;
                lTblDesglose.Rows[lPosRenglon]["VENTA_CANTIDAD_ANTERIOR"] = 0.0;
                lTblDesglose.Rows[lPosRenglon]["PERC"] = 0.0;

                foreach (DataRow lRenAnt in ATablaDetalleAnt.Rows)
                {
                    lMontoAnterior = BrilalinComun.TmspOpcion.OpcStrToDecimal(lRenAnt["VENTA_CANTIDAD_ANTERIOR"].ToString());

                    lRenglon = ATablaDetalleAct.Rows.Find(lRenAnt["NOMBRE"]);

                    if (lRenglon == null)
                    {
                        // A name that appears only in the previous period is listed at -100
                        // percent if its amount is positive and is added to the previous subtotal;
                        // otherwise it is dropped.
                        if (lMontoAnterior > 0)
                        {
                            lTblDesglose.Rows.Add();
                            lPosRenglon = lTblDesglose.Rows.Count - 1;

                            lTblDesglose.Rows[lPosRenglon]["NOMBRE"] = lRenAnt["NOMBRE"];
                            lTblDesglose.Rows[lPosRenglon]["VENTA_CANTIDAD_ACTUAL"] = 0.0;
                            lTblDesglose.Rows[lPosRenglon]["VENTA_CANTIDAD_ANTERIOR"] = lMontoAnterior;
                            lTblDesglose.Rows[lPosRenglon]["PERC"] = -100.0;

                            lTotAnterior += lMontoAnterior;
                        }
                    }
                    else
                    {
                        lMontoActual = BrilalinComun.TmspOpcion.OpcStrToDecimal(lRenglon["VENTA_CANTIDAD_ACTUAL"].ToString());

                        // A matched name whose amounts are both zero or negative is not listed,
                        // yet its row is still removed below so the second loop ignores it.
                        if (lMontoActual > 0 || lMontoAnterior > 0)
                        {
                            lTblDesglose.Rows.Add();
                            lPosRenglon = lTblDesglose.Rows.Count - 1;

                            lTblDesglose.Rows[lPosRenglon]["NOMBRE"] = lRenglon["NOMBRE"];
                            lTblDesglose.Rows[lPosRenglon]["VENTA_CANTIDAD_ACTUAL"] = BrilalinComun.TmspOpcion.OpcStrToDecimal(lRenglon["VENTA_CANTIDAD_ACTUAL"].ToString());
                            lTblDesglose.Rows[lPosRenglon]["VENTA_CANTIDAD_ANTERIOR"] = lMontoAnterior;


                            if (Math.Round(lMontoAnterior, 0) <= 0)
                                lTblDesglose.Rows[lPosRenglon]["PERC"] = "100.00";
                            else
                                lTblDesglose.Rows[lPosRenglon]["PERC"] = ((Math.Round(lMontoActual, 0) - Math.Round(lMontoAnterior, 0)) * 100) / Math.Round(lMontoAnterior, 0);

                            lTotActual += lMontoActual;
                            lTotAnterior += lMontoAnterior;
                        }

                        // This removes the row from the strategy's current-detail table itself,
                        // not from a copy.
                        ATablaDetalleAct.Rows.Remove(lRenglon);
                    }
                }

                // The breakdown is keyed by NOMBRE from this point so that the second loop can
                // skip names that are already listed.
                lTblDesglose.PrimaryKey = new[] { lTblDesglose.Columns["NOMBRE"] };

                foreach (DataRow lRenActual in ATablaDetalleAct.Rows)
                {
                    lMontoActual = BrilalinComun.TmspOpcion.OpcStrToDecimal(lRenActual["VENTA_CANTIDAD_ACTUAL"].ToString());

                    lRenglon = lTblDesglose.Rows.Find(lRenActual["NOMBRE"]);

                    // A name that appears only in the current period is added at 100 percent when
                    // its amount is positive. Its placeholder name is replaced immediately after
                    // the row is added.
                    if (lRenglon == null && lMontoActual > 0)
                    {
                        lTblDesglose.Rows.Add(new object[] { "NOMBRE" });
                        lPosRenglon = lTblDesglose.Rows.Count - 1;

                        lTblDesglose.Rows[lPosRenglon]["NOMBRE"] = lRenActual["NOMBRE"];
                        lTblDesglose.Rows[lPosRenglon]["VENTA_CANTIDAD_ACTUAL"] = lMontoActual;
                        lTblDesglose.Rows[lPosRenglon]["VENTA_CANTIDAD_ANTERIOR"] = 0.0;
                        lTblDesglose.Rows[lPosRenglon]["PERC"] = 100.0;

                        lTotActual += lMontoActual;
                    }
                }

                // Row 0 carries the part of the totals that the listed rows do not account for.
                // For example, totals of 1000 current and 800 previous against named sums of 900
                // and 800 give row 0 the values 100 and 0, with PERC "100.00". If both differences
                // are zero or negative, the row keeps its initial PERC of 0. When the sums match,
                // or when there are no totals, row 0 is dropped.
                if (lTblTotales != null && lTblTotales.Rows.Count > 0)
                {
                    if (decimal.Parse(lTblTotales.Rows[0]["VENTA_CANTIDAD_ACTUAL"].ToString()) != lTotActual ||
                       decimal.Parse(lTblTotales.Rows[0]["VENTA_CANTIDAD_ANTERIOR"].ToString()) != lTotAnterior)
                    {
                        lMontoActual = decimal.Parse(lTblTotales.Rows[0]["VENTA_CANTIDAD_ACTUAL"].ToString()) - lTotActual;
                        lMontoAnterior = decimal.Parse(lTblTotales.Rows[0]["VENTA_CANTIDAD_ANTERIOR"].ToString()) - lTotAnterior;

                        lTblDesglose.Rows[0]["VENTA_CANTIDAD_ACTUAL"] = lMontoActual;
                        lTblDesglose.Rows[0]["VENTA_CANTIDAD_ANTERIOR"] = lMontoAnterior;

                        if (lMontoActual > 0 || lMontoAnterior > 0)
                        {
                            if (Math.Round(lMontoAnterior) <= 0)
                                lTblDesglose.Rows[0]["PERC"] = "100.00";
                            else
                                lTblDesglose.Rows[0]["PERC"] = ((Math.Round(lMontoActual, 0) - Math.Round(lMontoAnterior, 0)) * 100) / Math.Round(lMontoAnterior, 0);
                        }
                    }
                    else
                        lTblDesglose.Rows.RemoveAt(0);
                }
                else
                    lTblDesglose.Rows.RemoveAt(0);
            }

            // TblTotales can be null, an empty table or one row. When DesglosarResultados is
            // false, TblDesglose holds only the column definitions.
            AConsVentasPeriodo.TblDesglose = lTblDesglose;
            AConsVentasPeriodo.TblTotales = lTblTotales;
        }

        /// <summary>
        /// Returns the strategy's registry key, or an empty string when no strategy is set.
        /// </summary>
        public override string GetLlaveRegistry()
        {
            if (FStrategyPersistor != null)
            {
                return FStrategyPersistor.LlaveRegistry;
            }
            else
            {
                return string.Empty;
            }
        }

        protected override string GetNombreValorRegistry()
        {
            // Every instance uses this same value name under its strategy's registry key.
            return "default";
        }
    }
}
