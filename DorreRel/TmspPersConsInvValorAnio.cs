/*
 * Runs the yearly inventory value query through a strategy object and then shapes its two result
 * tables before it hands them to the query object. The strategy is chosen at construction, with
 * the all-records one as the default. It supplies the registry key used to save and restore
 * queries and, after EjecutarConsulta, exposes the totals and monthly breakdown tables.
 * ObtenerDatos runs the query inside a view transaction and only after the commit calls
 * ProcesarDataTables, which fills percentage columns, may replace the totals with an empty table
 * and trims months after the period's end month.
 */
using System;
using System.Data;
using BrilalinComun;

namespace DorreRel
{
    /// <summary>
    /// Persiste los datos de TmspConsInvValorAnio
    /// </summary>
    public class TmspPersConsInvValorAnio : TmspPersConsulta
    {
        #region Atributos Privados
        /// <summary>
        /// Set once by a constructor; it runs the query and supplies the registry key.
        /// </summary>
        private readonly ImspStrtgyConsInvValorAnio FStrategyPersistor;

        #endregion

        #region Constructores
        /// <summary>
        /// Instancia New
        /// </summary>
        public TmspPersConsInvValorAnio()
        {
            FStrategyPersistor = new TmspStrtgyConsInvValorAnioTodos();
            // Points the serialized value store at the strategy's key, so saved queries are read
            // and written under that strategy's key.
            FPersValorSerializado.LlaveRegistry = this.FStrategyPersistor.LlaveRegistry;//Todos
        }

        /// <summary>
        /// Inicializa una instancia del persistor con el parámetro de tipo consulta
        /// </summary>
        /// <param name="AStrtgyConsInvValorAnio"></param>
        public TmspPersConsInvValorAnio(ImspStrtgyConsInvValorAnio AStrtgyConsInvValorAnio)
        {
            FStrategyPersistor = AStrtgyConsInvValorAnio;
            // Same wiring as the default constructor but with the caller's strategy, which must be
            // non-null because its key is read at once.
            FPersValorSerializado.LlaveRegistry = this.FStrategyPersistor.LlaveRegistry;
        }

        #endregion

        #region M&eacute;todos protegidos
        protected override ImspConsulta Recuperar()
        {
            TmspConsInvValorAnio vConsInvValorAnio;

            // Restores a saved query object from the store keyed in the constructor.
            vConsInvValorAnio = FPersValorSerializado.Recuperar<TmspConsInvValorAnio>();

            return vConsInvValorAnio;
        }

        /// <summary>
        /// Guarda la consulta serializada en el registry.
        /// </summary>
        /// <param name="AConsulta">Consulta a guardar.</param>
        protected override void GuardarSerializado(ImspConsulta AConsulta)
        {            
            var vConsInvValorAnio = (AConsulta as TmspConsInvValorAnio);
            FPersValorSerializado.Guardar<TmspConsInvValorAnio>(vConsInvValorAnio);
        }
        #endregion

        #region M&eacute;todos P&uacute;blicos

        /// <summary>
        /// Ejecuta la consulta y procesa las tablas de resultados.
        /// </summary>
        public override void ObtenerDatos(ImspConsulta AConsInvValorAnio)
        {
            TmspConsInvValorAnio vConsInvValorAnio = (AConsInvValorAnio as TmspConsInvValorAnio);
            
            // Clears both tables first, so if the query throws, the caller is left with null
            // tables rather than the results of an earlier run.
            vConsInvValorAnio.TblDesglose = null;
            vConsInvValorAnio.TblTotales = null;

            try
            {
                // Read-only (Vista) transaction; a TmspException rolls it back, is reported
                // through RedactarError with the "generar" action and is rethrown, so
                // ProcesarDataTables never runs after a failed query.
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Vista, false);
                FSesionBD.StartTransaction(this);
                FStrategyPersistor.EjecutarConsulta(vConsInvValorAnio,this.FSesionBD);
                FSesionBD.CommitTransaction(this);
            }
            catch (TmspException ex)
            {
                FSesionBD.RollbackTransaction(this);
                this.RedactarError(ex, "generar");
                throw;
            }

            // Post-processing reads the tables from the strategy, not from the query object, and
            // runs after the transaction has been committed.
            this.ProcesarDataTables(FStrategyPersistor.TblTotales, FStrategyPersistor.TblDesglose,vConsInvValorAnio);
        }        

        /// <summary>
        /// Metodo donde se realiza las comparaciones de los datatables
        /// </summary>
        /// <param name="ATablaTotales"></param>
        /// <param name="ATablaDetalle"></param>
        /// <param name="AConsInvValorAnio"></param>
        private void ProcesarDataTables(DataTable ATablaTotales, DataTable ATablaDetalle,TmspConsInvValorAnio AConsInvValorAnio)
        {
            // Expects the totals table to have at least one row; both yearly totals are read from
            // its first row.
            Decimal vValorActual = TmspOpcion.OpcStrToDecimal(ATablaTotales.Rows[0]["VALOR_TOTAL_ACTUAL"].ToString());
            Decimal vValorAnterior = TmspOpcion.OpcStrToDecimal(ATablaTotales.Rows[0]["VALOR_TOTAL_ANTERIOR"].ToString());
        
            // Three cases: both totals zero and no month with inventory gives an empty totals
            // table; both zero but some month with inventory keeps the row with PERC 0; otherwise
            // PERC is GetPorcentaje of the current total against the previous one.
            if (vValorActual == Decimal.Zero && vValorAnterior == Decimal.Zero && !this.ExisteInventarioAlgunMes(ATablaDetalle, AConsInvValorAnio))
                ATablaTotales = new DataTable();
            else if (vValorActual == Decimal.Zero && vValorAnterior == Decimal.Zero)
                ATablaTotales.Rows[0]["PERC"] = Decimal.Zero;
            else
                ATablaTotales.Rows[0]["PERC"] = TmspNumFuncs.GetPorcentaje(vValorActual, vValorAnterior);

            // Assigned after the branch so that in the first case the query object receives the
            // new empty table.
            AConsInvValorAnio.TblTotales = ATablaTotales;

            //Cálculo de porcentaje antes de eliminar meses que no han sucedido
            DateTime vFecha = AConsInvValorAnio.FechaFinalPeriodoActual;
            // The month of the period's end date decides how many breakdown rows remain.
            int vMesActual = vFecha.Month;

            // Walks the twelve monthly rows from index 11 down, so the breakdown must hold rows 0
            // to 11; each row's percentage is written before that row may be removed.
            for (int i = 11; i >= 0; i--)
            {
                vValorActual = TmspOpcion.OpcStrToDecimal(ATablaDetalle.Rows[i]["VALOR_ACTUAL"].ToString());
                vValorAnterior = TmspOpcion.OpcStrToDecimal(ATablaDetalle.Rows[i]["VALOR_ANTERIOR"].ToString());
                ATablaDetalle.Rows[i]["PERC"] = TmspNumFuncs.GetPorcentaje(vValorActual, vValorAnterior);

                //Eliminar de la tabla de desglose referente a las fechas de los DatePicker
                if (i >= vMesActual)
                {
                    // Removing the last row at step i removes row i itself, because all later rows
                    // are already gone. Example: end month 3 removes rows 11 down to 3 and leaves
                    // January to March.
                    ATablaDetalle.Rows.RemoveAt((ATablaDetalle.Rows.Count - 1));
                }
            }

            AConsInvValorAnio.TblDesglose = ATablaDetalle;
        }

        /// <summary>
        /// True as soon as any breakdown row has a non-zero current value, or a non-zero previous
        /// value when CompararAnioAnterior is set; text that TryParse can't read counts as zero.
        /// </summary>
        private bool ExisteInventarioAlgunMes(DataTable ATablaDetalles, TmspConsInvValorAnio AConsulta)
        {
            for (int vContador = 0; vContador < ATablaDetalles.Rows.Count; vContador++)
            {
                decimal vValor;
                decimal.TryParse(ATablaDetalles.Rows[vContador]["VALOR_ACTUAL"].ToString(), out vValor);

                if (vValor != decimal.Zero)
                    return true;

                if (AConsulta.CompararAnioAnterior)
                {
                    decimal.TryParse(ATablaDetalles.Rows[vContador]["VALOR_ANTERIOR"].ToString(), out vValor);

                    if (vValor != decimal.Zero)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Obtiene la llave de registry donde
        /// se almacenan las coonsultas guardadas.
        /// </summary>
        /// <returns>llave</returns>
        public override string GetLlaveRegistry()
        {
            // Falls back to an empty string when no strategy is set.
            if (this.FStrategyPersistor != null)
                return this.FStrategyPersistor.LlaveRegistry;

            return string.Empty;
        }

        /// <summary>
        /// Returns the same value name for every strategy; only the key varies.
        /// </summary>
        protected override string GetNombreValorRegistry()
        {
            return "default";
        }
        #endregion
    }
}
