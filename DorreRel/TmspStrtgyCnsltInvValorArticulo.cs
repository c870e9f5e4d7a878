/*
 * Runs an inventory value query for a single article and stores the result on the query object it
 * receives. EjecutarConsulta checks the query type and turns the valuation and data options into a
 * flag and a column name. It then builds one SQL text: either a single sum into TblTotales or one
 * row per warehouse into TblDesglose. Each branch calls SetQuery first, then sets the parameters,
 * then calls EjecutarQueryVista.
 */
using System;
using System.Data;
using System.Text;

namespace DorreRel
{

  /// <summary>
  /// Evalúa los datos recibidos de la consulta, y la ejecuta.
  /// </summary>
  public class TmspStrtgyConsInvValorArticulo : ImspStrtgyConsInvValor
  {

    #region Propiedades

    /// <summary>
    ///   Define la llave Registry de la que leer/escribir.
    /// </summary>
    public string LlaveRegistry
    {
      get
      {
        // The key is joined with backslashes: system name, user name, then
        // Consultas\InvValorArticulo.
        string llave = @"\" +
          BrilalinComun.TmspStrgyVarGlobales.GetInstancia().Sistema + @"\" +
          BrilalinComun.TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre + @"\" +
          @"Consultas\InvValorArticulo";
        return llave;
      }
    }

    #endregion Propiedades

    /// <summary>
    ///   Consulta unicamente los valores de 
    ///  un articulo en específico.
    /// </summary>
    /// <param name="AConsulta">
    ///   Contiene datos para la consulta en artículo.
    /// </param>
    /// <param name="ASesionBD">
    ///   Sesion de conexión de la BD
    ///  de donde se obtendran los datos.
    /// </param>
    public void EjecutarConsulta(TmspConsInvValor AConsulta, BrilalinComun.TmspSesionBD ASesionBD)
    {

      // Only article-type queries are accepted, and any other type throws before the database
      // session is touched.
      if (AConsulta.TipoConsulta
        != TmspTiposComunesInventarios.TmspTipoConsultaInventarios.tpcnsltArticulo)
      {
        throw new System.ApplicationException("El tipo de consulta no es el " +
               "adecuado paraeste persistor.");
      }

      // This value is sent as V_ES_ULTIMO_COSTO. Every valuation other than last cost sends "N".
      string UltimoCosto = "N";
      if (AConsulta.TipoValuacion == TmspConsInvValor.TmspValuacionConsulta.vlcncnsltUtimoCosto)
      {
        UltimoCosto = "S";
      }

      // The chosen column name is pasted into the SQL text, not bound as a parameter. It decides
      // whether monetary value or quantity is summed.
      string ValorTotalOExistencia;
      if (AConsulta.TipoDatosConsulta
        == TmspTiposComunesInventarios.TmspTipoDatosConsulta.tpdtscnsltValor)
      {
        ValorTotalOExistencia = "VALOR_TOTAL";
      }
      else
      {
        ValorTotalOExistencia = "EXISTENCIA";
      }

      StringBuilder MyQuery = new StringBuilder();
      StringBuilder MyQueryP = new StringBuilder();
      //Query para toda la consulta, todos los almacenes.
      if (AConsulta.DesglosarResultados == false)
      {
        // COALESCE turns an empty sum into 0.0, so TblTotales always gets a numeric value.
        MyQueryP.AppendLine("SELECT COALESCE(SUM(A.");
        MyQueryP.AppendLine(ValorTotalOExistencia);
        MyQueryP.AppendLine("),0.0) ");
        MyQueryP.AppendLine("AS VALOR_TOTAL_INVENTARIO ");
        MyQueryP.AppendLine("FROM ");
        MyQueryP.AppendLine("EXIVAL_ART(@V_ARTICULO_ID, @V_ALMACEN_ID, @V_FECHA, ");
        MyQueryP.AppendLine("@V_ES_ULTIMO_COSTO, 0) A");

        ASesionBD.SetQuery(MyQueryP.ToString());
        ASesionBD.SetQueryParam("V_ARTICULO_ID", AConsulta.ArticuloId);
        ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
        ASesionBD.SetQueryParam("V_FECHA", AConsulta.FechaFinal);
        ASesionBD.SetQueryParam("V_ES_ULTIMO_COSTO", UltimoCosto);

        AConsulta.TblTotales = ASesionBD.EjecutarQueryVista();
      }
      else
      {
        // In this branch TblTotales only gets a one-column schema with no rows, and the totals are
        // left uncomputed. The other branch leaves TblDesglose untouched.
        AConsulta.TblTotales = new DataTable();
        DataColumn Col = new DataColumn("VALOR_TOTAL_INVENTARIO", typeof(Decimal));
        AConsulta.TblTotales.Columns.Add(Col);

        // The query returns one row per warehouse, grouped by id and name and ordered by name. The
        // LEFT JOIN keeps warehouses that have no ALMACENES match, with a null name.
        MyQuery.AppendLine("SELECT A.ALMACEN_ID AS DETALLE_ID, ");
        MyQuery.AppendLine("B.NOMBRE AS DETALLE_NOMBRE, ");
        MyQuery.AppendLine("COALESCE(SUM(A.");
        MyQuery.AppendLine(ValorTotalOExistencia);
        MyQuery.AppendLine("),0.0) AS VALOR_TOTAL ");
        MyQuery.AppendLine("FROM ");
        MyQuery.AppendLine("EXIVAL_ALMS_ART(@V_ARTICULO_ID, @V_FECHA, ");
        MyQuery.AppendLine("@V_ES_ULTIMO_COSTO, 0) A ");
        MyQuery.AppendLine("LEFT JOIN ");
        MyQuery.AppendLine("ALMACENES B ");
        MyQuery.AppendLine("ON A.ALMACEN_ID = B.ALMACEN_ID ");
        MyQuery.AppendLine("GROUP BY A.ALMACEN_ID, B.NOMBRE ");
        MyQuery.AppendLine("ORDER BY B.NOMBRE ");

        // Unlike the totals query, this one takes no V_ALMACEN_ID parameter.
        ASesionBD.SetQuery(MyQuery.ToString());
        ASesionBD.SetQueryParam("V_ARTICULO_ID", AConsulta.ArticuloId);
        ASesionBD.SetQueryParam("V_FECHA", AConsulta.FechaFinal);
        ASesionBD.SetQueryParam("V_ES_ULTIMO_COSTO", UltimoCosto);

        AConsulta.TblDesglose = ASesionBD.EjecutarQueryVista();
      }
    }

  }
}
