/*
 * Runs the yearly sales query and shapes its results into a twelve-month table and a one-row
 * totals table. A strategy object, TmspStrtgyConsVentasAnioTodas by default, runs the query in a
 * read-only transaction and exposes four result tables: first and second semester of the current
 * and previous year. Each row of those tables carries six month columns, VENTA_1 to VENTA_6.
 * ObtenerDatos adds every row into the month rows and grand totals, and ProcesarDataTables then
 * computes year-over-year percentages, drops months after the period's end, and stores both tables
 * on the query. The strategy's LlaveRegistry also keys where the query parameters are saved and
 * read.
 */
using BrilalinComun;
using DorreRel;
using System;
using System.Data;

namespace LanraDor
{
    public class TmspPersConsVentasAnio : TmspPersConsulta
    {
        /// <summary>
        /// Set at construction and never replaced. It runs the query, holds the four semester
        /// tables and supplies the registry key.
        /// </summary>
        private readonly ImspStrtgyConsVentasAnio FStrategyPersistor;
        public TmspPersConsVentasAnio()
        {
            FStrategyPersistor = new TmspStrtgyConsVentasAnioTodas();
            // The serialized-value store is pointed at the strategy's key, so saved query
            // parameters live under that key.
            FPersValorSerializado.LlaveRegistry = FStrategyPersistor.LlaveRegistry;
        }
        public TmspPersConsVentasAnio(ImspStrtgyConsVentasAnio AStrtgyConsVentasAnio)
        {
            FStrategyPersistor = AStrtgyConsVentasAnio;
            FPersValorSerializado.LlaveRegistry = FStrategyPersistor.LlaveRegistry;
        }
        #region Miembros de ImspPersConsulta

        /// <summary>
        /// Deserializes the saved parameters as a TmspConsVentasAnio.
        /// </summary>
        protected override ImspConsulta Recuperar()
        {
            return FPersValorSerializado.Recuperar<TmspConsVentasAnio>();
        }

        protected override void GuardarSerializado(ImspConsulta AConsulta)
        {
            // The cast with as means any other query type reaches Guardar as null.
            TmspConsVentasAnio lConsulta = AConsulta as TmspConsVentasAnio;
            FPersValorSerializado.Guardar<TmspConsVentasAnio>(lConsulta);
        }
        public override void ObtenerDatos(ImspConsulta AConsVentasAnio)
        {
            // Previous results are cleared first, so a failed run leaves null tables on the query
            // instead of stale ones.
            TmspConsVentasAnio lConsulta = AConsVentasAnio as TmspConsVentasAnio;
            lConsulta.TblDesglose = null;
            lConsulta.TblTotales = null;
            DataTable lTablaTotales;
            DataTable lTablaDetalle;

            // If the strategy throws a TmspException, the transaction is rolled back, the message
            // is written for the "generar" action, and the exception is rethrown before any table
            // is built. Only TmspException is caught here.
            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.TRREADONLY, false);
                FSesionBD.StartTransaction(this);
                FStrategyPersistor.EjecutarConsulta(lConsulta, FSesionBD);
                FSesionBD.CommitTransaction(this);
            }
            catch (TmspException ex)
            {
                FSesionBD.RollbackTransaction(this);
                RedactarError(ex, "generar");
                throw;
            }

            // Fresh zero-filled tables: twelve month rows and one totals row. Current-year data
            // goes into VENTA_CANTIDAD_ACTUAL and previous-year data into VENTA_CANTIDAD_ANTERIOR.
            // Semester 1 fills rows 0 to 5 and semester 2 fills rows 6 to 11, and a null strategy
            // table is skipped.
            lTablaTotales = GetDataTableTotales();
            lTablaDetalle = GetDataTableDetalles();
            AcumularDetalle(lTablaDetalle, lTablaTotales, FStrategyPersistor.TblDetalleActualSemestre1, true, 1);
            AcumularDetalle(lTablaDetalle, lTablaTotales, FStrategyPersistor.TblDetalleActualSemestre2, true, 2);
            AcumularDetalle(lTablaDetalle, lTablaTotales, FStrategyPersistor.TblDetalleAnteriorSemestre1, false, 1);
            AcumularDetalle(lTablaDetalle, lTablaTotales, FStrategyPersistor.TblDetalleAnteriorSemestre2, false, 2);

            ProcesarDataTables(lTablaDetalle, lTablaTotales, lConsulta);

        }

        /// <summary>
        /// Totals percentage. When both totals are zero and no month has data, the totals are
        /// replaced by an empty table. When both are zero but some month is nonzero, the percentage
        /// is 0. When the rounded previous total is zero or less, it is 100. Otherwise it is
        /// (round(current) − round(previous)) × 100 / round(previous). Example: current 1500.4 and
        /// previous 1200.6 round to 1500 and 1201, giving 299 × 100 / 1201 ≈ 24.9.
        /// </summary>
        private void ProcesarDataTables(DataTable ATablaDetalle, DataTable ATablaTotales,
            TmspConsVentasAnio AConsVentasAnio)
        {
            DateTime lFechaFinalActual = AConsVentasAnio.FechaFinalPeriodoActual;
            decimal lVentaActual;
            decimal lVentaAnterior;

            // Row 0 always exists here because GetDataTableTotales adds it.
            lVentaActual = TmspOpcion.OpcStrToDecimal(ATablaTotales.Rows[0]["VENTA_CANTIDAD_ACTUAL"].ToString());
            lVentaAnterior = TmspOpcion.OpcStrToDecimal(ATablaTotales.Rows[0]["VENTA_CANTIDAD_ANTERIOR"].ToString());

            //Compara todas las cifras de los meses, actual y anterior
            //Si todas son cero, y no valida todos los meses, hay que enviar una DataTable cero al 
            //servicio para indicarle que no existen datos
            //Todo lo anterior lo hace porque cuando la cabecera es cero el servicio, lanza por default
            //el mes actual, y esto en la mayor parte de los casos es un error.
            if (lVentaActual == 0 && lVentaAnterior == 0 &&
                !ExisteVentasAlgunMes(ATablaDetalle, AConsVentasAnio))
            {
                // The new table has no columns and no rows; it is what gets stored in TblTotales
                // just below.
                ATablaTotales = new DataTable();
            }
            else if (lVentaActual == 0 && lVentaAnterior == 0)
            {
                ATablaTotales.Rows[0]["PERC"] = 0;
            }
            else if (Math.Round(lVentaAnterior, 0) <= 0)
            {
                ATablaTotales.Rows[0]["PERC"] = "100.00";
            }
            else
            {
                ATablaTotales.Rows[0]["PERC"] = ((Math.Round(lVentaActual, 0) - Math.Round(lVentaAnterior, 0)) * 100) / Math.Round(lVentaAnterior, 0);
            }

            AConsVentasAnio.TblTotales = ATablaTotales;

            //Obtiene el mes final del periodo de la consulta
            //Para deberminar donde se eliminará los registros recuperados
            int lMesConsultaFinal = lFechaFinalActual.Month;

            // Walks from December (index 11) back to January. If the current value is positive and
            // the rounded previous value is positive, the month gets the percentage change. If
            // neither is positive it gets 0, if only the current value is positive it gets 100,
            // and otherwise it gets -100. Example: current 80 and previous 100 give (80 − 100) ×
            // 100 / 100 = -20.
            for (int i = 11; i >= 0; i--)
            {
                lVentaActual = TmspOpcion.OpcStrToDecimal(ATablaDetalle.Rows[i]["VENTA_CANTIDAD_ACTUAL"].ToString());
                lVentaAnterior = TmspOpcion.OpcStrToDecimal(ATablaDetalle.Rows[i]["VENTA_CANTIDAD_ANTERIOR"].ToString());
                if (lVentaActual > 0 && Math.Round(lVentaAnterior, 0) > 0)
                {
                    ATablaDetalle.Rows[i]["PERC"] = ((Math.Round(lVentaActual, 0) - Math.Round(lVentaAnterior, 0)) * 100) / Math.Round(lVentaAnterior, 0);
                }
                else if (lVentaActual <= 0 && lVentaAnterior <= 0)
                {
                    ATablaDetalle.Rows[i]["PERC"] = 0;
                }
                else if (lVentaActual > 0)
                {
                    ATablaDetalle.Rows[i]["PERC"] = 100;
                }
                else
                {
                    ATablaDetalle.Rows[i]["PERC"] = -100;
                }
                // Months after the period's last month are removed. When that month is March (3),
                // indices 11 down to 3 each drop the last row, leaving January to March, and a
                // December period removes nothing. Walking backwards keeps Rows[i] valid, because
                // when i is reached the rows past it are already gone and the last row is row i
                // itself.
                if (i >= lMesConsultaFinal)
                {
                    ATablaDetalle.Rows.RemoveAt(ATablaDetalle.Rows.Count - 1);
                }
            }
            AConsVentasAnio.TblDesglose = ATablaDetalle;
        }
        /// <summary>
        /// Returns true at the first month with a nonzero current-year value, or a nonzero
        /// previous-year value when CompararAnioAnterior is set. A value that fails to parse counts
        /// as 0, because TryParse sets lVenta to 0 on failure.
        /// </summary>
        private bool ExisteVentasAlgunMes(DataTable ATablaDetalles, TmspConsVentasAnio AConsulta)
        {
            decimal lVenta;

            for (int i = 0; i < ATablaDetalles.Rows.Count; i++)
            {
                decimal.TryParse(ATablaDetalles.Rows[i]["VENTA_CANTIDAD_ACTUAL"].ToString(), out lVenta);
                if (lVenta != 0)
                {
                    return true;
                }
                if (AConsulta.CompararAnioAnterior)
                {
                    decimal.TryParse(ATablaDetalles.Rows[i]["VENTA_CANTIDAD_ANTERIOR"].ToString(), out lVenta);
                    if (lVenta != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Twelve rows in calendar order with January at index 0. AcumularDetalle's offsets and the
        /// trimming loop in ProcesarDataTables both rely on this index-to-month order. The numbers
        /// start at 0 so the sums can be added in directly.
        /// </summary>
        private DataTable GetDataTableDetalles()
        {
            DataTable lTabla = new DataTable();
            //Columnas
            DataColumn lColNombre = new DataColumn("NOMBRE", typeof(string));
            lTabla.Columns.Add(lColNombre);
            DataColumn lColVenta_Cantidad_Actual = new DataColumn("VENTA_CANTIDAD_ACTUAL", typeof(decimal));
            lTabla.Columns.Add(lColVenta_Cantidad_Actual);
            DataColumn lColVenta_Cantidad_Anterior = new DataColumn("VENTA_CANTIDAD_ANTERIOR", typeof(decimal));
            lTabla.Columns.Add(lColVenta_Cantidad_Anterior);
            DataColumn lColPerc = new DataColumn("PERC", typeof(decimal));
            lTabla.Columns.Add(lColPerc);
            DataColumn lColNombre_Corto = new DataColumn("NOMBRE_CORTO", typeof(string));
            lTabla.Columns.Add(lColNombre_Corto);
            //Datos default
            lTabla.Rows.Add(new object[] { "Enero", 0, 0, 0, "Ene" });
            lTabla.Rows.Add(new object[] { "Febrero", 0, 0, 0, "Feb" });
            lTabla.Rows.Add(new object[] { "Marzo", 0, 0, 0, "Mar" });
            lTabla.Rows.Add(new object[] { "Abril", 0, 0, 0, "Abr" });
            lTabla.Rows.Add(new object[] { "Mayo", 0, 0, 0, "May" });
            lTabla.Rows.Add(new object[] { "Junio", 0, 0, 0, "Jun" });
            lTabla.Rows.Add(new object[] { "Julio", 0, 0, 0, "Jul" });
            lTabla.Rows.Add(new object[] { "Agosto", 0, 0, 0, "Ago" });
            lTabla.Rows.Add(new object[] { "Septiembre", 0, 0, 0, "Sep" });
            lTabla.Rows.Add(new object[] { "Octubre", 0, 0, 0, "Oct" });
            lTabla.Rows.Add(new object[] { "Noviembre", 0, 0, 0, "Nov" });
            lTabla.Rows.Add(new object[] { "Diciembre", 0, 0, 0, "Dic" });
            return lTabla;
        }
        /// <summary>
        /// A single row of zeros that AcumularDetalle adds into and ProcesarDataTables reads.
        /// </summary>
        private DataTable GetDataTableTotales()
        {
            DataTable lTabla = new DataTable();
            DataColumn lColVenta_Cantidad_Actual = new DataColumn("VENTA_CANTIDAD_ACTUAL", typeof(decimal));
            lTabla.Columns.Add(lColVenta_Cantidad_Actual);
            DataColumn lColVenta_Cantidad_Anterior = new DataColumn("VENTA_CANTIDAD_ANTERIOR", typeof(decimal));
            lTabla.Columns.Add(lColVenta_Cantidad_Anterior);
            DataColumn lColPerc = new DataColumn("PERC", typeof(decimal));
            lTabla.Columns.Add(lColPerc);
            lTabla.Rows.Add(new object[] { 0, 0, 0 });
            return lTabla;
        }
        /// <summary>
        /// For each strategy row, adds VENTA_1 to VENTA_6 into the six month rows starting at
        /// lPosicion and adds their sum into the totals row. The column used is current or previous
        /// year according to ADatosActuales. Example: semester 2 and a row with VENTA_1 = 10 add 10
        /// to row 6 (July) and 10 to the grand total.
        /// </summary>
        private void AcumularDetalle(DataTable AAcumuladoDet, DataTable AAcumuladoTot, DataTable ATablaDatos, bool ADatosActuales,
            int ASemestre)
        {
            if (ATablaDatos == null)
            {
                return;
            }
            // Semester 1 starts at row 0 (January); any other value starts at row 6 (July).
            int lPosicion = ASemestre == 1 ? 0 : 6;
            foreach (DataRow lRegistro in ATablaDatos.Rows)
            {
                if (ADatosActuales)
                {
                    AAcumuladoDet.Rows[00 + lPosicion]["VENTA_CANTIDAD_ACTUAL"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_1"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[0 + lPosicion]["VENTA_CANTIDAD_ACTUAL"].ToString());
                    AAcumuladoDet.Rows[01 + lPosicion]["VENTA_CANTIDAD_ACTUAL"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_2"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[1 + lPosicion]["VENTA_CANTIDAD_ACTUAL"].ToString());
                    AAcumuladoDet.Rows[02 + lPosicion]["VENTA_CANTIDAD_ACTUAL"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_3"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[2 + lPosicion]["VENTA_CANTIDAD_ACTUAL"].ToString());
                    AAcumuladoDet.Rows[03 + lPosicion]["VENTA_CANTIDAD_ACTUAL"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_4"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[3 + lPosicion]["VENTA_CANTIDAD_ACTUAL"].ToString());
                    AAcumuladoDet.Rows[04 + lPosicion]["VENTA_CANTIDAD_ACTUAL"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_5"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[4 + lPosicion]["VENTA_CANTIDAD_ACTUAL"].ToString());
                    AAcumuladoDet.Rows[05 + lPosicion]["VENTA_CANTIDAD_ACTUAL"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_6"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[5 + lPosicion]["VENTA_CANTIDAD_ACTUAL"].ToString());
                    AAcumuladoTot.Rows[0]["VENTA_CANTIDAD_ACTUAL"] = TmspOpcion.OpcStrToDecimal(AAcumuladoTot.Rows[0]["VENTA_CANTIDAD_ACTUAL"].ToString())
                                                                    + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_1"].ToString())
                                                                    + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_2"].ToString())
                                                                    + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_3"].ToString())
                                                                    + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_4"].ToString())
                                                                    + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_5"].ToString())
                                                                    + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_6"].ToString());
                }
                else
                {
                    AAcumuladoDet.Rows[00 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_1"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[0 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"].ToString());
                    AAcumuladoDet.Rows[01 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_2"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[1 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"].ToString());
                    AAcumuladoDet.Rows[02 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_3"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[2 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"].ToString());
                    AAcumuladoDet.Rows[03 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_4"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[3 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"].ToString());
                    AAcumuladoDet.Rows[04 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_5"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[4 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"].ToString());
                    AAcumuladoDet.Rows[05 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"] = TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_6"].ToString()) + TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[5 + lPosicion]["VENTA_CANTIDAD_ANTERIOR"].ToString());
                    AAcumuladoTot.Rows[0]["VENTA_CANTIDAD_ANTERIOR"] = TmspOpcion.OpcStrToDecimal(AAcumuladoTot.Rows[0]["VENTA_CANTIDAD_ANTERIOR"].ToString())
                                                                   + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_1"].ToString())
                                                                   + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_2"].ToString())
                                                                   + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_3"].ToString())
                                                                   + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_4"].ToString())
                                                                   + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_5"].ToString())
                                                                   + TmspOpcion.OpcStrToDecimal(lRegistro["VENTA_6"].ToString());
                }
            }
        }
        /// <summary>
        /// Returns the strategy's key, or an empty string when no strategy is set.
        /// </summary>
        public override string GetLlaveRegistry()
        {
            if (FStrategyPersistor != null)
            {
                return FStrategyPersistor.LlaveRegistry;
            }
            return string.Empty;
        }
        /// <summary>
        /// The value name is always "default", whatever strategy is in use.
        /// </summary>
        protected override string GetNombreValorRegistry()
        {
            return "default";
        }
        #endregion
    }
}
