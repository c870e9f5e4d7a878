using System;
using System.Data;
using System.Text;
using System.Globalization;

namespace DorreRel
{
  
  /// <summary>
  /// Evalúa los datos recibidos de la consulta, y la ejecuta.
  /// </summary>
  public class TmspStrtgyConsInvValorAnioTodos : ImspStrtgyConsInvValorAnio
  {
    
    #region Propiedades
    
    /// <summary>
    ///   Contiene los totales del valor anual por artículo.
    /// </summary>
    public DataTable TblTotales { get; set; }
    
    /// <summary>
    ///   Contendrá los datos del desglose anual por artículo.
    /// </summary>
    public DataTable TblDesglose { get; set; }
    
    /// <summary>
    ///   Define la llave Registry de la que leer/escribir.
    /// </summary>
    public string LlaveRegistry
    {
      get
      {
        // Builds a path such as \Sistema\Nombre\Consultas\InvValorAnio from the global system and
        // the user's name, so each user gets their own key.
        string llave = @"\" +
          BrilalinComun.TmspStrgyVarGlobales.GetInstancia().Sistema + @"\" +
          BrilalinComun.TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre + @"\" +
          @"Consultas\InvValorAnio";
        return llave;
      }
    }

    #endregion Propiedades

    /// <summary>
    ///   Consulta de valores del articulo
    ///  en el año de consulta seleccionada
    /// </summary>
    /// <param name="AConsulta">
    ///   Ivnentario por año en Articulo 
    /// </param>
    /// <param name="ASesionBD">
    ///    Sesión de conexión de la BD de donde se
    ///  obtendran los datos.
    /// </param>
    public void EjecutarConsulta(
      TmspConsInvValorAnio AConsulta, BrilalinComun.TmspSesionBD ASesionBD)
    {

      // This class handles only the "all" query type. Other types must go to another strategy.
      if (AConsulta.TipoConsulta
        != TmspTiposComunesInventarios.TmspTipoConsultaInventarios.tpcnsltTodos)
      {
        throw new System.ApplicationException("El tipo de consulta no es el " +
               "adecuado paraeste persistor.");
      }
      // Both tables are rebuilt on every call, so values from an earlier query are discarded.
      TblTotales = GetDataTableTotales(); //Obtiene la estructura de la tabla.
      TblDesglose = GetDataTableDetalles(); //Obtiene la estructura de la tabla.

      DataTable TblConsulta; //Tabla para guardar los datos a consultar.
      DateTime FechaFinalPeriodoActual = AConsulta.FechaFinalPeriodoActual;
      DateTime FechaFinalPeriodoAnterior
        = BrilalinComun.TmspPeriodoDeFechas.GetFechaAnterior(FechaFinalPeriodoActual);
      DateTime FechaEvaluar; //Fecha a evaluar en la consulta actual.
      int QvecesConsulta; //Guarda el número de ocasiones a correr las consultas.
      // "S" or "N" is sent as V_ES_ULTIMO_COSTO to the EXIVAL functions in the current-month
      // query.
      string EsUltimoCosto = "N"; //Guarda si se realiza la consulta por último costo.

      //Obtiene si la valuación de inventario se realizará por último costo.
      if (AConsulta.TipoValuacion == TmspConsInvValorAnio.TmspValuacionConsulta.vlcncnsltUtimoCosto)
      {
        EsUltimoCosto = "S";
      }

      //En caso de seleccionar comparar el año anterior, réalizar la consulta dos veces.
      if (AConsulta.CompararAnioAnterior == true)
      {
        QvecesConsulta = 2; //Se ejecuta al doble la consulta.
      }
      else
      {
        QvecesConsulta = 1; //En caso contrario, se ejecutará solo una vez.
      }

      // This check uses only the current date's month, for both passes. In January there are no
      // earlier months, so the monthly-balance query is skipped.
      if (FechaFinalPeriodoActual.Month != 1)
      {
        //Establecer la consulta a realizar en la sesión BD, para realizar los meses anteriores.
        ASesionBD.SetQuery(ObtenerQueryParaMesesAnt(AConsulta));

        //Ciclovuelta de for para realizar la consulta varias veces.
        for (int QV = 1; QV <= QvecesConsulta; QV++)
        {
          //Guarda la fecha final a consultar.
          if (QV == 2)
          {
            // The second pass runs only when CompararAnioAnterior is set. Its results go to
            // VALOR_ANTERIOR.
            FechaEvaluar = FechaFinalPeriodoAnterior;
          }
          else
          {
            FechaEvaluar = FechaFinalPeriodoActual;
          }

          //Establecer el parámetro para filtrar la consulta.
          if (AConsulta.FiltrarConsulta == true)
          {
            // The query text stays the same for both passes, so only the parameters are set again
            // on each pass.
            ASesionBD.SetQueryParam("V_ID_FILTRO", AConsulta.IdFiltro);
          }

          //Ciclo para realizar la consulta en los meses anteriores del mes actual.
          for (int cicloMes = 1; cicloMes < FechaEvaluar.Month; cicloMes++)
          {
            //cicloMes sólo obtiene el valor del mes. Guarda el mes actual del ciclo.
            int MesActual = int.Parse( FechaEvaluar.Year.ToString(CultureInfo.CurrentCulture)
              + cicloMes.ToString("00"));

            //Establecer el parámetro de Año Mes que se envía como parámetro.
            ASesionBD.SetQueryParam("V_ANOMES", MesActual);
            // V_ANOMES is the year followed by a two-digit month, so year 2023 and month 3 give
            // 202303. It matches B.ANO*100+B.MES in the query, which takes all balances up to and
            // including that month, so each row is a running balance.
            TblConsulta = ASesionBD.EjecutarQueryVista();

            //Verifica si la fecha a evaluar en si es la vuelta dos para asignar el
            //valor total en la variable de año anterior, en caso contrario lo hace
            //con año actual.
            if (QV == 2)
            {
              //Obtiene el valor de la columna TblConsulta (Valor total), asignándolo
              //en la tabla de desglose, para el mes correspondiente en la tabla principal [MesActual]
              if (TblConsulta.Rows.Count > 0)
              {
                // Rows are in calendar order, so month 1 goes to row 0. If the query returns no
                // row, the zero put in by GetDataTableDetalles stays.
                TblDesglose.Rows[cicloMes - 1]["VALOR_ANTERIOR"]
                  = BrilalinComun.TmspOpcion.OpcStrToDecimal(TblConsulta.Rows[0]["VALOR_TOTAL"].ToString());
              }
            }
            else
            {
              //Obtiene el valor de la columna TblConsulta (Valor total), asignándolo
              //en la tabla de desglose, para el mes correspondiente en la tabla principal [MesActual]
              if (TblConsulta.Rows.Count > 0)
              {
                TblDesglose.Rows[cicloMes - 1]["VALOR_ACTUAL"]
                  = BrilalinComun.TmspOpcion.OpcStrToDecimal(TblConsulta.Rows[0]["VALOR_TOTAL"].ToString());
              }
            }
          }
        }
      }

      // The evaluated month itself is not taken from the monthly balances. It is valued with the
      // EXIVAL functions at the exact date in V_FECHA, so its row shows the value on that date.
      for (int QV = 1; QV <= QvecesConsulta; QV++)
      {
        //Guarda la fecha final a consultar.
        if (QV == 2)
        {
          FechaEvaluar = FechaFinalPeriodoAnterior;
        }
        else
        {
          FechaEvaluar = FechaFinalPeriodoActual;
        }

        //Establecer la consulta a realizar en la sesión BD, para realizar las consultas del mes actual.
        ASesionBD.SetQuery(ObtenerQueryMesActual(AConsulta));

        //Establecer el parámetro para filtrar la consulta.
        if (AConsulta.FiltrarConsulta == true)
        {
          ASesionBD.SetQueryParam("V_ID_FILTRO", AConsulta.IdFiltro);

          if (AConsulta.TipoFiltro != TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltAlmacen)
          {
            // V_ALMACEN_ID is used only by EXIVAL_ART. With the warehouse filter the query uses
            // EXIVAL_ALMS_ART, which has no such parameter, so it is not set.
            ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
          }
        }
        else
        {
          // Without a filter, 0 is passed as the warehouse to EXIVAL_ART.
          ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
        }

        //Establecer el parámetro para saber si se realiza la valuación del inventario por último costo.
        ASesionBD.SetQueryParam("V_ES_ULTIMO_COSTO", EsUltimoCosto);

        //Establecer el parámetro para Fecha.
        ASesionBD.SetQueryParam("V_FECHA", FechaEvaluar);
        TblConsulta = ASesionBD.EjecutarQueryVista();

        //Verifica si la evaluación corresponde a la segunda vuelta (año anterior).
        if (QV == 2)
        {
          //Obtiene el valor de la columna TblConsulta (Valor total), asignándolo
          //en la tabla de desglose, para el mes correspondiente en la tabla principal (FechaEvaluar.Month)
          if (TblConsulta.Rows.Count > 0)
          {
            TblDesglose.Rows[FechaEvaluar.Month - 1]["VALOR_ANTERIOR"]
            = BrilalinComun.TmspOpcion.OpcStrToDecimal(TblConsulta.Rows[0]["VALOR_TOTAL"].ToString());
          }
        }
        else
        {
          //Obtiene el valor de la columna TblConsulta (Valor total), asignándolo
          //en la tabla de desglose, para el mes correspondiente en la tabla principal (FechaEvaluar.Month)
          if (TblConsulta.Rows.Count > 0)
          {
            TblDesglose.Rows[FechaEvaluar.Month - 1]["VALOR_ACTUAL"]
            = BrilalinComun.TmspOpcion.OpcStrToDecimal(TblConsulta.Rows[0]["VALOR_TOTAL"].ToString());
          }
        }
      }

      //Asigna los valores reales de los totales para el total del mes actual y del año anterior
      TblTotales.Rows[0]["VALOR_TOTAL_ACTUAL"]
        = BrilalinComun.TmspOpcion.OpcStrToDecimal(TblDesglose.Rows[FechaFinalPeriodoActual.Month - 1]["VALOR_ACTUAL"].ToString());
      // Both totals are read from the row of the current date's month. The previous-year pass
      // writes to the row of its own date's month.
      TblTotales.Rows[0]["VALOR_TOTAL_ANTERIOR"]
        = BrilalinComun.TmspOpcion.OpcStrToDecimal(TblDesglose.Rows[FechaFinalPeriodoActual.Month - 1]["VALOR_ANTERIOR"].ToString());
    }

    /// <summary>
    /// Has a single row of zeros because EjecutarConsulta writes to Rows[0] without adding a row.
    /// </summary>
    private DataTable GetDataTableTotales()
    {
      DataTable Tabla1 = new DataTable();

      DataColumn Col = new DataColumn("VALOR_TOTAL_ACTUAL", typeof(Decimal));
      Tabla1.Columns.Add(Col);
      Col = new DataColumn("VALOR_TOTAL_ANTERIOR", typeof(Decimal));
      Tabla1.Columns.Add(Col);

      Col = new DataColumn("PERC", typeof(Decimal));
      Tabla1.Columns.Add(Col);

      //Agrega un registro de prueba
      Tabla1.Rows.Add(0, 0, 0); //Decimal.Zero
      return Tabla1;
    }

    /// <summary>
    /// Holds exactly twelve rows, January to December. Code elsewhere uses month-1 as the row
    /// index, so these rows must not be reordered or removed. PERC is left at 0 here.
    /// </summary>
    private DataTable GetDataTableDetalles()
    {
      DataTable Tabla2 = new DataTable();

      DataColumn Col = new DataColumn("MES", typeof(String));
      Tabla2.Columns.Add(Col);

      Col = new DataColumn("VALOR_ACTUAL", typeof(Decimal));
      Tabla2.Columns.Add(Col);
      Col = new DataColumn("VALOR_ANTERIOR", typeof(Decimal));
      Tabla2.Columns.Add(Col);

      Col = new DataColumn("PERC", typeof(Decimal));
      Tabla2.Columns.Add(Col);
      Col = new DataColumn("MES_CORTO", typeof(String));
      Tabla2.Columns.Add(Col);
      // Agrega registros.
      Tabla2.Rows.Add("Enero", 0, 0, 0, "Ene");
      Tabla2.Rows.Add("Febrero", 0, 0, 0, "Feb");
      Tabla2.Rows.Add("Marzo", 0, 0, 0, "Mar");
      Tabla2.Rows.Add("Abril", 0, 0, 0, "Abr");
      Tabla2.Rows.Add("Mayo", 0, 0, 0, "May");
      Tabla2.Rows.Add("Junio", 0, 0, 0, "Jun");
      Tabla2.Rows.Add("Julio", 0, 0, 0, "Jul");
      Tabla2.Rows.Add("Agosto", 0, 0, 0, "Ago");
      Tabla2.Rows.Add("Septiembre", 0, 0, 0, "Sep");
      Tabla2.Rows.Add("Octubre", 0, 0, 0, "Oct");
      Tabla2.Rows.Add("Noviembre", 0, 0, 0, "Nov");
      Tabla2.Rows.Add("Diciembre", 0, 0, 0, "Dic");
      return Tabla2;
    }

    //Obtiene el query principal para el mes actual (De enero a mes actual)
    private string ObtenerQueryMesActual(TmspConsInvValorAnio AConsInvValorAnio)
    {

      StringBuilder MyQuery = new StringBuilder();

      MyQuery.AppendLine("SELECT SUM(B.VALOR_TOTAL) AS VALOR_TOTAL");
      MyQuery.AppendLine("FROM ARTICULOS A");
      MyQuery.AppendLine("LEFT JOIN");

      if (AConsInvValorAnio.FiltrarConsulta == true
        && AConsInvValorAnio.TipoFiltro
        == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltAlmacen)
      {
        // With the warehouse filter, per-warehouse values are returned and the warehouse is chosen
        // later in the WHERE on B.ALMACEN_ID.
        MyQuery.AppendLine("EXIVAL_ALMS_ART(A.ARTICULO_ID, @V_FECHA, @V_ES_ULTIMO_COSTO, 0) B");
      }
      else
      {
        MyQuery.AppendLine("EXIVAL_ART(A.ARTICULO_ID, @V_ALMACEN_ID, @V_FECHA, @V_ES_ULTIMO_COSTO, 0) B");
      }

      MyQuery.AppendLine("ON A.ARTICULO_ID = B.ARTICULO_ID");

      if (AConsInvValorAnio.FiltrarConsulta == true)
      {
        if(AConsInvValorAnio.TipoFiltro
          == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltLineaDeArticulos
          || AConsInvValorAnio.TipoFiltro 
          == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltGrupoDeLineas)
        {
          MyQuery.AppendLine("LEFT JOIN LINEAS_ARTICULOS C");
          MyQuery.AppendLine("ON A.LINEA_ARTICULO_ID = C.LINEA_ARTICULO_ID");

          if (AConsInvValorAnio.TipoFiltro 
            == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltLineaDeArticulos)
          {
            // A WHERE is written here only when filtering by line or group of lines. The warehouse
            // branch writes its own.
            MyQuery.AppendLine(" WHERE C.LINEA_ARTICULO_ID = @V_ID_FILTRO");
          }
          else
          {
            MyQuery.AppendLine("LEFT JOIN GRUPOS_LINEAS D");
            MyQuery.AppendLine("ON C.GRUPO_LINEA_ID = D.GRUPO_LINEA_ID");
            MyQuery.AppendLine("WHERE C.GRUPO_LINEA_ID = @V_ID_FILTRO");
          }
        }
        else
        {
          MyQuery.AppendLine("LEFT JOIN");
          MyQuery.AppendLine("ALMACENES C");
          MyQuery.AppendLine("ON B.ALMACEN_ID = C.ALMACEN_ID");
          MyQuery.AppendLine("WHERE B.ALMACEN_ID = @V_ID_FILTRO");
        }
      }
      return MyQuery.ToString();
    }

    //Obtiene el query para los meses anteriores del mes actual, que serán desplegados en la tabla interna (En pantalla).
    private string ObtenerQueryParaMesesAnt(TmspConsInvValorAnio AConsInvValorAnio)
    {

      StringBuilder MyQuery = new StringBuilder();

      if (AConsInvValorAnio.TipoValuacion
        != TmspConsInvValorAnio.TmspValuacionConsulta.vlcncnsltUtimoCosto)
      {
        // For other valuations the value is entry cost minus exit cost from the stored balances.
        MyQuery.AppendLine("SELECT (SUM(B.ENTRADAS_COSTO)- SUM(B.SALIDAS_COSTO)) AS VALOR_TOTAL");
        MyQuery.AppendLine("FROM ARTICULOS A");
        MyQuery.AppendLine("LEFT JOIN");
        MyQuery.AppendLine("SALDOS_IN B");
        MyQuery.AppendLine("ON A.ARTICULO_ID = B.ARTICULO_ID");
      }
      else
      {
        // For last-cost valuation, the inner query values each article as net units times
        // COSTO_ULTIMA_COMPRA, and the outer query adds them. The WHERE and filter conditions
        // built below go inside this subquery.
        MyQuery.AppendLine("SELECT SUM(VALOR_TOTAL) AS VALOR_TOTAL");
        MyQuery.AppendLine(" FROM");
        MyQuery.AppendLine("(SELECT ((SUM(B.ENTRADAS_UNIDADES) - SUM(B.SALIDAS_UNIDADES)) *");
        MyQuery.AppendLine("    E.COSTO_ULTIMA_COMPRA) AS VALOR_TOTAL");
        MyQuery.AppendLine("    FROM ARTICULOS A");
        MyQuery.AppendLine("    LEFT JOIN");
        MyQuery.AppendLine("    SALDOS_IN B");
        MyQuery.AppendLine("    ON A.ARTICULO_ID = B.ARTICULO_ID");
        MyQuery.AppendLine("    LEFT JOIN GET_ULTCOM_ART(A.ARTICULO_ID) E ");
        MyQuery.AppendLine("    ON A.ARTICULO_ID = E.ARTICULO_ID");
      }

      if (AConsInvValorAnio.FiltrarConsulta == true)
      {
        if (AConsInvValorAnio.TipoFiltro 
          == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltLineaDeArticulos
          || AConsInvValorAnio.TipoFiltro 
          == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltGrupoDeLineas)
        {
          // Only the group filter needs the join to LINEAS_ARTICULOS. The line filter compares
          // A.LINEA_ARTICULO_ID directly.
          if (AConsInvValorAnio.TipoFiltro 
            == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltGrupoDeLineas)
          {
            MyQuery.AppendLine("LEFT JOIN LINEAS_ARTICULOS C ");
            MyQuery.AppendLine("ON A.LINEA_ARTICULO_ID = C.LINEA_ARTICULO_ID ");
            MyQuery.AppendLine("LEFT JOIN GRUPOS_LINEAS D ");
            MyQuery.AppendLine("ON C.GRUPO_LINEA_ID = D.GRUPO_LINEA_ID ");
          }
        }
        else
        {
          MyQuery.AppendLine("LEFT JOIN ");
          MyQuery.AppendLine("ALMACENES C ");
          MyQuery.AppendLine("ON B.ALMACEN_ID = C.ALMACEN_ID ");
        }
      }

      // This WHERE is always added, so the filter conditions below must start with AND.
      MyQuery.AppendLine("WHERE (B.ANO*100+B.MES <= @V_ANOMES) ");


      if (AConsInvValorAnio.FiltrarConsulta == true)
      {
        if (AConsInvValorAnio.TipoFiltro
          == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltLineaDeArticulos
          || AConsInvValorAnio.TipoFiltro 
          == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltGrupoDeLineas)
        {
          if (AConsInvValorAnio.TipoFiltro
            == TmspConsInvValorAnio.TmspFiltroConsulta.fltrcnsltLineaDeArticulos)
          {
            MyQuery.AppendLine(" AND A.LINEA_ARTICULO_ID = @V_ID_FILTRO ");
          }
          else
          {
            MyQuery.AppendLine("AND C.GRUPO_LINEA_ID = @V_ID_FILTRO ");
          }
        }
        else
        {
          MyQuery.AppendLine("AND B.ALMACEN_ID = @V_ID_FILTRO ");
        }
      }

      if (AConsInvValorAnio.TipoValuacion
        == TmspConsInvValorAnio.TmspValuacionConsulta.vlcncnsltUtimoCosto)
      {
        // The closing parenthesis must come after GROUP BY to end the subquery opened above.
        // Grouping by E.COSTO_ULTIMA_COMPRA is needed because it appears outside an aggregate.
        MyQuery.AppendLine("    GROUP BY A.ARTICULO_ID, E.COSTO_ULTIMA_COMPRA");
        MyQuery.AppendLine(")");
      }

      return MyQuery.ToString();
    }

  }
}
