using System;
using System.Collections;
using System.Data;
using BrilalinComun;

namespace DorreRel
{
    /// <summary>
    /// Persiste los datos de TmspConsInvValor
    /// </summary>
    public class TmspPersConsInvValor : TmspPersConsulta
    {
        #region Atributos Privados
        /// <summary>
        /// The strategy runs the query and supplies the registry key under which saved queries are
        /// stored.
        /// </summary>
        private readonly ImspStrtgyConsInvValor FStrategyPersistor;
        #endregion

        /// <summary>
        /// Instancia New
        /// </summary>
        public TmspPersConsInvValor()
        {
            FStrategyPersistor = new TmspStrtgyConsInvValorTodos();
            FPersValorSerializado.LlaveRegistry = this.FStrategyPersistor.LlaveRegistry;//Todos
        }

        /// <summary>
        /// Inicializa una instancia del persistor con el parámetro de tipo consulta
        /// </summary>
        /// <param name="AStrtgyConsInvValor"></param>
        public TmspPersConsInvValor(ImspStrtgyConsInvValor AStrtgyConsInvValor)
        {
            FStrategyPersistor = AStrtgyConsInvValor;
            FPersValorSerializado.LlaveRegistry = this.FStrategyPersistor.LlaveRegistry;
        }

        #region M&eacute;todos protegidos
         protected override ImspConsulta Recuperar()
        {
            TmspConsInvValor vConsInvValor;

            vConsInvValor = FPersValorSerializado.Recuperar<TmspConsInvValor>();

            return vConsInvValor;
        }

        /// <summary>
        /// Guarda la consulta serializada en el registry.
        /// </summary>
        /// <param name="AConsulta">Consulta a guardar.</param>
        protected override void GuardarSerializado(ImspConsulta AConsulta)
        {
            var vConsInvValor = (AConsulta as TmspConsInvValor);
            FPersValorSerializado.Guardar<TmspConsInvValor>(vConsInvValor);
        }

        #endregion

        #region M&eacute;todos P&uacute;blicos

        /// <summary>
        /// Ejecuta la consulta y procesa las tablas de resultados.
        /// </summary>
        public override void  ObtenerDatos(ImspConsulta AConsInvValor)
        {
            // The argument must be a TmspConsInvValor; otherwise the cast gives null and the next
            // line throws.
            TmspConsInvValor vConsInvValor = (AConsInvValor as TmspConsInvValor);

            // Cleared first so tables from an earlier run never survive a failed query.
            vConsInvValor.TblDesglose = null;
            vConsInvValor.TblTotales = null;

            try
            {
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Vista, false);
                FSesionBD.StartTransaction(this);
                FStrategyPersistor.EjecutarConsulta(vConsInvValor, this.FSesionBD);
                FSesionBD.CommitTransaction(this);
            }
            catch (TmspException ex)
            {
                // The error is reworded by RedactarError before the rethrow.
                FSesionBD.RollbackTransaction(this);
                this.RedactarError(ex, "generar");
                throw;
            }

            // Runs after the commit, on the tables the strategy filled into the query object.
            this.ProcesarDataTables(vConsInvValor);
        }

        /// <summary>
        /// Metodo donde se realiza las comparaciones de los datatables
        /// </summary>
        /// <param name="AConsInvValor"></param>
        private void ProcesarDataTables(TmspConsInvValor AConsInvValor)
        {
            // Without a breakdown, a first totals row with a zero value is removed, leaving the
            // totals table empty.
            if (!AConsInvValor.DesglosarResultados)
            {
                if (AConsInvValor.TblTotales != null && AConsInvValor.TblTotales.Rows.Count > 0)
                    if (TmspOpcion.OpcStrToDecimal(AConsInvValor.TblTotales.Rows[0]["VALOR_TOTAL_INVENTARIO"].ToString()) == Decimal.Zero)
                        AConsInvValor.TblTotales.Rows.RemoveAt(0);
            }
            else
            {
                //se necesita otro row en las totales para recorrer
                //el mismo row y poner los acumulados
                AConsInvValor.TblTotales.Rows.Add();
                // In breakdown mode both TblTotales and TblDesglose must be non-null.
                Decimal vAcumTotalInventario= 0;

                //El siguiente arraylist es para eliminar los registros en donde el Valor_total = 0
                ArrayList vRegistrosEliminados = new ArrayList();
                // Example: VALOR_TOTAL values 100, 0 and 50 give a total of 150, and the 0 row is
                // dropped.
                foreach (DataRow vDesglose in AConsInvValor.TblDesglose.Rows)
                {
                    vAcumTotalInventario += TmspOpcion.OpcStrToDecimal(vDesglose["VALOR_TOTAL"].ToString());
                    if (TmspOpcion.OpcStrToDecimal(vDesglose["VALOR_TOTAL"].ToString()) == Decimal.Zero)
                        vRegistrosEliminados.Add(vDesglose);
                }

                //Aqui se eliminan desde el datatable los registros en donde el Valor_total = 0
                foreach (DataRow vRegistro in vRegistrosEliminados)
                    AConsInvValor.TblDesglose.Rows.Remove(vRegistro);

                // The sum is written to the first totals row. With no earlier rows, that is the
                // row just added.
                AConsInvValor.TblTotales.Rows[0]["VALOR_TOTAL_INVENTARIO"] = vAcumTotalInventario;
                if (vAcumTotalInventario == Decimal.Zero)
                    AConsInvValor.TblTotales.Rows.RemoveAt(0);
            }
        }

        /// <summary>
        /// Obtiene la llave de registry donde
        /// se almacenan las coonsultas guardadas.
        /// </summary>
        /// <returns>llave</returns>
        public override string GetLlaveRegistry()
        {
            // Without a strategy the key is empty.
            if (this.FStrategyPersistor != null)
                return this.FStrategyPersistor.LlaveRegistry;

            return string.Empty;
        }

        protected override string GetNombreValorRegistry()
        {
            return "default";
        }
        #endregion
    }
}
