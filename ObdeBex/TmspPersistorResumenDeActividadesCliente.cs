/*
 * Fills a TmspBoResumenDeActividadesCliente with one customer's activity summary: orders grouped
 * by currency, collection amount and count, pending orders, and visit counts. Each constructor
 * gets the session either by name from the global registry (defaulting to "Empresa") or directly.
 * It then loads company preferences on that session, because the collection queries filter by the
 * preferences' collection concept id. Recuperar clears both order lists and runs every query
 * inside one local transaction, writing each result into the summary; any exception rolls back and
 * rethrows. Recuperar(int) sets the customer id and delegates to Recuperar().
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using BrilalinComun;

namespace ObdeBex
{
    /// <summary>
    /// Persistor que carga la información del Resúmen de Actividades del Cliente que se muestra en 
    /// el fólder principal del Cliente.
    /// </summary>
    public class TmspPersistorResumenDeActividadesCliente : TmspPersistor
    {
        #region Campos
        /// <summary>
        /// Target object. Its Id selects the customer, and its lists and counters receive the query
        /// results.
        /// </summary>
        private readonly TmspBoResumenDeActividadesCliente FBoResumenActCli;
        /// <summary>
        /// Preferences loaded at construction. Only ConceptoCobroId is read, to choose which
        /// receivable documents count as collections.
        /// </summary>
        private readonly TmspBoPreferenciasEmpresa FBoPrefEmpresa;

        #endregion Campos

        #region Constructores
        
        public TmspPersistorResumenDeActividadesCliente(TmspBoResumenDeActividadesCliente AResumenActCli)
        {
            if (AResumenActCli == null)
            {
                throw new System.ArgumentNullException();
            }

            // Without a session name the "Empresa" session is used, and preferences are built with
            // their parameterless constructor.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FBoResumenActCli = AResumenActCli;
            FBoPrefEmpresa = new TmspBoPreferenciasEmpresa();
            FBoPrefEmpresa.Recuperar(false);
        }

        public TmspPersistorResumenDeActividadesCliente(TmspBoResumenDeActividadesCliente AResumenActCli, string ASesion)
        {
            if (AResumenActCli == null)
            {
                throw new System.ArgumentNullException();
            }

            // Preferences are read on the same named session, so the collection concept id comes
            // from the database being queried.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
            FBoResumenActCli = AResumenActCli;
            FBoPrefEmpresa = new TmspBoPreferenciasEmpresa(ASesion);
            FBoPrefEmpresa.Recuperar(false);
        }

        public TmspPersistorResumenDeActividadesCliente(TmspBoResumenDeActividadesCliente AResumenActCli,
                                                        TmspSesionBD ASesion)
        {
            if (AResumenActCli == null)
            {
                throw new System.ArgumentNullException();
            }

            // The caller's session object is used as is, and preferences are read through it too.
            FSesionBD = ASesion;
            FBoResumenActCli = AResumenActCli;
            FBoPrefEmpresa = new TmspBoPreferenciasEmpresa(ASesion);
            FBoPrefEmpresa.Recuperar(false);
        }
       
        #endregion Constructores
       
        #region Métodos
        
       public override void Recuperar()
       {
           try
           {
               FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.ttLocal, false);
               FSesionBD.StartTransaction(this);

               // Both lists are cleared before querying, so repeated calls don't accumulate
               // entries. The scalar totals are reset individually further down.
               FBoResumenActCli.ListaResumenPedidosGenerados.Clear();
               FBoResumenActCli.ListaResumenPedidosXSurtir.Clear();
               //Recupera las monedas de los pedidos para este cliente
               //Pedidos generados por Embarques
               var sql = new StringBuilder();
               // First pass: currencies of this customer's sales documents that appear as a
               // destination in DOCTOS_ENTRE_SIS. These feed ListaResumenPedidosGenerados.
               sql.AppendLine("SELECT DISTINCT(A.MONEDA_ID)");
               sql.AppendLine("FROM DOCTOS_VE A");
               sql.AppendLine("WHERE A.CLIENTE_ID = @CLIENTE_ID");
               sql.AppendLine("AND A.DOCTO_VE_ID IN (SELECT DOCTO_DEST_ID FROM DOCTOS_ENTRE_SIS) ");

               FSesionBD.SetQuery(sql.ToString());
               FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBoResumenActCli.Id);

               var dtMonedas = FSesionBD.EjecutarQueryVista();
               DataTable dt;

               if (dtMonedas != null && dtMonedas.Rows.Count > 0)
               {
                   // One aggregate query runs per currency. For example, two currencies yield two
                   // entries, each with its own amount and count.
                   foreach (DataRow row in dtMonedas.Rows)
                   {
                       sql = new StringBuilder();
                       // The amount is net import plus taxes minus withholdings. For example, 1000
                       // + 160 - 40 gives 1120 for one document.
                       sql.AppendLine("SELECT SUM(IMPORTE_NETO + TOTAL_IMPUESTOS - ");
                       sql.AppendLine("TOTAL_RETENCIONES) AS MONTO_PEDIDOS, ");
                       sql.AppendLine("COUNT (DOCTO_VE_ID) AS NUMERO_PEDIDOS");
                       sql.AppendLine("FROM DOCTOS_VE");
                       sql.AppendLine("WHERE CLIENTE_ID = @CLIENTE_ID");
                       sql.AppendLine("AND MONEDA_ID = @MONEDA_ID");
                       sql.AppendLine("AND DOCTO_VE_ID IN (SELECT DOCTO_DEST_ID FROM DOCTOS_ENTRE_SIS) ");

                       FSesionBD.SetQuery(sql.ToString());
                       FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBoResumenActCli.Id);
                       FSesionBD.SetQueryParamAsId("MONEDA_ID", Convert.ToInt32(row["MONEDA_ID"]));

                       dt = FSesionBD.EjecutarQueryVista();

                       if (dt != null && dt.Rows.Count > 0)
                       {
                           // The currency object uses the parameterless constructor for the
                           // "Empresa" session and the named constructor otherwise, so its
                           // Recuperar reads from the same database as the query.
                           var resPedidos = new TmspResumenDePedidosPorMoneda
                               {
                                   Moneda = FSesionBD.Nombre == "Empresa"
                                                ? new TmspBoMoneda
                                                    {
                                                        Id = Convert.ToInt32(row["MONEDA_ID"])
                                                    }
                                                : new TmspBoMoneda(FSesionBD.Nombre)
                                                    {
                                                        Id = Convert.ToInt32(row["MONEDA_ID"])
                                                    }
                               };

                           resPedidos.Moneda.Recuperar(false);

                           // Aggregates are read through their string form and parsed with the
                           // TmspOpcion helpers rather than cast directly.
                           resPedidos.MontoPedidos = TmspOpcion.OpcStrToDecimal(dt.Rows[0]["MONTO_PEDIDOS"].ToString());

                           resPedidos.NumeroPedidos = TmspOpcion.OpcStrToInt(dt.Rows[0]["NUMERO_PEDIDOS"].ToString());

                           FBoResumenActCli.ListaResumenPedidosGenerados.Add(resPedidos);
                       }
                   }
               }
    
               //Monto y número de cobros
               FBoResumenActCli.MontoCobros = 0;

               // Collection amount sums import plus tax over the detail rows of receivable
               // documents of nature 'R' with the preferred concept, limited to documents listed
               // in DOCTOS_ENTRE_SIS. MontoCobros was zeroed just above, so an empty result leaves
               // zero.
               sql = new StringBuilder();
               sql.Append("SELECT SUM (B.IMPORTE + B.IMPUESTO) AS MONTO_COBROS ");
               sql.Append("FROM DOCTOS_CC A ");
               sql.Append("JOIN  IMPORTES_DOCTOS_CC B ");
               sql.Append("ON (B.DOCTO_CC_ID = A.DOCTO_CC_ID) ");
               sql.Append("WHERE A.NATURALEZA_CONCEPTO = 'R' ");
               sql.AppendLine("AND A.DOCTO_CC_ID IN (SELECT DOCTO_DEST_ID FROM DOCTOS_ENTRE_SIS) ");
               sql.Append("AND A.CLIENTE_ID = @CLIENTE_ID ");
               sql.Append("AND A.CONCEPTO_CC_ID = @COBRO_ID ");

               FSesionBD.SetQuery(sql.ToString());
               FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBoResumenActCli.Id);
               // The concept id comes from the preferences loaded in the constructor, which is why
               // every constructor calls FBoPrefEmpresa.Recuperar.
               FSesionBD.SetQueryParam("COBRO_ID", FBoPrefEmpresa.ConceptoCobroId);

               dt = FSesionBD.EjecutarQueryVista();

               if (dt != null && dt.Rows.Count > 0)
               {
                   FBoResumenActCli.MontoCobros = TmspOpcion.OpcStrToDecimal(dt.Rows[0]["MONTO_COBROS"].ToString());
               }


               // The count uses the same filters as the amount but no join to IMPORTES_DOCTOS_CC,
               // so it counts documents, not detail rows.
               FBoResumenActCli.Cobros = 0;

               sql = new StringBuilder();
               sql.Append("SELECT COUNT(DOCTO_CC_ID) AS NUMERO_COBROS ");
               sql.Append("FROM DOCTOS_CC  ");
               sql.Append("WHERE  NATURALEZA_CONCEPTO = 'R' ");
               sql.AppendLine("AND DOCTO_CC_ID IN (SELECT DOCTO_DEST_ID FROM DOCTOS_ENTRE_SIS) ");
               sql.Append("AND CLIENTE_ID = @CLIENTE_ID ");
               sql.Append("AND CONCEPTO_CC_ID = @COBRO_ID");

               FSesionBD.SetQuery(sql.ToString());
               FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBoResumenActCli.Id);
               FSesionBD.SetQueryParam("COBRO_ID", FBoPrefEmpresa.ConceptoCobroId);

               dt = FSesionBD.EjecutarQueryVista();

               if (dt != null && dt.Rows.Count > 0)
               {
                   FBoResumenActCli.Cobros = TmspOpcion.OpcStrToInt(dt.Rows[0]["NUMERO_COBROS"].ToString());
               }

               // Pending orders are skipped for a summary flagged as a new customer.
               // ListaResumenPedidosXSurtir then stays empty from the Clear above.
               if (!FBoResumenActCli.EsResumenDeClienteNuevo)
               {
                   //Pedidos x surtir
                   sql = new StringBuilder();
                   sql.AppendLine("SELECT DISTINCT(A.MONEDA_ID)");
                   sql.AppendLine("FROM DOCTOS_VE A");
                   sql.AppendLine("WHERE A.CLIENTE_ID = @CLIENTE_ID");
                   // NOT IN is the complement of the first pass: sales documents not recorded as a
                   // destination in DOCTOS_ENTRE_SIS.
                   sql.AppendLine("AND A.DOCTO_VE_ID NOT IN (SELECT DOCTO_DEST_ID FROM DOCTOS_ENTRE_SIS) ");


                   FSesionBD.SetQuery(sql.ToString());
                   FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBoResumenActCli.Id);

                   dt = FSesionBD.EjecutarQueryVista();

                   if (dt != null && dt.Rows.Count > 0)
                   {
                       foreach (DataRow registro in dt.Rows)
                       {
                           sql = new StringBuilder();
                           sql.AppendLine("SELECT SUM(IMPORTE_NETO +  TOTAL_IMPUESTOS - ");
                           sql.AppendLine("TOTAL_RETENCIONES) AS MONTO_PEDIDOS, ");
                           sql.AppendLine("COUNT (DOCTO_VE_ID) AS NUMERO_PEDIDOS");
                           sql.AppendLine("FROM DOCTOS_VE");
                           sql.AppendLine("WHERE CLIENTE_ID = @CLIENTE_ID");
                           sql.AppendLine("AND MONEDA_ID = @MONEDA_ID");
                           sql.AppendLine("AND DOCTO_VE_ID NOT IN (SELECT DOCTO_DEST_ID FROM DOCTOS_ENTRE_SIS) ");

                           FSesionBD.SetQuery(sql.ToString());
                           FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBoResumenActCli.Id);
                           FSesionBD.SetQueryParamAsId("MONEDA_ID", (int) registro["MONEDA_ID"]);

                           // The foreach keeps enumerating the currency table it started with.
                           // Reassigning dt here only changes which table the following lines
                           // read.
                           dt = FSesionBD.EjecutarQueryVista();

                           if (dt != null && dt.Rows.Count > 0)
                           {
                               var resPedidos = new TmspResumenDePedidosPorMoneda
                                   {
                                       Moneda = FSesionBD.Nombre == "Empresa"
                                            ? new TmspBoMoneda
                                            {
                                                Id = (int) registro["MONEDA_ID"]
                                            }
                                            : new TmspBoMoneda(FSesionBD.Nombre)
                                            {
                                                Id = (int) registro["MONEDA_ID"]
                                            }
                                   };

                               resPedidos.Moneda.Recuperar(false);

                               resPedidos.MontoPedidos = TmspOpcion.OpcStrToDecimal(dt.Rows[0]["MONTO_PEDIDOS"].ToString());

                               resPedidos.NumeroPedidos = TmspOpcion.OpcStrToInt(dt.Rows[0]["NUMERO_PEDIDOS"].ToString());

                               FBoResumenActCli.ListaResumenPedidosXSurtir.Add(resPedidos);
                           }
                       }
                   }
               }

               //Número de visitas
               sql = new StringBuilder();
               // This count excludes status 'L'. The next query counts only 'L' (planned visits),
               // so the two counts together cover every visit of the customer.
               sql.AppendLine("SELECT COUNT(VISITA_ID) AS NUM_VISITAS");
               sql.AppendLine("FROM VISITAS");
               sql.AppendLine("WHERE CLIENTE_ID = @CLIENTE_ID AND ESTATUS <> 'L' ");

               FSesionBD.SetQuery(sql.ToString());
               FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBoResumenActCli.Id);

               dt = FSesionBD.EjecutarQueryVista();

               if (dt != null && dt.Rows.Count > 0)
               {
                   FBoResumenActCli.NumVisitas = TmspOpcion.OpcStrToInt(dt.Rows[0]["NUM_VISITAS"].ToString());
               }

               //Número de visitas planeadas (no realizadas)
               sql = new StringBuilder();
               sql.AppendLine("SELECT COUNT(VISITA_ID) AS NUM_VISITAS");
               sql.AppendLine("FROM VISITAS");
               sql.AppendLine("WHERE CLIENTE_ID = @CLIENTE_ID AND ESTATUS = 'L' ");//visitas planeadas

               FSesionBD.SetQuery(sql.ToString());
               FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBoResumenActCli.Id);

               dt = FSesionBD.EjecutarQueryVista();

               if (dt != null && dt.Rows.Count > 0)
               {
                   FBoResumenActCli.NumVisitasPlaneadas = TmspOpcion.OpcStrToInt(dt.Rows[0]["NUM_VISITAS"].ToString());
               }

               // All queries share one transaction, committed only after the last count is stored.
               FSesionBD.CommitTransaction(this);
               
           }
           catch (Exception)
           {
               FSesionBD.RollbackTransaction(this);

               throw;
           }
       }

       /// <summary>
       /// The id is set first because Recuperar() selects the customer through FBoResumenActCli.Id.
       /// </summary>
       public override void Recuperar(int AElementoId)
       {
           FBoResumenActCli.Id = AElementoId;

           Recuperar();
       }
        #endregion Métodos

    }
}
