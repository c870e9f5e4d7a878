/*
 * Builds warehouse availability data for an article. It reads the warehouse list, optionally trims
 * it to the branches the session can reach, then adds existence, pending-receipt and
 * pending-delivery columns filled per warehouse by a shared persistor. A second method adds up the
 * available existence across all warehouses. The persistor holds state: the article id,
 * delivery-date limit and warehouse id are set on it before the per-warehouse calls that take no
 * arguments.
 */
using System;
using System.Data;
using BrilalinComun;

namespace DorreRel
{
	
	public class TdorreRel
	{
		/// <summary>
		/// One persistor serves every call on this instance. Its IdDeArticulo, IdDeAlmacen and date
		/// limit carry over between calls, so calls on the same instance must not overlap.
		/// </summary>
		private readonly TmspPersistorInventarios FPersistor;

		public TdorreRel() 
		{
            FPersistor = new TmspPersistorInventarios();
		}

        public DataTable GetExistenciaDisp(TmspBoArticulo AArt, bool AFiltrarAlmacenesPorSucursales = false)
		{
            TmspListaDeSeleccionAlmacenes ListaSeleccion = new TmspListaDeSeleccionAlmacenes();
			ListaSeleccion.ObtenerDatos();

            // The table comes straight from the selector and is changed in place by the column
            // setup below.
            DataTable DatosATrabajar = ListaSeleccion.DatosSelector;
            // The branch filter is applied only when requested and the branch scheme is active.
            // The current branch id comes from the global variables.
            if (AFiltrarAlmacenesPorSucursales)
            {
                TmspOperacionesSucursales OSucursales = new TmspOperacionesSucursales();
                if (OSucursales.VerificarSiSeEstaTrabajandoBajoElEsquemaDeSucursales())
                {
                    int SucursalId = TmspStrgyVarGlobales.GetInstancia().SucursalId;
                    DatosATrabajar = OSucursales.FiltrarAlmacenesAsignadosAUnaSucursalYALasSucursalesALasQueTieneAcceso(SucursalId, DatosATrabajar);
                }
            }

            // An empty table is returned without column changes, so it still has ES_PPAL and
            // ES_PREDET and lacks the existence columns.
            if (DatosATrabajar.Rows.Count == 0)
                return DatosATrabajar;

			ConfigurarColumnasExistencias(DatosATrabajar, AArt);
            return DatosATrabajar;
		}
		
        /// <summary>
        /// Expects the columns ALMACEN_ID, ES_PPAL and ES_PREDET, as produced by
        /// TmspListaDeSeleccionAlmacenes. It drops the two flag columns, adds three decimal columns
        /// and fills one row per warehouse.
        /// </summary>
        public void ConfigurarColumnasExistencias(DataTable AExistencias, TmspBoArticulo AArticulo) 
		{
            DataColumn Columna;
            // Passed as the delivery-date upper limit. Being far in the future, it leaves pending
            // quantities practically unbounded by date.
            DateTime fecha = new DateTime(3000,12,31);
            AExistencias.Columns.Remove(AExistencias.Columns["ES_PPAL"]);
            AExistencias.Columns.Remove(AExistencias.Columns["ES_PREDET"]);

            Columna= new DataColumn("EXISTENCIA");
            Columna.DataType= System.Type.GetType("System.Decimal");
            AExistencias.Columns.Add(Columna);

            Columna= new DataColumn("UNIDADES_POR_RECIBIR");
            Columna.DataType= System.Type.GetType("System.Decimal");
            AExistencias.Columns.Add(Columna);

            Columna= new DataColumn("UNIDADES_POR_SURTIR");
            Columna.DataType= System.Type.GetType("System.Decimal");
            AExistencias.Columns.Add(Columna);
            
            // Keying the table by ALMACEN_ID lets callers look up rows by warehouse. Duplicate
            // warehouse ids would make this assignment fail.
            AExistencias.PrimaryKey = new DataColumn[]{AExistencias.Columns["ALMACEN_ID"]};

            FPersistor.IdDeArticulo = AArticulo.Id;
            FPersistor.LimiteSuperiorParaFechaDeEntrega = fecha;


            // There are three cases. An item that is neither storable nor a kit has existence 0. A
            // non-storable kit shows the maximum number of assemblies. Anything else shows the
            // available existence. Pending quantities are filled the same way in all three.
            if ((!AArticulo.EsAlmacenable) && (!AArticulo.EsJuego))
            {
                foreach (DataRow fila in AExistencias.Rows)
                {
                    // IdDeAlmacen must be set before the two parameterless calls below, because
                    // they read it from the persistor.
                    FPersistor.IdDeAlmacen = Int32.Parse(fila["ALMACEN_ID"].ToString());
                    // The string "0" is converted to 0 by the decimal column.
                    fila["EXISTENCIA"] = "0";
                    fila["UNIDADES_POR_RECIBIR"] = FPersistor.GetUnidadesPorRecibir();
                    fila["UNIDADES_POR_SURTIR"] = FPersistor.GetUnidadesPorSurtir();
                }
                return;
            }
            if ((!AArticulo.EsAlmacenable) && (AArticulo.EsJuego))
            {
                foreach (DataRow fila in AExistencias.Rows)
                {
                    FPersistor.IdDeAlmacen = Int32.Parse(fila["ALMACEN_ID"].ToString());
                    fila["EXISTENCIA"] = FPersistor.GetEnsamblesMaximos(AArticulo.Id, Int32.Parse(fila["ALMACEN_ID"].ToString()));
                    fila["UNIDADES_POR_RECIBIR"] = FPersistor.GetUnidadesPorRecibir();
                    fila["UNIDADES_POR_SURTIR"] = FPersistor.GetUnidadesPorSurtir();
                }
                return;
            }

            foreach (DataRow fila in AExistencias.Rows)
            {
                FPersistor.IdDeAlmacen = Int32.Parse(fila["ALMACEN_ID"].ToString());
                fila["EXISTENCIA"] = FPersistor.GetExistenciaDisponible(AArticulo.Id, Int32.Parse(fila["ALMACEN_ID"].ToString()));
                fila["UNIDADES_POR_RECIBIR"] = FPersistor.GetUnidadesPorRecibir();
                fila["UNIDADES_POR_SURTIR"] = FPersistor.GetUnidadesPorSurtir();
            }

        }  //fin ConfigurarColumnasExistencias

        /// <summary>
        /// Adds up availability over all warehouses, without the branch filter. It returns 0 if
        /// there are no warehouses or if the article is neither storable nor a kit.
        /// </summary>
        public decimal GetExistenciaDispTodoAlmacen(TmspBoArticulo AArt)
		{
            decimal TotalExistencias;
            TotalExistencias = 0;
            TmspListaDeSeleccionAlmacenes ListaSeleccion = new TmspListaDeSeleccionAlmacenes();
			ListaSeleccion.ObtenerDatos();
			if (ListaSeleccion.DatosSelector.Rows.Count == 0)
				return TotalExistencias;

            if ((!AArt.EsAlmacenable) && (!AArt.EsJuego))
            {
                return TotalExistencias;
            }
            if ((!AArt.EsAlmacenable) && (AArt.EsJuego))
            {
                foreach (DataRow fila in ListaSeleccion.DatosSelector.Rows)
                {
                    Double EnsMaximos = FPersistor.GetEnsamblesMaximos(AArt.Id, Int32.Parse(fila["ALMACEN_ID"].ToString()));

                    // The double is formatted and parsed with the same current culture, so the
                    // decimal separator round-trips. For example, 12.5 becomes "12.5" or "12,5"
                    // and is read back as 12.5m.
                    TotalExistencias += decimal.Parse(EnsMaximos.ToString(System.Globalization.CultureInfo.CurrentCulture));
                }
                return TotalExistencias;
            }

            foreach (DataRow fila in ListaSeleccion.DatosSelector.Rows)
            {
                // Per-warehouse availability is added as decimal, so the running total does not
                // pick up double rounding from the addition.
                Double ExistenciaDisponible = FPersistor.GetExistenciaDisponible(AArt.Id, Int32.Parse(fila["ALMACEN_ID"].ToString()));

                TotalExistencias += decimal.Parse(ExistenciaDisponible.ToString(System.Globalization.CultureInfo.CurrentCulture));
            }
            return TotalExistencias;
		}

	}
}
