/*
 * Computes the inventory value of all articles at AConsulta.FechaFinal by building SQL text and
 * running it on the given session. The request type is checked first. Then the breakdown choice
 * becomes a one-letter code and the valuation becomes a flag. Without a breakdown, a single total
 * goes to TblTotales; otherwise one grouped query fills TblDesglose. Each branch calls SetQuery,
 * then SetQueryParam per parameter, then EjecutarQueryVista, and returns.
 */
using System;
using System.Data;
using BrilalinComun;
using System.Text;

namespace DorreRel
{
public class TmspStrtgyConsInvValorTodos : ImspStrtgyConsInvValor
{

  /// <summary>
  /// The path is rebuilt from the global singleton on every read, so system S and user U give
  /// \S\U\Consultas\InvValor.
  /// </summary>
  public String LlaveRegistry
  {
    get
    {
      return "\\" + TmspStrgyVarGlobales.GetInstancia().Sistema + "\\" + TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre + @"\Consultas\InvValor";
    }
  }

  public void EjecutarConsulta(TmspConsInvValor AConsulta, TmspSesionBD ASesionBD)
  {
    

    // Only the all-articles type is accepted; any other type throws before any SQL is built.
    if (AConsulta.TipoConsulta != TmspTiposComunesInventarios.TmspTipoConsultaInventarios.tpcnsltTodos)
    {
      throw new ApplicationException("El tipo de consulta no es el adecuado paraeste persistor.");
    }

    String vDesglose = String.Empty;

    // Without a breakdown, TipoDesglose is ignored and vDesglose stays empty. An unlisted
    // TipoDesglose also leaves it empty, so no breakdown branch below runs and TblDesglose is not
    // set.
    if (AConsulta.DesglosarResultados)
    {
      switch (AConsulta.TipoDesglose)
      {
        case TmspConsInvValor.TmspDesgloseConsulta.dsglscnsltGrupoDeLineas:
          vDesglose = "G";
          break;
        case TmspConsInvValor.TmspDesgloseConsulta.dsglscnsltLineaDeArticulos:
          vDesglose = "L";
          break;
        case TmspConsInvValor.TmspDesgloseConsulta.dsglscnsltAlmacen:
          // The check further down compares against this same lowercase letter, so both must
          // change together.
          vDesglose =  "a";
          break;

      }
    }

    // Only last-cost valuation sends "S" as @V_ES_ULTIMO_COSTO; every other valuation sends "N".
    String vTipoValuacion = "N";

    if (AConsulta.TipoValuacion == TmspConsInvValor.TmspValuacionConsulta.vlcncnsltUtimoCosto)
    {
      vTipoValuacion = "S";
    }

    


    StringBuilder vSb = new StringBuilder();
    StringBuilder vSbTotal  = new StringBuilder();

    if (!AConsulta.DesglosarResultados)
    {

      vSbTotal.AppendLine("SELECT COALESCE(SUM(B.VALOR_TOTAL),0.0) AS VALOR_TOTAL_INVENTARIO");
      vSbTotal.AppendLine("FROM ARTICULOS A");
        vSbTotal.AppendLine("LEFT JOIN ");
        // The LEFT JOIN keeps articles that have no EXIVAL_ART row. SUM without GROUP BY yields
        // exactly one row, and COALESCE makes it 0.0 when there are no values.
        vSbTotal.AppendLine("EXIVAL_ART(A.ARTICULO_ID, @V_ALMACEN_ID, @V_FECHA, @V_ES_ULTIMO_COSTO, 0) B");
        vSbTotal.AppendLine("ON A.ARTICULO_ID = B.ARTICULO_ID ");

      ASesionBD.SetQuery(vSbTotal.ToString());
      ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
      ASesionBD.SetQueryParam("V_FECHA", AConsulta.FechaFinal);
      ASesionBD.SetQueryParam("V_ES_ULTIMO_COSTO", vTipoValuacion);

      AConsulta.TblTotales = ASesionBD.EjecutarQueryVista();

      return;
    }

    /// ESPECIFICA CONSULTAS DE DESGLOSE

    // Se captura la información del totale del catálogo.
    AConsulta.TblTotales = new DataTable();
    // In breakdown mode, TblTotales gets only this decimal column; this method adds no row to it.
    DataColumn vColTotal = new DataColumn("VALOR_TOTAL_INVENTARIO", typeof(decimal));
    AConsulta.TblTotales.Columns.Add(vColTotal);

    // Consulta para Líneas de Artículos
    if (vDesglose == "L")
    {
         vSb.AppendLine("SELECT C.LINEA_ARTICULO_ID AS DETALLE_ID, C.NOMBRE AS DETALLE_NOMBRE,");
         vSb.AppendLine("COALESCE(SUM(B.VALOR_TOTAL),0.0) AS VALOR_TOTAL ");
      
        vSb.AppendLine("FROM ARTICULOS A ");
        vSb.AppendLine("LEFT JOIN ");
        vSb.AppendLine("EXIVAL_ART(A.ARTICULO_ID, @V_ALMACEN_ID, @V_FECHA, @V_ES_ULTIMO_COSTO, 0) B ");
        vSb.AppendLine("ON A.ARTICULO_ID = B.ARTICULO_ID ");
        // Articles whose line is missing fall into one group with null DETALLE_ID and
        // DETALLE_NOMBRE and are still summed.
        vSb.AppendLine("LEFT JOIN LINEAS_ARTICULOS C ");
        vSb.AppendLine("ON A.LINEA_ARTICULO_ID = C.LINEA_ARTICULO_ID ");
        vSb.AppendLine("GROUP BY C.LINEA_ARTICULO_ID, C.NOMBRE ");
        vSb.AppendLine("ORDER BY C.NOMBRE ");

      ASesionBD.SetQuery(vSb.ToString());
      ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
      ASesionBD.SetQueryParam("V_FECHA", AConsulta.FechaFinal);
      ASesionBD.SetQueryParam("V_ES_ULTIMO_COSTO", vTipoValuacion);

      AConsulta.TblDesglose = ASesionBD.EjecutarQueryVista();

      return;
    }
      
    // Consulta por Grupos de Líneas

    if (vDesglose == "G")
    {


      vSb.AppendLine("SELECT D.GRUPO_LINEA_ID AS DETALLE_ID, D.NOMBRE AS DETALLE_NOMBRE, ");
      vSb.AppendLine("COALESCE(SUM(B.VALOR_TOTAL),0.0) AS VALOR_TOTAL ");
      vSb.AppendLine("FROM ARTICULOS A ");
      vSb.AppendLine("LEFT JOIN ");
      vSb.AppendLine("EXIVAL_ART(A.ARTICULO_ID, @V_ALMACEN_ID, @V_FECHA, @V_ES_ULTIMO_COSTO, 0) B ");
      vSb.AppendLine("ON A.ARTICULO_ID = B.ARTICULO_ID ");
      vSb.AppendLine("LEFT JOIN LINEAS_ARTICULOS C ");
      vSb.AppendLine("ON A.LINEA_ARTICULO_ID = C.LINEA_ARTICULO_ID ");
      vSb.AppendLine("LEFT JOIN ");
      // Chained LEFT JOINs run from article to line to group, so each article's value rolls up
      // through its line into the group.
      vSb.AppendLine("GRUPOS_LINEAS D ");
      vSb.AppendLine("ON C.GRUPO_LINEA_ID = D.GRUPO_LINEA_ID ");
      vSb.AppendLine("GROUP BY D.GRUPO_LINEA_ID, D.NOMBRE ");
      vSb.AppendLine("ORDER BY D.NOMBRE ");


      ASesionBD.SetQuery(vSb.ToString());
      ASesionBD.SetQueryParam("V_ALMACEN_ID", 0);
      ASesionBD.SetQueryParam("V_FECHA", AConsulta.FechaFinal);
      ASesionBD.SetQueryParam("V_ES_ULTIMO_COSTO", vTipoValuacion);

      AConsulta.TblDesglose = ASesionBD.EjecutarQueryVista();

      return;
    }

    // Consulta por Almacén
   
    if (vDesglose == "a")
    {
      vSb.AppendLine("SELECT B.ALMACEN_ID AS DETALLE_ID, C.NOMBRE AS DETALLE_NOMBRE, ");
      vSb.AppendLine("COALESCE(SUM(B.VALOR_TOTAL),0.0) AS VALOR_TOTAL ");
      vSb.AppendLine("FROM ARTICULOS A ");
      vSb.AppendLine("LEFT JOIN ");
      // This function takes no warehouse argument and returns ALMACEN_ID itself, so rows group by
      // that reported warehouse and only two parameters are bound below.
      vSb.AppendLine("EXIVAL_ALMS_ART(A.ARTICULO_ID, @V_FECHA, @V_ES_ULTIMO_COSTO, 0) B ");
      vSb.AppendLine("ON A.ARTICULO_ID = B.ARTICULO_ID ");
      vSb.AppendLine("LEFT JOIN ");
      vSb.AppendLine("ALMACENES C ");
      vSb.AppendLine("ON B.ALMACEN_ID = C.ALMACEN_ID ");
      vSb.AppendLine("GROUP BY B.ALMACEN_ID, C.NOMBRE ");
      vSb.AppendLine("ORDER BY C.NOMBRE ");


      ASesionBD.SetQuery(vSb.ToString());
      ASesionBD.SetQueryParam("V_FECHA", AConsulta.FechaFinal);
      ASesionBD.SetQueryParam("V_ES_ULTIMO_COSTO", vTipoValuacion);

      AConsulta.TblDesglose = ASesionBD.EjecutarQueryVista();

    }   

  }
}
}
