/*
 * Reads, deletes and saves a visit row in VISITAS, and keeps the links between the visit and its
 * orders and collections. Those links are DOCTOS_ENTRE_SIS rows with the visit as source. Guardar
 * inserts or updates the visit, then rewrites its links: existing links are deleted when the visit
 * is not new, and one link is inserted per row of DataTablePedidos and DataTableCobros. GetPedidos
 * and GetCobros work the other way, loading each linked document and adding it to the visit.
 * GuardarVisitaATicket writes a plain-text receipt from company data and the documents in those
 * tables. All database work goes through the shared "Empresa" session.
 */
using ObdeBex;
using BrilalinComun;
using LanraDor;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;


namespace ElteVel
{
  public class TmspPersistorVisita : TmspPersistor
  {
    #region Campos
    /// <summary>
    /// Visit being read or written; its Id keys every query on VISITAS and DOCTOS_ENTRE_SIS.
    /// </summary>
    readonly private TmspBoVisita FBOVisita;
    #endregion

    #region Constructores
    public TmspPersistorVisita(TmspBoVisita AVisita)
    {
      if (AVisita == null)
      {
        // A missing visit is rejected with a TmspException before any session is taken.
        throw new TmspException("No se indicó Visita.", 0, "");
      }

      FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
      FBOVisita = AVisita;
    }
    #endregion

    #region Metodos Principales
    public override void Recuperar()
    {
      try
      {
        FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadOnlySnapshot, false);
        FSesionBD.StartTransaction(this);

        StringBuilder lStSql = new StringBuilder();
        lStSql.Append("SELECT A.*  ");
        lStSql.Append("FROM VISITAS A ");
        lStSql.Append("WHERE A.VISITA_ID = @VISITA_ID");

        FSesionBD.SetQuery(lStSql.ToString());
        FSesionBD.SetQueryParamAsId("VISITA_ID", FBOVisita.Id);

        DataTable lDataTable = FSesionBD.EjecutarQueryVista();
        // Called before the row check, so it runs even when no visit matches the id.
        FBOVisita.Inicializar();

        if (lDataTable != null && lDataTable.Rows.Count > 0)
        {

          FBOVisita.Id = TmspOpcion.OpcStrToInt(lDataTable.Rows[0]["VISITA_ID"].ToString());
          // The cast requires FECHA_HORA_REAL_INI to be non-null. The end date and planned date
          // below are checked for DBNull first. Each date goes through the yyyyMMdd HH:mm:ss text
          // form and back.
          FBOVisita.FechaHoraInicial = TmspOpcion.OpcStrToDateTime(((DateTime)(lDataTable.Rows[0]["FECHA_HORA_REAL_INI"])).ToString("yyyyMMdd HH:mm:ss"));
          if (lDataTable.Rows[0]["FECHA_HORA_REAL_FIN"] != null && lDataTable.Rows[0]["FECHA_HORA_REAL_FIN"] != DBNull.Value)
          {
            FBOVisita.FechaHoraFinal = TmspOpcion.OpcStrToDateTime(((DateTime)(lDataTable.Rows[0]["FECHA_HORA_REAL_FIN"])).ToString("yyyyMMdd HH:mm:ss"));
          }
          FBOVisita.Cliente.Id = TmspOpcion.OpcStrToInt(lDataTable.Rows[0]["CLIENTE_ID"].ToString());
          FBOVisita.RazonVisInef.Id = TmspOpcion.OpcStrToInt(lDataTable.Rows[0]["RAZON_VIS_INEF_ID"].ToString());
          // Derived rather than stored: a reason id of 0 gives false, and any other id, such as 3,
          // gives true.
          FBOVisita.Inefectiva = (FBOVisita.RazonVisInef.Id != 0) ? true : false;
          FBOVisita.Observaciones = (lDataTable.Rows[0]["OBSERVACIONES"].ToString());
          FBOVisita.Estatus = (lDataTable.Rows[0]["ESTATUS"].ToString());
          FBOVisita.Observaciones = (lDataTable.Rows[0]["OBSERVACIONES"].ToString());
          // A NULL or missing amount becomes 0 instead of being parsed, and the collections amount
          // below does the same.
          if (lDataTable.Rows[0]["IMPORTE_PEDIDOS"] != null && lDataTable.Rows[0]["IMPORTE_PEDIDOS"] != DBNull.Value)
          {
            FBOVisita.TotalImportePedidos = TmspOpcion.OpcStrToDecimal(lDataTable.Rows[0]["IMPORTE_PEDIDOS"].ToString());
          }
          else
          {
            FBOVisita.TotalImportePedidos = 0;
          }
          if (lDataTable.Rows[0]["IMPORTE_COBROS"] != null && lDataTable.Rows[0]["IMPORTE_COBROS"] != DBNull.Value)
          {
            FBOVisita.TotalImporteCobros = TmspOpcion.OpcStrToDecimal(lDataTable.Rows[0]["IMPORTE_COBROS"].ToString());
          }
          else
          {
            FBOVisita.TotalImporteCobros = 0;
          }
          if (lDataTable.Rows[0]["FECHA_PLANEADA"] != null && lDataTable.Rows[0]["FECHA_PLANEADA"] != DBNull.Value)
          {
            FBOVisita.FechaPlaneada = TmspOpcion.OpcStrToDateTime(((DateTime)(lDataTable.Rows[0]["FECHA_PLANEADA"])).ToString("yyyyMMdd HH:mm:ss"));
          }
          // Ties the new-customer data to this visit, so later saves or deletes of that data use
          // the loaded id.
          FBOVisita.DatosClienteNuevo.VisitaId = FBOVisita.Id;
          FBOVisita.Agente.Id = TmspOpcion.OpcStrToInt(lDataTable.Rows[0]["AGENTE_ID"].ToString());
        }

        FSesionBD.CommitTransaction(this);
      }
      catch (ApplicationException)
      {
        FSesionBD.RollbackTransaction(this);
        throw;
      }
    }

    public override void Recuperar(int AElementoId)
    {
      FBOVisita.Id = AElementoId;
      Recuperar();
    }

    public override void Eliminar()
    {
      try
      {
        // A visit that was never stored has no row, so the method returns before opening a
        // transaction.
        if (FBOVisita.EsNuevo) return;

        FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadWrite, false);
        FSesionBD.StartTransaction(this);

        StringBuilder lStSql = new StringBuilder();
        lStSql.Append("DELETE FROM VISITAS ");
        lStSql.Append("WHERE VISITA_ID = @VISITA_ID");

        FSesionBD.SetQuery(lStSql.ToString());
        FSesionBD.SetQueryParamAsId("VISITA_ID", FBOVisita.Id);

        FSesionBD.EjecutarQueryUpdate();

        // New-customer data is removed along with the visit, before the commit.
        if (FBOVisita.Cliente.EsClienteNuevo)
        {
          FBOVisita.DatosClienteNuevo.Eliminar();
        }

        FSesionBD.CommitTransaction(this);
      }
      catch (TmspException)
      {
        FSesionBD.RollbackTransaction(this);
        throw;
      }
    }

    public override void Guardar()
    {
      // The transaction opens before both try blocks, so the insert or update, the link deletion
      // and the link insertion all happen between this start and the final commit.
      FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadWrite, false);
      FSesionBD.StartTransaction(this);

      StringBuilder lStSql;
      decimal lImporteCobrosSinComplemento;

      // The collections total is read once and used for both the insert and the update.
      lImporteCobrosSinComplemento = FBOVisita.TotalImporteCobros;

      //Insertar visita
      if (FBOVisita.EsNuevo)
      {
        try
        {
          // The id is generated before the insert, so the visit row, the new-customer data and the
          // link rows all use the same value.
          FBOVisita.Id = FSesionBD.GenId("ID_DOCTOS");

          lStSql = new StringBuilder();
          lStSql.Append("INSERT INTO VISITAS ");
          lStSql.Append("(VISITA_ID, CLIENTE_ID, FECHA_HORA_REAL_INI, FECHA_HORA_REAL_FIN, ");
          lStSql.Append("RAZON_VIS_INEF_ID, OBSERVACIONES, ESTATUS, ");
          lStSql.Append("FECHA_PLANEADA, AGENTE_ID, IMPORTE_PEDIDOS, IMPORTE_COBROS) ");
          lStSql.Append("VALUES (@VISITA_ID, @CLIENTE_ID, @FECHA_HORA_INICIAL, @FECHA_HORA_FINAL, ");
          lStSql.Append("@RAZON_VIS_INEF_ID, @OBSERVACIONES, @ESTATUS, ");
          lStSql.Append("@FECHA_PLANEADA, @AGENTE_ID, @IMPORTE_PEDIDOS, @IMPORTE_COBROS)");

          FSesionBD.SetQuery(lStSql.ToString());

          FSesionBD.SetQueryParamAsId("VISITA_ID", FBOVisita.Id);
          FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOVisita.Cliente.Id);
          FSesionBD.SetQueryParam("FECHA_HORA_INICIAL", FBOVisita.FechaHoraInicial);
          FSesionBD.SetQueryParam("FECHA_HORA_FINAL", FBOVisita.FechaHoraFinal);
          FSesionBD.SetQueryParamAsId("RAZON_VIS_INEF_ID", FBOVisita.RazonVisInef.Id);
          // A planned date whose year is 1900 is stored as NULL; any other date is stored as
          // given.
          if (FBOVisita.FechaPlaneada.Year == 1900)
          {
            FSesionBD.SetQueryParamToNull("FECHA_PLANEADA");
          }
          else
          {
            FSesionBD.SetQueryParam("FECHA_PLANEADA", FBOVisita.FechaPlaneada);
          }
          FSesionBD.SetQueryParam("ESTATUS", FBOVisita.Estatus);
          FSesionBD.SetQueryParam("OBSERVACIONES", FBOVisita.Observaciones);
          FSesionBD.SetQueryParam("AGENTE_ID", FBOVisita.Agente.Id);
          FSesionBD.SetQueryParam("IMPORTE_PEDIDOS", FBOVisita.TotalImportePedidos);
          FSesionBD.SetQueryParam("IMPORTE_COBROS", lImporteCobrosSinComplemento);

          FSesionBD.EjecutarQueryUpdate();

          // Saved after the visit row exists, with VisitaId set to the freshly generated id.
          if (FBOVisita.Cliente.EsClienteNuevo)
          {
            FBOVisita.DatosClienteNuevo.VisitaId = FBOVisita.Id;
            FBOVisita.DatosClienteNuevo.Guardar();
            
          }
        }
        catch (TmspException)
        {
          FSesionBD.RollbackTransaction(this);
          throw;
        }
      }
      //Modificar visita
      if (FBOVisita.EsNuevo == false)
      {
        // The row is updated only when the visit or its new-customer data reports a change; the
        // link rewriting below runs either way.
        if(FBOVisita.EsModificado || FBOVisita.DatosClienteNuevo.EsModificado)
        {
          try
          {
            lStSql = new StringBuilder();
            lStSql.Append("UPDATE VISITAS ");
            lStSql.Append("SET ");
            lStSql.Append("FECHA_HORA_REAL_INI = @FECHA_HORA_INICIAL, ");
            lStSql.Append("FECHA_HORA_REAL_FIN = @FECHA_HORA_FINAL, ");
            lStSql.Append("RAZON_VIS_INEF_ID = @RAZON_VIS_INEF_ID, ");
            lStSql.Append("OBSERVACIONES = @OBSERVACIONES, ");
            lStSql.Append("ESTATUS = @ESTATUS, ");
            lStSql.Append("IMPORTE_PEDIDOS = @IMPORTE_PEDIDOS, ");
            // CLIENTE_ID, FECHA_PLANEADA and AGENTE_ID are not in this update, so they keep the
            // values written at insert time.
            lStSql.Append("IMPORTE_COBROS = @IMPORTE_COBROS ");
            lStSql.Append("WHERE VISITA_ID = @VISITA_ID");

            FSesionBD.SetQuery(lStSql.ToString());
            FSesionBD.SetQueryParamAsId("VISITA_ID", FBOVisita.Id);
            FSesionBD.SetQueryParam("FECHA_HORA_INICIAL", FBOVisita.FechaHoraInicial);
            FSesionBD.SetQueryParam("FECHA_HORA_FINAL", FBOVisita.FechaHoraFinal);
            FSesionBD.SetQueryParamAsId("RAZON_VIS_INEF_ID", FBOVisita.RazonVisInef.Id);
            FSesionBD.SetQueryParam("OBSERVACIONES", FBOVisita.Observaciones);
            FSesionBD.SetQueryParam("ESTATUS", FBOVisita.Estatus);
            FSesionBD.SetQueryParam("IMPORTE_PEDIDOS", FBOVisita.TotalImportePedidos);
            FSesionBD.SetQueryParam("IMPORTE_COBROS", lImporteCobrosSinComplemento);
            FSesionBD.EjecutarQueryUpdate();

            if (FBOVisita.Cliente.EsClienteNuevo)
            {
              FBOVisita.DatosClienteNuevo.VisitaId = FBOVisita.Id;
              FBOVisita.DatosClienteNuevo.Guardar();
            }
          }
          catch (TmspException)
          {
            FSesionBD.RollbackTransaction(this);
            throw;
          }
        }
      }

      //Relacionar los pedidos y cobros con la visita
      if (FBOVisita.EsNuevo == false)
      {
        // Existing order and collection links are deleted first, so reinserting one link per table
        // row does not duplicate earlier ones.
        BorrarRelacionesVisita(FBOVisita.Id, "P");
        BorrarRelacionesVisita(FBOVisita.Id, "R");
      }
      GuardarRelacionPedidos();
      GuardarRelacionCobros();

      FSesionBD.CommitTransaction(this);
    }

    /// <summary>
    /// Orders are read in folio order, their ids collected, and then each order is loaded and
    /// added. The join with MONEDAS leaves out any order whose currency has no MONEDAS row.
    /// </summary>
    public void GetPedidos()
    {
      List<int> lListaPedidos = new List<int>();
      try
      {
        //Recuperar los pedidos de la visita
        FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadOnlySnapshot, false);
        FSesionBD.StartTransaction(this);

        StringBuilder lStSql = new StringBuilder();
        lStSql.Append("SELECT A.DOCTO_VE_ID ");
        lStSql.Append("FROM DOCTOS_VE A ");
        lStSql.Append("JOIN DOCTOS_ENTRE_SIS B ON (A.DOCTO_VE_ID = B.DOCTO_DEST_ID) ");
        lStSql.Append("JOIN MONEDAS C ON (A.MONEDA_ID = C.MONEDA_ID) ");
        lStSql.Append("WHERE B.DOCTO_FTE_ID = @VISITA_ID ");
        lStSql.Append("ORDER BY A.FOLIO");

        FSesionBD.SetQuery(lStSql.ToString());
        FSesionBD.SetQueryParamAsId("VISITA_ID", FBOVisita.Id);

        DataTable lDataTable = FSesionBD.EjecutarQueryVista();
        // Cleared before adding, so a repeated call does not append orders twice.
        FBOVisita.DataTablePedidos.Clear();

        if (lDataTable != null && lDataTable.Rows.Count > 0)
        {
          for (int i = 0; i < lDataTable.Rows.Count; i++)
          {
            lListaPedidos.Add(TmspOpcion.OpcStrToInt(lDataTable.Rows[i]["DOCTO_VE_ID"].ToString()));
          }
        }

        // Each order's own Recuperar runs while this snapshot transaction is still open.
        foreach (int lDoctoVeId in lListaPedidos)
        {
          TmspBoPedido lPedido = new TmspBoPedido();
          lPedido.Id = lDoctoVeId;
          lPedido.Recuperar();
          FBOVisita.AnadirPedido(lPedido);
        }
        FSesionBD.CommitTransaction(this);
      }
      catch (ApplicationException)
      {
        FSesionBD.RollbackTransaction(this);
        throw;
      }
    }
    
    /// <summary>
    /// Same pattern as GetPedidos for collection documents, ordered by folio, without a currency
    /// join.
    /// </summary>
    public void GetCobros()
    {
      // Recuperar los cobros generados en la visita
      List<int> lListaCobros = new List<int>();
      try
      {
        FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadOnlySnapshot, false);
        FSesionBD.StartTransaction(this);

        StringBuilder lStSql = new StringBuilder();
        lStSql.Append("SELECT A.DOCTO_CC_ID ");
        lStSql.Append("FROM DOCTOS_CC A ");
        lStSql.Append("JOIN DOCTOS_ENTRE_SIS B ON (A.DOCTO_CC_ID = B.DOCTO_DEST_ID) ");
        lStSql.Append("WHERE B.DOCTO_FTE_ID = @VISITA_ID ");
        lStSql.Append("ORDER BY A.FOLIO");

        FSesionBD.SetQuery(lStSql.ToString());
        FSesionBD.SetQueryParamAsId("VISITA_ID", FBOVisita.Id);

        DataTable lDataTable = FSesionBD.EjecutarQueryVista();
        // Cleared before adding, so a repeated call does not append collections twice.
        FBOVisita.DataTableCobros.Clear();

        if (lDataTable != null && lDataTable.Rows.Count > 0)
        {
          for (int i = 0; i < lDataTable.Rows.Count; i++)
          {
            lListaCobros.Add(TmspOpcion.OpcStrToInt(lDataTable.Rows[i]["DOCTO_CC_ID"].ToString()));
          }
        }

        foreach (int lDoctoCcId in lListaCobros)
        {
          TmspBoCobro lCobro = new TmspBoCobro();
          lCobro.Id = lDoctoCcId;
          lCobro.Recuperar();
          FBOVisita.AnadirCobro(lCobro);
        }

        FSesionBD.CommitTransaction(this);
      }
      catch (ApplicationException)
      {
        FSesionBD.RollbackTransaction(this);
        throw;
      }
    }

    #endregion



    #region Métodos privados

    /// <summary>
    /// Inserts one link from the current visit to a document. "P" writes 'VE' as CLAVE_SIS_DEST and
    /// "R" writes 'CC'; both write 'W1' as CLAVE_SIS_FTE. BorrarRelacionesVisita matches these same
    /// values.
    /// </summary>
    public void GuardarRelacion(string ATipoDocto, int ADoctoId)
    {
      FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadWrite, false);
      FSesionBD.StartTransaction(this);

      try
      {
        FSesionBD.GenId("ID_DOCTOS");

        StringBuilder lStSql = new StringBuilder();
        lStSql.AppendLine("INSERT INTO DOCTOS_ENTRE_SIS ");
        lStSql.AppendLine("(DOCTO_FTE_ID, TIPO_DOCTO, DOCTO_DEST_ID, CLAVE_SIS_DEST, CLAVE_SIS_FTE) ");
        lStSql.AppendLine("VALUES");
        lStSql.AppendLine("(@VISITA_ID, @TIPO_DOCTO, @DOCTO_ID, ");
        // Only "P" and "R" append the destination value that completes the VALUES list.
        if (ATipoDocto == "P")
        {
          lStSql.AppendLine("'VE',");
        }
        if (ATipoDocto == "R")
        {
          lStSql.AppendLine("'CC',");
        }
        lStSql.AppendLine("'W1') ");
        FSesionBD.SetQuery(lStSql.ToString());
        FSesionBD.SetQueryParamAsId("VISITA_ID", FBOVisita.Id);
        FSesionBD.SetQueryParam("TIPO_DOCTO", ATipoDocto);
        FSesionBD.SetQueryParamAsId("DOCTO_ID", ADoctoId);
        FSesionBD.EjecutarQueryUpdate();
      }
      catch (TmspException)
      {
        FSesionBD.RollbackTransaction(this);
        throw;
      }

      FSesionBD.CommitTransaction(this);
    }

    /// <summary>
    /// Deletes the links of one visit and type whose system values match those GuardarRelacion
    /// writes, so link rows with other values stay in place.
    /// </summary>
    public void BorrarRelacionesVisita(int AIdVisita, string ATipoDocto)
    {
      FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ReadWrite, false);
      FSesionBD.StartTransaction(this);

      try
      {
        StringBuilder lStSql = new StringBuilder();
        lStSql.AppendLine("DELETE FROM DOCTOS_ENTRE_SIS ");
        lStSql.AppendLine("WHERE DOCTO_FTE_ID = @VISITA_ID AND ");
        lStSql.AppendLine("TIPO_DOCTO = @TIPO_DOCTO AND ");
        lStSql.AppendLine("CLAVE_SIS_DEST = @CLAVE_SIS_DEST AND ");
        lStSql.AppendLine("CLAVE_SIS_FTE = @CLAVE_SIS_FTE");
        FSesionBD.SetQuery(lStSql.ToString());
        FSesionBD.SetQueryParamAsId("VISITA_ID", AIdVisita);
        FSesionBD.SetQueryParam("TIPO_DOCTO", ATipoDocto);

        // "P" selects 'VE' and "R" selects 'CC', mirroring the values inserted by GuardarRelacion.
        if (ATipoDocto == "P")
        {
          FSesionBD.SetQueryParam("CLAVE_SIS_DEST", "VE");
        }
        if (ATipoDocto == "R")
        {
          FSesionBD.SetQueryParam("CLAVE_SIS_DEST", "CC");
        }

        FSesionBD.SetQueryParam("CLAVE_SIS_FTE", "W1");

        FSesionBD.EjecutarQueryUpdate();
      }
      catch (TmspException)
      {
        FSesionBD.RollbackTransaction(this);
        throw;
      }

      FSesionBD.CommitTransaction(this);

    }

    /// <summary>
    /// A null table inserts nothing. Otherwise each row's ID column becomes one order link, each
    /// with its own transaction from GuardarRelacion.
    /// </summary>
    private void GuardarRelacionPedidos()
    {
      if (FBOVisita.DataTablePedidos == null)
        return;
      for (int i = 0; i < FBOVisita.DataTablePedidos.Rows.Count; i++)
      {
        GuardarRelacion("P", TmspOpcion.OpcStrToInt(FBOVisita.DataTablePedidos.Rows[i]["ID"].ToString()));
      }
    }

    /// <summary>
    /// Same as GuardarRelacionPedidos, creating one collection link per row of DataTableCobros.
    /// </summary>
    private void GuardarRelacionCobros()
    {
      if (FBOVisita.DataTableCobros == null)
        return;
      for (int i = 0; i < FBOVisita.DataTableCobros.Rows.Count; i++)
      {
        GuardarRelacion("R", TmspOpcion.OpcStrToInt(FBOVisita.DataTableCobros.Rows[i]["ID"].ToString()));
      }
    }
    #endregion

    /// <summary>
    /// Builds the whole receipt in memory and writes it once, replacing any existing file at the
    /// path. It reads DataTablePedidos and DataTableCobros directly, so both must be non-null here.
    /// </summary>
    public void GuardarVisitaATicket(string AFilePath)
    {
      StringBuilder lStTicket = new StringBuilder();

      int lDoctoId = 0;

      TmspBoDatosEmpresa lDatEmpresa = new TmspBoDatosEmpresa();
      lDatEmpresa.Recuperar();

      //Crear Archivo.
      using (System.IO.StreamWriter lSw = new System.IO.StreamWriter(AFilePath, false, Encoding.ASCII))
      {
        lStTicket.AppendLine("******************************");
        lStTicket.AppendLine(lDatEmpresa.Nombre);
        lStTicket.AppendLine();
        lStTicket.AppendLine(lDatEmpresa.Calle);
        // State, city and country share one line, separated by commas.
        lStTicket.Append(lDatEmpresa.Estado + ", ");
        lStTicket.Append(lDatEmpresa.Ciudad + ", ");
        lStTicket.AppendLine(lDatEmpresa.Pais);
        lStTicket.AppendLine("C.P." + lDatEmpresa.CodigoPostal);
        lStTicket.AppendLine();
        lStTicket.AppendLine("Cliente: " + FBOVisita.Cliente.Nombre);
        lStTicket.AppendLine("Agente: " + FBOVisita.Agente.Nombre);
        lStTicket.AppendLine();
        lStTicket.AppendLine("------------------------------");
        lStTicket.AppendLine();

        if (FBOVisita.DataTablePedidos.Rows.Count > 0)
        {
          // One order instance is reused, and Inicializar runs before each load so fields from the
          // previous order do not carry over.
          TmspBoPedido lPedido = new TmspBoPedido();
          foreach (DataRow lRow in FBOVisita.DataTablePedidos.Rows)
          {
            lDoctoId = TmspOpcion.OpcStrToInt(lRow["ID"].ToString());
            lPedido.Inicializar();
            lPedido.Id = lDoctoId;
            lPedido.Recuperar();

            lPedido.GenerarTextoTicket(lStTicket);
          }
        }

        if (FBOVisita.DataTableCobros.Rows.Count > 0)
        {
          // One collection instance is reused in the same way, with Inicializar before each load.
          TmspBoCobro lCobro = new TmspBoCobro();
          foreach (DataRow lRow in FBOVisita.DataTableCobros.Rows)
          {
            lDoctoId = TmspOpcion.OpcStrToInt(lRow["ID"].ToString());
            lCobro.Inicializar();
            lCobro.Id = lDoctoId;
            lCobro.Recuperar();

            lCobro.GenerarTextoTicket(lStTicket);
          }
        }

        string lStEscribir;

        lStEscribir = lStTicket.ToString();
        // The text is uppercased and then reduced to ASCII-only characters, matching the ASCII
        // encoding of the writer.
        lStEscribir = lStEscribir.ToUpper();
        lStEscribir = TmspStrings.GetTextoSoloAscii(lStEscribir);
        lSw.Write(lStEscribir);
      }
    }

  }
}
