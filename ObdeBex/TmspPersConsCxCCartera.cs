/*
 * Builds a receivables portfolio summary for one currency, optionally narrowed to one customer
 * type or zone. ObtenerDatos creates a one-row totals table and a one-row period breakdown table.
 * It runs an aggregate query over every matching customer, and Acumular folds the result into
 * those rows. When the overdue and upcoming period lengths differ, the query runs a second time
 * with the upcoming length, and that pass fills only the upcoming buckets. Percentages against the
 * receivables balance are then computed. Recuperar and GuardarSerializado persist the consultation
 * settings under a registry key that is specific to the system and the user.
 */
using BrilalinComun;
using System;
using System.Data;
using System.Text;

namespace ObdeBex
{
    public class TmspPersConsCxCCartera : TmspPersConsulta
    {
        /// <summary>
        /// Loads the saved consultation settings from serialized storage, typed as
        /// TmspConsCxCCartera.
        /// </summary>
        protected override ImspConsulta Recuperar()
        {
            return FPersValorSerializado.Recuperar<TmspConsCxCCartera>();
        }

        protected override void GuardarSerializado(ImspConsulta AConsulta)
        {
            // The `as` cast yields null when AConsulta is another ImspConsulta type, and that null
            // is what is passed to Guardar.
            var consulta = AConsulta as TmspConsCxCCartera;
            FPersValorSerializado.Guardar(consulta);
        }

        /// <summary>
        /// Inputs are FechaFinal, MonedaId, both period lengths, the filter settings and the
        /// pending-deposit flag. Results are written to TblTotales and TblDesglose on the same
        /// object.
        /// </summary>
        public override void ObtenerDatos(ImspConsulta AConsCxCCartera)
        {
            var lConsCxCCartera = AConsCxCCartera as TmspConsCxCCartera;
            // Results from any previous run are cleared before the queries start.
            lConsCxCCartera.TblDesglose = null;
            lConsCxCCartera.TblTotales = null;
            // Both tables are created with one row of zeros because Acumular writes into Rows[0]
            // and adds onto the existing values, so that row must exist beforehand.
            var lTablaTotales = new DataTable();
            var lTablaDesglose = new DataTable();
            var lColumnaTD = new DataColumn("SALDO_CXC", typeof(decimal));
            lTablaTotales.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("SALDO_XACR", typeof(decimal));
            lTablaTotales.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("SALDO_ANTICIPOS", typeof(decimal));
            lTablaTotales.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("SALDO_VENCIDO", typeof(decimal));
            lTablaTotales.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("SALDO_X_VENCER", typeof(decimal));
            lTablaTotales.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("PERC_SALDO_VENCIDO", typeof(decimal));
            lTablaTotales.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("PERC_SALDO_POR_VENCER", typeof(decimal));
            lTablaTotales.Columns.Add(lColumnaTD);
            // The seven zeros follow the order of the seven columns added above.
            lTablaTotales.Rows.Add(0m, 0m, 0m, 0m, 0m, 0m, 0m);
            // The breakdown holds three overdue periods and three upcoming periods, each followed
            // by its percentage column.
            lColumnaTD = new DataColumn("SALDO_VENCIDO_PER1", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("PERC_SALDO_VENCIDO_PER1", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("SALDO_VENCIDO_PER2", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("PERC_SALDO_VENCIDO_PER2", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("SALDO_VENCIDO_PER3", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("PERC_SALDO_VENCIDO_PER3", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("SALDO_X_VENCER_PER1", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("PERC_SALDO_X_VENCER_PER1", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("SALDO_X_VENCER_PER2", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("PERC_SALDO_X_VENCER_PER2", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("SALDO_X_VENCER_PER3", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lColumnaTD = new DataColumn("PERC_SALDO_X_VENCER_PER3", typeof(decimal));
            lTablaDesglose.Columns.Add(lColumnaTD);
            lTablaDesglose.Rows.Add(0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m, 0m);
            try
            {
                // Both query passes and all the post-processing run inside one serializable
                // transaction, which is committed only after both result tables are built.
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.Serializable, false);
                FSesionBD.StartTransaction(this);
                var lStrTipoFiltro = string.Empty;
                // Only the type and zone options map to a letter. Any other value leaves an empty
                // string, and then no AND clause is appended below, even when FiltrarConsulta is
                // set.
                switch (lConsCxCCartera.TipoFiltro)
                {
                    case TmspConsCxCCartera.TmspFiltroConsulta.fltrcnsltTipoDeCliente:
                        lStrTipoFiltro = "T";
                        break;
                    case TmspConsCxCCartera.TmspFiltroConsulta.fltrcnsltZonaDeCliente:
                        lStrTipoFiltro = "Z";
                        break;
                }

                string lStrIncluirCxLNR;
                // The same S/N flag is passed as V_INCLUIR_CXL to both the aging function and the
                // advances function.
                if (lConsCxCCartera.IncluirCobrosPorDepositar)
                {
                    lStrIncluirCxLNR = "S";
                }
                else
                {
                    lStrIncluirCxLNR = "N";
                }

                var lStrSQL = new StringBuilder();
                // The SUMs have no GROUP BY, so the whole query yields a single row for all
                // matching customers. COALESCE turns the sums into 0 when no customer matches or
                // the joined functions return nothing.
                lStrSQL.AppendLine("SELECT ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_CXC),0) AS SALDO_CXC, ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_XACR),0) AS SALDO_XACR, ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_VENCIDO),0) AS SALDO_VENCIDO, ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_VENCIDO_PER1),0) AS SALDO_VENCIDO_PER1, ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_VENCIDO_PER2),0) AS SALDO_VENCIDO_PER2, ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_VENCIDO_PER3),0) AS SALDO_VENCIDO_PER3, ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_X_VENCER),0) AS SALDO_X_VENCER, ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_X_VENCER_PER1),0) AS SALDO_X_VENCER_PER1, ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_X_VENCER_PER2),0) AS SALDO_X_VENCER_PER2, ");
                lStrSQL.AppendLine("COALESCE(SUM(B.SALDO_X_VENCER_PER3),0) AS SALDO_X_VENCER_PER3, ");
                lStrSQL.AppendLine("COALESCE(SUM(C.SALDO_ANTICIPOS),0) AS SALDO_ANTICIPOS ");
                lStrSQL.AppendLine("FROM CLIENTES A ");
                lStrSQL.AppendLine("LEFT JOIN ");
                // The aging window always starts at a fixed early date and ends at FechaFinal.
                // V_PER_DIAS sets the length of each of the three periods.
                lStrSQL.AppendLine("ORSP_CL_ANTSAL_CLI_EX(A.CLIENTE_ID,'01/01/1900',@V_FECHA_FIN,@V_PER_DIAS, ");
                lStrSQL.AppendLine("@V_DESGLOSE_MESES,@V_INCLUIR_CXL) B ");
                lStrSQL.AppendLine("ON A.CLIENTE_ID = B.CLIENTE_ID ");
                lStrSQL.AppendLine("LEFT JOIN ");
                lStrSQL.AppendLine("CALC_SALDO_ANTICIPOS_CLI(A.CLIENTE_ID, @V_FECHA_FIN, @V_INCLUIR_CXL) C ");
                lStrSQL.AppendLine("ON A.CLIENTE_ID = C.CLIENTE_ID ");
                lStrSQL.AppendLine("WHERE A.MONEDA_ID = @V_MONEDA_ID");

                // The filter clause and the V_ELEMENTO parameter are both guarded by
                // FiltrarConsulta, so the placeholder and its value are added together.
                if (lConsCxCCartera.FiltrarConsulta)
                {
                    if (lStrTipoFiltro == "T")
                    {
                        lStrSQL.AppendLine("AND A.TIPO_CLIENTE_ID = @V_ELEMENTO");
                    }
                    else if (lStrTipoFiltro == "Z")
                    {
                        lStrSQL.AppendLine("AND A.ZONA_CLIENTE_ID = @V_ELEMENTO");
                    }
                }

                // The first pass uses the overdue period length. V_DESGLOSE_MESES is fixed at N in
                // both passes.
                FSesionBD.SetQuery(lStrSQL.ToString());
                FSesionBD.SetQueryParam("V_FECHA_FIN", lConsCxCCartera.FechaFinal);
                FSesionBD.SetQueryParam("V_PER_DIAS", lConsCxCCartera.DiasPeriodoVencido);
                FSesionBD.SetQueryParam("V_DESGLOSE_MESES", "N");
                FSesionBD.SetQueryParam("V_INCLUIR_CXL", lStrIncluirCxLNR);
                FSesionBD.SetQueryParam("V_MONEDA_ID", lConsCxCCartera.MonedaId);

                if (lConsCxCCartera.FiltrarConsulta)
                {
                    FSesionBD.SetQueryParam("V_ELEMENTO", lConsCxCCartera.IdFiltro);
                }

                lConsCxCCartera.TblDesglose = FSesionBD.EjecutarQueryVista();

                // With equal lengths, one query result supplies both overdue and upcoming buckets
                // ("Iguales"). Otherwise this first pass supplies only the overdue buckets.
                if (lConsCxCCartera.DiasPeriodoVencido == lConsCxCCartera.DiasPeriodoPorVencer)
                {
                    this.Acumular(lTablaDesglose, lTablaTotales, lConsCxCCartera.TblDesglose, "Iguales");
                }
                else
                {
                    this.Acumular(lTablaDesglose, lTablaTotales, lConsCxCCartera.TblDesglose, "Vencido");
                }

                // The second pass reuses the same SQL text with the upcoming period length. For
                // example, with 30 overdue days and 15 upcoming days, the PER1-PER3 overdue
                // buckets come from the 30-day run and the PER1-PER3 upcoming buckets come from
                // the 15-day run. The raw result of this pass replaces TblDesglose until the built
                // table is assigned further down.
                if (lConsCxCCartera.DiasPeriodoPorVencer != lConsCxCCartera.DiasPeriodoVencido)
                {
                    FSesionBD.SetQuery(lStrSQL.ToString());
                    FSesionBD.SetQueryParam("V_FECHA_FIN", lConsCxCCartera.FechaFinal);
                    FSesionBD.SetQueryParam("V_PER_DIAS", lConsCxCCartera.DiasPeriodoPorVencer);
                    FSesionBD.SetQueryParam("V_DESGLOSE_MESES", "N");
                    FSesionBD.SetQueryParam("V_INCLUIR_CXL", lStrIncluirCxLNR);
                    FSesionBD.SetQueryParam("V_MONEDA_ID", lConsCxCCartera.MonedaId);

                    if (lConsCxCCartera.FiltrarConsulta)
                    {
                        FSesionBD.SetQueryParam("V_ELEMENTO", lConsCxCCartera.IdFiltro);
                    }

                    lConsCxCCartera.TblDesglose = FSesionBD.EjecutarQueryVista();
                    this.Acumular(lTablaDesglose, lTablaTotales, lConsCxCCartera.TblDesglose, "Por vencer");
                }

                // Totals are read back through their string form. SALDO_CXC is the divisor for
                // every percentage below.
                var lSaldoCliente = TmspOpcion.OpcStrToDecimal(lTablaTotales.Rows[0]["SALDO_CXC"].ToString());
                var lSaldoXACR = TmspOpcion.OpcStrToDecimal(lTablaTotales.Rows[0]["SALDO_XACR"].ToString());

                // When both the receivables balance and SALDO_XACR are zero or negative, the
                // totals become an empty table with no columns or rows. When SALDO_CXC is 0 but
                // SALDO_XACR is positive, the totals are kept with their percentages left at 0.
                if (lSaldoCliente <= 0 && lSaldoXACR <= 0)
                {
                    lTablaTotales = new DataTable();
                }
                else if (lSaldoCliente != 0)
                {
                    // For example, SALDO_VENCIDO 500 against SALDO_CXC 2000 gives 500 * 100 / 2000
                    // = 25.
                    lTablaTotales.Rows[0]["PERC_SALDO_VENCIDO"] = (TmspOpcion.OpcStrToDecimal(lTablaTotales.Rows[0]["SALDO_VENCIDO"].ToString()) * 100) / lSaldoCliente;
                    lTablaTotales.Rows[0]["PERC_SALDO_POR_VENCER"] = (TmspOpcion.OpcStrToDecimal(lTablaTotales.Rows[0]["SALDO_X_VENCER"].ToString()) * 100) / lSaldoCliente;
                }

                lConsCxCCartera.TblTotales = lTablaTotales;

                if (lTablaDesglose.Rows.Count > 0)
                {
                    // Breakdown percentages use the same SALDO_CXC divisor. When it is 0, the
                    // breakdown is replaced by an empty table instead of keeping zero percentages.
                    if (lSaldoCliente != 0)
                    {
                        lTablaDesglose.Rows[0]["PERC_SALDO_VENCIDO_PER1"] = (TmspOpcion.OpcStrToDecimal(lTablaDesglose.Rows[0]["SALDO_VENCIDO_PER1"].ToString()) * 100) / lSaldoCliente;
                        lTablaDesglose.Rows[0]["PERC_SALDO_VENCIDO_PER2"] = (TmspOpcion.OpcStrToDecimal(lTablaDesglose.Rows[0]["SALDO_VENCIDO_PER2"].ToString()) * 100) / lSaldoCliente;
                        lTablaDesglose.Rows[0]["PERC_SALDO_VENCIDO_PER3"] = (TmspOpcion.OpcStrToDecimal(lTablaDesglose.Rows[0]["SALDO_VENCIDO_PER3"].ToString()) * 100) / lSaldoCliente;

                        lTablaDesglose.Rows[0]["PERC_SALDO_X_VENCER_PER1"] = (TmspOpcion.OpcStrToDecimal(lTablaDesglose.Rows[0]["SALDO_X_VENCER_PER1"].ToString()) * 100) / lSaldoCliente;
                        lTablaDesglose.Rows[0]["PERC_SALDO_X_VENCER_PER2"] = (TmspOpcion.OpcStrToDecimal(lTablaDesglose.Rows[0]["SALDO_X_VENCER_PER2"].ToString()) * 100) / lSaldoCliente;
                        lTablaDesglose.Rows[0]["PERC_SALDO_X_VENCER_PER3"] = (TmspOpcion.OpcStrToDecimal(lTablaDesglose.Rows[0]["SALDO_X_VENCER_PER3"].ToString()) * 100) / lSaldoCliente;
                    }
                    else
                    {
                        lTablaDesglose = new DataTable();
                    }
                }

                // This replaces the raw query result left in TblDesglose with the built breakdown
                // table.
                lConsCxCCartera.TblDesglose = lTablaDesglose;

                FSesionBD.CommitTransaction(this);
            }
            catch (TmspException e)
            {
                FSesionBD.RollbackTransaction(this);
                RedactarError(e, "generar");
                throw;
            }
        }

        /// <summary>
        /// Adds the period buckets of each row in ATablaDatos onto Rows[0] of AAcumuladoDet.
        /// APeriodo selects which buckets are added: "Iguales" adds both sets, "Vencido" adds only
        /// the overdue ones, "Por vencer" adds only the upcoming ones, and any other string adds
        /// neither.
        /// </summary>
        private void Acumular(DataTable AAcumuladoDet, DataTable AAcumuladoTot, DataTable ATablaDatos, String APeriodo)
        {
            foreach (DataRow lRow in ATablaDatos.Rows)
            {
                if (APeriodo == "Iguales" || APeriodo == "Vencido")
                {
                    AAcumuladoDet.Rows[0]["SALDO_VENCIDO_PER1"] = TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[0]["SALDO_VENCIDO_PER1"].ToString()) + TmspOpcion.OpcStrToDecimal(lRow["SALDO_VENCIDO_PER1"].ToString());
                    AAcumuladoDet.Rows[0]["SALDO_VENCIDO_PER2"] = TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[0]["SALDO_VENCIDO_PER2"].ToString()) + TmspOpcion.OpcStrToDecimal(lRow["SALDO_VENCIDO_PER2"].ToString());
                    AAcumuladoDet.Rows[0]["SALDO_VENCIDO_PER3"] = TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[0]["SALDO_VENCIDO_PER3"].ToString()) + TmspOpcion.OpcStrToDecimal(lRow["SALDO_VENCIDO_PER3"].ToString());
                }

                if (APeriodo == "Iguales" || APeriodo == "Por vencer")
                {
                    AAcumuladoDet.Rows[0]["SALDO_X_VENCER_PER1"] = TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[0]["SALDO_X_VENCER_PER1"].ToString()) + TmspOpcion.OpcStrToDecimal(lRow["SALDO_X_VENCER_PER1"].ToString());
                    AAcumuladoDet.Rows[0]["SALDO_X_VENCER_PER2"] = TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[0]["SALDO_X_VENCER_PER2"].ToString()) + TmspOpcion.OpcStrToDecimal(lRow["SALDO_X_VENCER_PER2"].ToString());
                    AAcumuladoDet.Rows[0]["SALDO_X_VENCER_PER3"] = TmspOpcion.OpcStrToDecimal(AAcumuladoDet.Rows[0]["SALDO_X_VENCER_PER3"].ToString()) + TmspOpcion.OpcStrToDecimal(lRow["SALDO_X_VENCER_PER3"].ToString());
                }

                // The total columns are assigned rather than added, so they hold the values of the
                // last row processed. After a second pass they come from the upcoming-period
                // query.
                AAcumuladoTot.Rows[0]["SALDO_CXC"] = TmspOpcion.OpcStrToDecimal(lRow["SALDO_CXC"].ToString());
                AAcumuladoTot.Rows[0]["SALDO_XACR"] = TmspOpcion.OpcStrToDecimal(lRow["SALDO_XACR"].ToString());
                AAcumuladoTot.Rows[0]["SALDO_ANTICIPOS"] = TmspOpcion.OpcStrToDecimal(lRow["SALDO_ANTICIPOS"].ToString());
                AAcumuladoTot.Rows[0]["SALDO_VENCIDO"] = TmspOpcion.OpcStrToDecimal(lRow["SALDO_VENCIDO"].ToString());
                AAcumuladoTot.Rows[0]["SALDO_X_VENCER"] = TmspOpcion.OpcStrToDecimal(lRow["SALDO_X_VENCER"].ToString());
            }
        }

        /// <summary>
        /// Gives a path of the form \&lt;Sistema&gt;\&lt;user name&gt;\Consultas\CxCCartera, so
        /// each system and user keeps its own saved settings.
        /// </summary>
        public override string GetLlaveRegistry()
        {
            return @"\" + TmspStrgyVarGlobales.GetInstancia().Sistema + @"\" + TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre + @"\Consultas\CxCCartera";
        }

        /// <summary>
        /// The settings are stored under the registry value name "default".
        /// </summary>
        protected override string GetNombreValorRegistry()
        {
            return "default";
        }
    }
}
