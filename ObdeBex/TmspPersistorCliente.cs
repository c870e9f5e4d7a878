/*
 * Loads a client's header row, its addresses, its open charges and its due-date balances from the
 * database into a TmspBoCliente, and writes the client and its addresses back. Every query uses
 * the shared FSesionBD session in the same order: set the SQL text, bind named parameters, then
 * run EjecutarQueryVista for reads or EjecutarQueryUpdate for writes. Recuperar reads the CLIENTES
 * row and then calls RecuperarDireccionesCliente. Guardar validates the client, inserts or updates
 * it, taking a new id from the ID_CATALOGOS generator when Id is 0, and then saves each address
 * the same way. The load and save methods open their own transaction only when the session's
 * TranUnica returns false, while the charge, due-date and existence queries always open one.
 * Results are copied into the client object's properties and lists instead of being returned,
 * except for the two Existe checks, which return a bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using BrilalinComun;
using TmspTransactionType = BrilalinComun.TmspCommon.TmspTransactionType;

namespace ObdeBex
{
    /// <summary>
    ///  Persistor del cliente. Se encarga de acceder a la base de datos para obtener la información de un cliente
    ///  con la que se llenan las propiedades del objeto TmspBoCliente, y de guardarla.
    /// </summary>
    public class TmspPersistorCliente: TmspPersistor
    {
        /// <summary>
        /// Cliente al cual recupera info o al que guarda en BD
        /// </summary>
        public TmspBoCliente FBOCliente { get; set; }

        /// <summary>
        /// Constructor del persistor para el cliente indicado, usando la sesión de la empresa.
        /// </summary>
        public TmspPersistorCliente(TmspBoCliente ACliente)
        {
            // Three of the four constructors reject a null client with TmspException. The one that
            // takes only a session name skips this check and leaves FBOCliente null.
            if (ACliente == null)
            {
                throw new TmspException("No se indicó Cliente.");
            }

            // With no session given, the session registered under the Empresa enum member's
            // ToString text is taken from the TmspStrgyVarGlobales instance.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(TmspStrgyVarGlobales.EnumSesion.Empresa.ToString());

            FBOCliente = ACliente;
        }

        /// <summary>
        /// Builds a persistor with a named session and no client. FBOCliente stays null, so it must
        /// be assigned through the public property before any Recuperar, Guardar or Existe call,
        /// because each of them dereferences it.
        /// </summary>
        public TmspPersistorCliente(string ASesion)
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
        }

        /// <summary>
        /// Stores the given session object directly instead of looking one up by name.
        /// </summary>
        public TmspPersistorCliente(TmspBoCliente ACliente, TmspSesionBD ASesion)
        {
            if (ACliente == null)
            {
                throw new TmspException("No se indicó Cliente.");
            }

            FSesionBD = ASesion;

            FBOCliente = ACliente;
        }

        /// <summary>
        /// Same as the first constructor, except that the session is looked up by the given name
        /// instead of the Empresa name.
        /// </summary>
        public TmspPersistorCliente(TmspBoCliente ACliente, string ASesion)
        {
            if (ACliente == null)
            {
                throw new TmspException("No se indicó Cliente.");
            }

            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
            FBOCliente = ACliente;
        }

        /// <summary>
        /// Metodo que recupera un objeto cliente sin id.
        /// </summary>
        public override void Recuperar()
        {
            // Reads the client identified by FBOCliente.Id and then its addresses. A local
            // transaction is opened only when TranUnica returns false. Otherwise the reads run
            // without this method starting, committing or rolling back anything.
            Boolean lTranLocal = !FSesionBD.TranUnica();

            try
            {
                if (lTranLocal)
                {
                    // The isolation type is set just before StartTransaction, and every method in
                    // this class follows that order.
                    FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                    FSesionBD.StartTransaction(this);
                }
                StringBuilder lAndGeneral = new StringBuilder();
                // DISTINCT collapses identical rows that the two table-function joins could
                // produce. Only the first row is read below.
                lAndGeneral.AppendLine("SELECT DISTINCT A.CLIENTE_ID, A.NOMBRE, A.CONTACTO1, ");
                lAndGeneral.AppendLine("A.LIMITE_CREDITO, ");
                lAndGeneral.AppendLine("A.ESTATUS, A.MONEDA_ID,");
                lAndGeneral.AppendLine("A.COND_PAGO_ID, A.TIPO_CLIENTE_ID, A.ZONA_CLIENTE_ID,");
                // The balance columns come from the ORSP_CL_AUX_CLI_EX table function, evaluated
                // for this client over a range that runs from a fixed start date to CURRENT_DATE.
                // SALDO_CLIENTE feeds SaldoCliente.
                lAndGeneral.AppendLine("F.SALDO_FIN_CXC AS SALDO_CLIENTE, A.COBRAR_IMPUESTOS, A.RETIENE_IMPUESTOS, ");
                lAndGeneral.AppendLine("F.SALDO_FIN_XACR AS SALDO_XACR, A.COBRADOR_ID, G.CLAVE_CLIENTE ");
                lAndGeneral.AppendLine("FROM CLIENTES A ");
                // Both joins are LEFT JOINs, so a client with no balance row or no key row still
                // returns one row, with SALDO_CLIENTE or CLAVE_CLIENTE as NULL.
                lAndGeneral.AppendLine("LEFT JOIN ORSP_CL_AUX_CLI_EX(A.CLIENTE_ID, '01/01/1990', CURRENT_DATE,'N','N','S') F ");
                lAndGeneral.AppendLine(" ON A.CLIENTE_ID = F.CLIENTE_ID ");
                lAndGeneral.AppendLine("LEFT JOIN GET_CLAVE_CLI(A.CLIENTE_ID) G ");
                lAndGeneral.AppendLine(" ON A.CLIENTE_ID = G.CLIENTE_ID ");
                lAndGeneral.AppendLine("WHERE A.CLIENTE_ID = @CLIENTE_ID");
                FSesionBD.SetQuery(lAndGeneral.ToString());
                FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);

                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                // When no client matches, Inicializar resets the object instead of throwing. The
                // address query below still runs afterwards, using whatever Id that reset leaves.
                if (lTabla.Rows.Count == 0)
                {
                    FBOCliente.Inicializar();
                }
                else
                {
                    // Numeric, decimal and bool columns go through ToString and then the
                    // TmspOpcion converters. A NULL column therefore reaches the converter as an
                    // empty string, because DBNull.ToString returns one.
                    FBOCliente.Id = TmspOpcion.OpcStrToInt(lTabla.Rows[0]["CLIENTE_ID"].ToString());
                    FBOCliente.Clave = lTabla.Rows[0]["CLAVE_CLIENTE"].ToString();
                    FBOCliente.Contacto = lTabla.Rows[0]["CONTACTO1"].ToString();
                    FBOCliente.Nombre = lTabla.Rows[0]["NOMBRE"].ToString();
                    FBOCliente.LimiteCredito = TmspOpcion.OpcStrToDecimal(lTabla.Rows[0]["LIMITE_CREDITO"].ToString());
                    FBOCliente.SaldoCliente = TmspOpcion.OpcStrToDecimal(lTabla.Rows[0]["SALDO_CLIENTE"].ToString());
                    FBOCliente.Moneda.Id = TmspOpcion.OpcStrToInt(lTabla.Rows[0]["MONEDA_ID"].ToString());
                    FBOCliente.TipoId = TmspOpcion.OpcStrToInt(lTabla.Rows[0]["TIPO_CLIENTE_ID"].ToString());
                    FBOCliente.ZonaId = TmspOpcion.OpcStrToInt(lTabla.Rows[0]["ZONA_CLIENTE_ID"].ToString());
                    FBOCliente.RetieneImpuestos = TmspOpcion.OpcStrToBool(lTabla.Rows[0]["RETIENE_IMPUESTOS"].ToString());
                    FBOCliente.CobrarImpuestos = TmspOpcion.OpcStrToBool(lTabla.Rows[0]["COBRAR_IMPUESTOS"].ToString());
                    FBOCliente.SituacionCliente = lTabla.Rows[0]["ESTATUS"].ToString();
                    FBOCliente.CobradorId = TmspOpcion.OpcStrToInt(lTabla.Rows[0]["COBRADOR_ID"].ToString());
                    // Clearing EsNuevo and EsModificado marks the object as matching the stored
                    // row after a successful load.
                    FBOCliente.EsNuevo = false;
                    FBOCliente.EsModificado = false;
                }

                // Addresses are read after the header so that their query uses the Id just set
                // from the row.
                RecuperarDireccionesCliente();

                if (lTranLocal)
                {
                    FSesionBD.CommitTransaction(this);
                }
            }
            catch (ApplicationException)
            {
                // Only ApplicationException and its subclasses reach this handler. It rolls back a
                // transaction only if this method opened it, then rethrows with throw so the
                // caller keeps the original stack trace.
                if (lTranLocal)
                {
                    FSesionBD.RollbackTransaction(this);
                }

                throw;
            }
        }

        /// <summary>
        /// Loads every DIRS_CLIENTES row of FBOCliente.Id, with city, state and country names taken
        /// from left joins, and appends one TmspDireccionCliente per row to FBOCliente.Direcciones.
        /// The list is not cleared first. This method also sets FBOCliente.DireccionImp and follows
        /// the same TranUnica rule as Recuperar.
        /// </summary>
        private void RecuperarDireccionesCliente()
        {
            Boolean lTranLocal = !FSesionBD.TranUnica();

            try
            {
                if (lTranLocal)
                {
                    FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                    FSesionBD.StartTransaction(this);
                }
                StringBuilder lAndGeneral = new StringBuilder();
                lAndGeneral.AppendLine("SELECT A.EMAIL, A.CALLE, A.NOMBRE_CALLE, A.NUM_EXTERIOR, ");
                lAndGeneral.AppendLine("A.NUM_INTERIOR, A.COLONIA, A.POBLACION, A.ES_DIR_PPAL, ");
                lAndGeneral.AppendLine("A.REFERENCIA, A.CIUDAD_ID, A.ESTADO_ID, A.PAIS_ID, A.NOMBRE_CONSIG, ");
                lAndGeneral.AppendLine("A.CODIGO_POSTAL, A.RFC_CURP, A.DIR_CLI_ID, A.TELEFONO1, ");
                lAndGeneral.AppendLine("C.NOMBRE AS CIUDAD, D.NOMBRE_ABREV AS ESTADO, E.NOMBRE AS PAIS ");
                lAndGeneral.AppendLine("FROM DIRS_CLIENTES A");
                lAndGeneral.AppendLine("LEFT JOIN CIUDADES C ON A.CIUDAD_ID = C.CIUDAD_ID ");
                lAndGeneral.AppendLine("LEFT JOIN ESTADOS D ON A.ESTADO_ID = D.ESTADO_ID ");
                lAndGeneral.AppendLine("LEFT JOIN PAISES E ON A.PAIS_ID = E.PAIS_ID ");
                lAndGeneral.AppendLine("WHERE A.CLIENTE_ID = @CLIENTE_ID");
                FSesionBD.SetQuery(lAndGeneral.ToString());
                FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);

                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                if (lTabla.Rows.Count > 0)
                {
                    foreach (DataRow lRow in lTabla.Rows)
                    {
                        TmspDireccionCliente lDireccionCliente = new TmspDireccionCliente();

                        // Convert.ToInt32 needs DIR_CLI_ID to hold a value. A NULL here throws
                        // InvalidCastException.
                        lDireccionCliente.DirCliId = Convert.ToInt32(lRow["DIR_CLI_ID"]);

                        // EMAIL can hold several entries separated by ';'. Each piece is trimmed
                        // and empty pieces are dropped, so a stored "uno; dos;" yields the two
                        // entries uno and dos. GuardarDireccionCliente joins them back with "; ".
                        string[] lEmails = lRow["EMAIL"].ToString().Split(';');
                        foreach (string lEmail in lEmails)
                        {
                            if (!string.IsNullOrEmpty(lEmail.Trim()))
                                lDireccionCliente.Email.Add(lEmail.Trim());
                        }

                        lDireccionCliente.NombreCalle = lRow["NOMBRE_CALLE"].ToString();
                        lDireccionCliente.NoExterior = lRow["NUM_EXTERIOR"].ToString();
                        lDireccionCliente.NoInterior = lRow["NUM_INTERIOR"].ToString();
                        lDireccionCliente.Colonia = lRow["COLONIA"].ToString();
                        lDireccionCliente.Poblacion = lRow["POBLACION"].ToString();
                        lDireccionCliente.Referencia = lRow["REFERENCIA"].ToString();
                        // Ids are converted with OpcStrToInt. The names come from the left-joined
                        // catalogs and are empty when the join found no match.
                        lDireccionCliente.MunicipioId = TmspOpcion.OpcStrToInt(lRow["CIUDAD_ID"].ToString());
                        lDireccionCliente.EstadoId = TmspOpcion.OpcStrToInt(lRow["ESTADO_ID"].ToString());
                        lDireccionCliente.PaisId = TmspOpcion.OpcStrToInt(lRow["PAIS_ID"].ToString());
                        lDireccionCliente.Municipio = lRow["CIUDAD"].ToString();
                        lDireccionCliente.Estado = lRow["ESTADO"].ToString();
                        lDireccionCliente.Pais = lRow["PAIS"].ToString();
                        lDireccionCliente.CodigoPostal = lRow["CODIGO_POSTAL"].ToString();

                        // The builder is reused to compose DireccionImp from CALLE, CIUDAD,
                        // ESTADO, PAIS and CODIGO_POSTAL joined by '@'. For example, CALLE "C1",
                        // an unmatched city, ESTADO "E1", PAIS "P1" and postal code "CP1" give
                        // "C1@@E1@P1@CP1", because appending DBNull adds nothing.
                        lAndGeneral = new StringBuilder();
                        lAndGeneral.Append(lRow["CALLE"]);
                        lAndGeneral.Append("@");
                        lAndGeneral.Append(lRow["CIUDAD"]);
                        lAndGeneral.Append("@");
                        lAndGeneral.Append(lRow["ESTADO"]);
                        lAndGeneral.Append("@");
                        lAndGeneral.Append(lRow["PAIS"]);
                        lAndGeneral.Append("@");
                        lAndGeneral.Append(lRow["CODIGO_POSTAL"]);
                        // DireccionImp takes the first row's text while it is still null or empty,
                        // and every row flagged 'S' overwrites it. The principal address therefore
                        // wins, the last one wins if several rows are flagged, and a non-principal
                        // row read after the principal one does not replace it.
                        if (lRow["ES_DIR_PPAL"].ToString() == "S" || string.IsNullOrEmpty(FBOCliente.DireccionImp))
                            FBOCliente.DireccionImp = lAndGeneral.ToString();

                        lDireccionCliente.RFCCurp = lRow["RFC_CURP"].ToString();
                        lDireccionCliente.Telefono = lRow["TELEFONO1"].ToString();
                        // Values of ES_DIR_PPAL other than 'S' or 'N' leave EsDireccionPrincipal
                        // as the new object set it.
                        if (lRow["ES_DIR_PPAL"].ToString() == "S")
                        {
                            lDireccionCliente.EsDireccionPrincipal = true;
                        }
                        else if (lRow["ES_DIR_PPAL"].ToString() == "N")
                        {
                            lDireccionCliente.EsDireccionPrincipal = false;
                        }

                        lDireccionCliente.NombreConsignatario = lRow["NOMBRE_CONSIG"].ToString();

                        FBOCliente.Direcciones.Add(lDireccionCliente);
                    }
                }

                if (lTranLocal)
                {
                    FSesionBD.CommitTransaction(this);
                }
            }
            catch (ApplicationException)
            {
                if (lTranLocal)
                {
                    FSesionBD.RollbackTransaction(this);
                }

                throw;
            }
        }

        /// <summary>
        /// Overload del metodo Recuperar el cual recibe el id del cliente.
        /// <param name="AElementoId">Id del cliente del cual se desea recuperar la información</param>
        /// </summary>
        public override void Recuperar(int AElementoId)
        {
            // The Id is set first because the parameterless Recuperar builds its query from
            // FBOCliente.Id. The client object must already be assigned.
            FBOCliente.Id = AElementoId;
            this.Recuperar();
        }

        /// <summary>
        /// Replaces FBOCliente.ListaCargos with the client's charges that still have a balance,
        /// ordered by due date, then folio, then charge id. ACobro supplies the collection id and
        /// the cutoff date passed to CARGOS_POR_ACREDITAR_CC. Unlike Recuperar, this method always
        /// starts, commits or rolls back its own transaction, without checking TranUnica.
        /// </summary>
        public void RecuperarCargosPendientes(TmspBoCobro ACobro)
        {
            SortedList<string, TmspBoCobroPartida> lAndGeneral = new SortedList<string, TmspBoCobroPartida>();

            // A client flagged as new returns at once, leaving ListaCargos unchanged.
            if (FBOCliente.EsClienteNuevo )
            { 
                return; 
            }

            if(ACobro == null)
            {
                // With no collection given, a new TmspBoCobro dated at the end of year 9999 is
                // used. FECHA_COBRO then lies after any real date, and COBRO_ID is whatever Id a
                // new TmspBoCobro holds.
                ACobro = new TmspBoCobro { Fecha = new DateTime(9999, 12, 31) };
            }

            try
            {
                FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                FSesionBD.StartTransaction(this);

                StringBuilder lQuery = new StringBuilder();
                lQuery.AppendLine("SELECT A.* ");
                // The table function receives the client, the collection, the collector and the
                // cutoff date. The collector is FBOCliente.CobradorId, which Recuperar fills.
                lQuery.AppendLine("FROM CARGOS_POR_ACREDITAR_CC(@CLIENTE_ID, @COBRO_ID, @COBRADOR_ID, @FECHA_COBRO) A ");
                lQuery.AppendLine("ORDER BY A.FECHA_VENCIMIENTO ");
                FSesionBD.SetQuery(lQuery.ToString());
                FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);
                FSesionBD.SetQueryParam("COBRO_ID", ACobro.Id);
                FSesionBD.SetQueryParamAsId("COBRADOR_ID", FBOCliente.CobradorId);
                // .Date sends only the calendar day, with the time set to midnight.
                FSesionBD.SetQueryParam("FECHA_COBRO", ACobro.Fecha.Date);
                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                // The list is cleared here and again after the commit, and entries are added only
                // once the commit succeeds. A failure after this point leaves the list empty.
                FBOCliente.ListaCargos.Clear();
                if (lTabla != null && lTabla.Rows.Count > 0)
                {
                    foreach (DataRow lRowClave in lTabla.Rows)
                    {
                        int lDoctoCCAcrId = TmspOpcion.OpcStrToInt(lRowClave["DOCTO_CC_ACR_ID"].ToString());
                        // Charges whose SALDO_CARGO converts to 0 are skipped. Every other charge
                        // is built into a partida and stored in the sorted list.
                        if (TmspOpcion.OpcStrToDecimal(lRowClave["SALDO_CARGO"].ToString()) != 0)
                        {
                            // Each partida is attached to a fresh TmspBoCobro, not to ACobro.
                            TmspBoCobroPartida lCobroPartida = new TmspBoCobroPartida(new TmspBoCobro()) { CargoId = TmspOpcion.OpcStrToInt(lRowClave["DOCTO_CC_ACR_ID"].ToString()) };
                            // A NULL FECHA is stored as 1 Jan 1900 instead of leaving the property
                            // unset.
                            if (lRowClave["FECHA"] != null && lRowClave["FECHA"] != System.DBNull.Value)
                            {
                                // The DateTime is formatted as "yyyyMMdd HH:mm:ss" text and parsed
                                // back by TmspOpcion.OpcStrToDateTime.
                                lCobroPartida.FechaCargo = TmspOpcion.OpcStrToDateTime(((DateTime)lRowClave["FECHA"]).ToString("yyyyMMdd HH:mm:ss"));
                            }
                            else
                            {
                                lCobroPartida.FechaCargo = new DateTime (1900, 1, 1);
                            }
                            // A charge with no due date gets the year-9999 date and TienePlazos
                            // true, which places it after the dated charges in the sorted key
                            // order. A dated charge gets TienePlazos false.
                            if (lRowClave["FECHA_VENCIMIENTO"] != null && lRowClave["FECHA_VENCIMIENTO"] != System.DBNull.Value)
                            {
                                lCobroPartida.FechaVencimientoCargo = TmspOpcion.OpcStrToDateTime(((DateTime)lRowClave["FECHA_VENCIMIENTO"]).ToString("yyyyMMdd HH:mm:ss"));
                                lCobroPartida.TienePlazos = false;
                            }
                            else
                            {
                                lCobroPartida.FechaVencimientoCargo = new DateTime(9999, 12, 31);
                                lCobroPartida.TienePlazos = true;
                            }
                            Boolean lFechaDsctoPpagValida = true;
                            // The prompt-payment discount date counts as absent when it is NULL or
                            // when its default, culture-dependent text contains "1899", which any
                            // date in the year 1899 does. An absent discount date is stored as 1
                            // Jan 1900.
                            if (lRowClave["FECHA_DSCTO_PPAG"] == null || lRowClave["FECHA_DSCTO_PPAG"] == System.DBNull.Value)
                            {
                                lFechaDsctoPpagValida = false;
                            }
                            else if (lRowClave["FECHA_DSCTO_PPAG"].ToString().Contains("1899"))
                            {
                                lFechaDsctoPpagValida = false;
                            }
                            if (lFechaDsctoPpagValida)
                            {
                                lCobroPartida.FechaDsctoCargo = TmspOpcion.OpcStrToDateTime(((DateTime)lRowClave["FECHA_DSCTO_PPAG"]).ToString("yyyyMMdd HH:mm:ss"));
                            }
                            else
                            {
                                lCobroPartida.FechaDsctoCargo = new DateTime(1900, 1, 1);
                            }
                            lCobroPartida.Folio = lRowClave["FOLIO"].ToString();
                            lCobroPartida.PctjeDsctoPpagCargo = TmspOpcion.OpcStrToDecimal(lRowClave["PCTJE_DSCTO_PPAG"].ToString());
                            lCobroPartida.NombreConcepto = lRowClave["NOMBRE_CONCEPTO"].ToString();
                            lCobroPartida.SaldoCargo = TmspOpcion.OpcStrToDecimal(lRowClave["SALDO_CARGO"].ToString());
                            lCobroPartida.ImporteAcreditado = TmspOpcion.OpcStrToDecimal(lRowClave["IMPORTE_ACREDITADO"].ToString());
                            // The key is the due date as "yyyy/MM/dd", then Folio, then CargoId.
                            // The '/' in that format is replaced by the current culture's date
                            // separator. Because the date part comes first, SortedList orders by
                            // due date; for example, an undated charge with folio "F10" and id 77
                            // gets "9999/12/31F1077" and sorts last. SortedList.Add throws
                            // ArgumentException on a repeated key.
                            lAndGeneral.Add(lCobroPartida.FechaVencimientoCargo.ToString("yyyy/MM/dd") + lCobroPartida.Folio + lCobroPartida.CargoId.ToString(), lCobroPartida);
                        }
                    }
                }


                // The commit happens before ListaCargos is refilled, so the list changes only
                // after the read transaction has closed normally.
                FSesionBD.CommitTransaction(this);

                FBOCliente.ListaCargos.Clear();
                // Values come out in key order, so ListaCargos follows the SortedList key order
                // rather than the rows' own order.
                foreach (TmspBoCobroPartida lCobroPartida in lAndGeneral.Values)
                {
                    FBOCliente.ListaCargos.Add(lCobroPartida);
                }
                lAndGeneral.Clear();
            }
            catch (ApplicationException)
            {
                // The rollback is unconditional because this method always opens its own
                // transaction.
                FSesionBD.RollbackTransaction(this);

                throw;
            }


        }

        /// <summary>
        /// Same flow as the overload above, with two differences. The TmspBoCobro objects it
        /// creates are built with the ASesion name, and a discount date counts as absent only when
        /// it is NULL, without the "1899" text check. The queries still run on this persistor's
        /// FSesionBD, not on ASesion.
        /// </summary>
        public void RecuperarCargosPendientes(TmspBoCobro ACobro, string ASesion)
        {
            SortedList<string, TmspBoCobroPartida> lAndGeneral = new SortedList<string, TmspBoCobroPartida>();

            if (FBOCliente.EsClienteNuevo)
            {
                return;
            }

            if (ACobro == null)
            {
                // The default collection is created on the named session and dated at the end of
                // year 9999, as in the other overload.
                ACobro = new TmspBoCobro(ASesion) { Fecha = new DateTime(9999, 12, 31) };
            }

            try
            {
                FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                FSesionBD.StartTransaction(this);

                StringBuilder lQuery = new StringBuilder();
                lQuery.AppendLine("SELECT A.* ");
                lQuery.AppendLine("FROM CARGOS_POR_ACREDITAR_CC(@CLIENTE_ID, @COBRO_ID, @COBRADOR_ID, @FECHA_COBRO) A ");
                lQuery.AppendLine("ORDER BY A.FECHA_VENCIMIENTO ");
                FSesionBD.SetQuery(lQuery.ToString());
                FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);
                FSesionBD.SetQueryParam("COBRO_ID", ACobro.Id);
                FSesionBD.SetQueryParamAsId("COBRADOR_ID", FBOCliente.CobradorId);
                FSesionBD.SetQueryParam("FECHA_COBRO", ACobro.Fecha.Date);
                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                FBOCliente.ListaCargos.Clear();
                if (lTabla != null && lTabla.Rows.Count > 0)
                {
                    foreach (DataRow lRowClave in lTabla.Rows)
                    {
                        int lDoctoCCAcrId = TmspOpcion.OpcStrToInt(lRowClave["DOCTO_CC_ACR_ID"].ToString());
                        if (TmspOpcion.OpcStrToDecimal(lRowClave["SALDO_CARGO"].ToString()) != 0)
                        {
                            // Each partida here gets a TmspBoCobro built on the named session.
                            TmspBoCobroPartida lCobroPartida = new TmspBoCobroPartida(new TmspBoCobro(ASesion)) { CargoId = TmspOpcion.OpcStrToInt(lRowClave["DOCTO_CC_ACR_ID"].ToString()) };
                            if (lRowClave["FECHA"] != null && lRowClave["FECHA"] != System.DBNull.Value)
                            {
                                lCobroPartida.FechaCargo = TmspOpcion.OpcStrToDateTime(((DateTime)lRowClave["FECHA"]).ToString("yyyyMMdd HH:mm:ss"));
                            }
                            else
                            {
                                lCobroPartida.FechaCargo = new DateTime(1900, 1, 1);
                            }
                            if (lRowClave["FECHA_VENCIMIENTO"] != null && lRowClave["FECHA_VENCIMIENTO"] != System.DBNull.Value)
                            {
                                lCobroPartida.FechaVencimientoCargo = TmspOpcion.OpcStrToDateTime(((DateTime)lRowClave["FECHA_VENCIMIENTO"]).ToString("yyyyMMdd HH:mm:ss"));
                                lCobroPartida.TienePlazos = false;
                            }
                            else
                            {
                                lCobroPartida.FechaVencimientoCargo = new DateTime(9999, 12, 31);
                                lCobroPartida.TienePlazos = true;
                            }
                            // Any non-NULL discount date is kept, including dates in 1899, which
                            // the other overload treats as absent.
                            if (lRowClave["FECHA_DSCTO_PPAG"] != null && lRowClave["FECHA_DSCTO_PPAG"] != System.DBNull.Value)
                            {
                                lCobroPartida.FechaDsctoCargo = TmspOpcion.OpcStrToDateTime(((DateTime)lRowClave["FECHA_DSCTO_PPAG"]).ToString("yyyyMMdd HH:mm:ss"));
                            }
                            else
                            {
                                lCobroPartida.FechaDsctoCargo = new DateTime(1900, 1, 1);
                            }
                            lCobroPartida.Folio = lRowClave["FOLIO"].ToString();
                            lCobroPartida.PctjeDsctoPpagCargo = TmspOpcion.OpcStrToDecimal(lRowClave["PCTJE_DSCTO_PPAG"].ToString());
                            lCobroPartida.NombreConcepto = lRowClave["NOMBRE_CONCEPTO"].ToString();
                            lCobroPartida.SaldoCargo = TmspOpcion.OpcStrToDecimal(lRowClave["SALDO_CARGO"].ToString());
                            lCobroPartida.ImporteAcreditado = TmspOpcion.OpcStrToDecimal(lRowClave["IMPORTE_ACREDITADO"].ToString());
                            lAndGeneral.Add(lCobroPartida.FechaVencimientoCargo.ToString("yyyy/MM/dd") + lCobroPartida.Folio + lCobroPartida.CargoId.ToString(), lCobroPartida);
                        }
                    }
                }

                FSesionBD.CommitTransaction(this);

                FBOCliente.ListaCargos.Clear();
                foreach (TmspBoCobroPartida lCobroPartida in lAndGeneral.Values)
                {
                    FBOCliente.ListaCargos.Add(lCobroPartida);
                }
                lAndGeneral.Clear();
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);

                throw;
            }
        }

        /// <summary>
        /// Fills FBOCliente.ListaPlazos with the due-date balances that VENCIMIENTOS_CLIENTE
        /// returns from ACobro's date up to the function's fixed end bound, keyed by due date and
        /// charge id. Like the charge loaders, it always runs its own transaction, but it has no
        /// new-client check.
        /// </summary>
        public void RecuperarVencimientosCliente(TmspBoCobro ACobro)
        {
            if (ACobro == null)
            {
                // With no collection given, the start date is the end of year 9999, which matches
                // the fixed end bound in the SQL.
                ACobro = new TmspBoCobro { Fecha = new DateTime(9999, 12, 31) };
            }

            // The list is cleared before the try, so a failed query leaves it empty rather than
            // holding the previous result.
            FBOCliente.ListaPlazos.Clear();
            try
            {
                FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                FSesionBD.StartTransaction(this);

                StringBuilder lQuery = new StringBuilder();
                lQuery.AppendLine("SELECT A.* ");
                // The end bound and the 'S' flag are literals in the SQL. Only the client, the
                // start date and the collection id are bound.
                lQuery.AppendLine("FROM VENCIMIENTOS_CLIENTE (@CLIENTE_ID, @FECHA_CARGOS, '12/31/9999',");
                lQuery.AppendLine("@COBRO_ID, 'S') A ");
                FSesionBD.SetQuery(lQuery.ToString());
                FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);
                FSesionBD.SetQueryParam("COBRO_ID", ACobro.Id);
                FSesionBD.SetQueryParam("FECHA_CARGOS", ACobro.Fecha.Date);
                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                if (lTabla != null && lTabla.Rows.Count > 0)
                {
                    foreach (DataRow lRowClave in lTabla.Rows)
                    {
                        // FECHA_VENCIMIENTO is cast directly to DateTime, so every returned row
                        // must have one. A NULL throws InvalidCastException.
                        TmspPlazoSaldo lPlazoSaldo = new TmspPlazoSaldo
                        {
                            CargoId = TmspOpcion.OpcStrToInt(lRowClave["DOCTO_CC_ID"].ToString()),
                            FechaVencimiento = (DateTime)lRowClave["FECHA_VENCIMIENTO"],
                            Saldo = TmspOpcion.OpcStrToDecimal(lRowClave["SALDO_VENCIMIENTO"].ToString())
                        };

                        // The key is the due date as "yyyy/MM/dd" followed by CargoId, so charge
                        // 77 due at the end of year 9999 is keyed "9999/12/31" plus "77".
                        FBOCliente.ListaPlazos.Add(lPlazoSaldo.FechaVencimiento.ToString("yyyy/MM/dd") + lPlazoSaldo.CargoId.ToString(), lPlazoSaldo);
                    }
                }

                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {
                // The rollback is unconditional because this method always opens its own
                // transaction. Any plazos added before the failure stay in ListaPlazos.
                FSesionBD.RollbackTransaction(this);

                throw;
            }
        }

        /// <summary>
        /// Same as the overload above, except that a missing ACobro is created on the named
        /// session. The query itself still runs on FSesionBD.
        /// </summary>
        public void RecuperarVencimientosCliente(TmspBoCobro ACobro, string ASesion)
        {
            if (ACobro == null)
            {
                ACobro = new TmspBoCobro(ASesion) { Fecha = new DateTime(9999, 12, 31) };
            }

            FBOCliente.ListaPlazos.Clear();
            try
            {
                FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                FSesionBD.StartTransaction(this);

                StringBuilder lQuery = new StringBuilder();
                lQuery.AppendLine("SELECT A.* ");
                lQuery.AppendLine("FROM VENCIMIENTOS_CLIENTE (@CLIENTE_ID, @FECHA_CARGOS, '12/31/9999',");
                lQuery.AppendLine("@COBRO_ID, 'S') A ");
                FSesionBD.SetQuery(lQuery.ToString());
                FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);
                FSesionBD.SetQueryParam("COBRO_ID", ACobro.Id);
                FSesionBD.SetQueryParam("FECHA_CARGOS", ACobro.Fecha.Date);
                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                if (lTabla != null && lTabla.Rows.Count > 0)
                {
                    foreach (DataRow lRowClave in lTabla.Rows)
                    {
                        TmspPlazoSaldo lPlazoSaldo = new TmspPlazoSaldo
                        {
                            CargoId = TmspOpcion.OpcStrToInt(lRowClave["DOCTO_CC_ID"].ToString()),
                            FechaVencimiento = (DateTime)lRowClave["FECHA_VENCIMIENTO"],
                            Saldo = TmspOpcion.OpcStrToDecimal(lRowClave["SALDO_VENCIMIENTO"].ToString())
                        };

                        FBOCliente.ListaPlazos.Add(lPlazoSaldo.FechaVencimiento.ToString("yyyy/MM/dd") + lPlazoSaldo.CargoId.ToString(), lPlazoSaldo);
                    }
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
        /// Guarda los datos del sobjetos TBOCliente en la Base de Datos.
        /// </summary>
        public override void Guardar()
        {
            // Validation runs before any transaction is opened, so invalid data fails without
            // touching the database. Then the client row is inserted when Id is 0 or updated
            // otherwise, and each address in FBOCliente.Direcciones goes through
            // GuardarDireccionCliente. A local transaction is used only when TranUnica returns
            // false.
            FBOCliente.ValidarDatos();


            Boolean lTranLocal = !FSesionBD.TranUnica();

            try
            {
                if (lTranLocal)
                {
                    FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                    FSesionBD.StartTransaction(this);
                }

                StringBuilder lAndGeneral = new StringBuilder();
                if (FBOCliente.Id == 0)
                {
                    //Generar Id
                    this.GenerarClienteId();

                    // GenerarClienteId has already written the new generator value into
                    // FBOCliente.Id, which is bound as CLIENTE_ID here. That value stays on the
                    // object even if this INSERT is rolled back, and the Firebird generator does
                    // not give the number back either.
                    lAndGeneral.AppendLine("INSERT INTO CLIENTES (CLIENTE_ID, NOMBRE, ");
                    lAndGeneral.AppendLine("COBRAR_IMPUESTOS, RETIENE_IMPUESTOS, SUJETO_IEPS, ");
                    lAndGeneral.AppendLine("GENERAR_INTERESES, EMITIR_EDOCTA, LIMITE_CREDITO, ");
                    lAndGeneral.AppendLine("MONEDA_ID, COND_PAGO_ID, RECEPTOR_CFD, NOTAS, ");
                    lAndGeneral.AppendLine("ZONA_CLIENTE_ID, VENDEDOR_ID) ");
                    lAndGeneral.AppendLine("VALUES (@CLIENTE_ID, @NOMBRE, ");
                    // Only the name, payment condition, notes, zone and seller come from the
                    // object. The tax flags, interest and statement flags, the 0.00 credit limit,
                    // currency id 1 and receptor 'GENERICO' are fixed literals for every new
                    // client.
                    lAndGeneral.AppendLine("'S', 'N', 'N', ");
                    lAndGeneral.AppendLine("'S', 'S', 0.00, ");
                    lAndGeneral.AppendLine("1, @COND_PAGO_ID, 'GENERICO', @NOTAS, ");
                    lAndGeneral.AppendLine("@ZONA_CLIENTE_ID, @VENDEDOR_ID) ");
                    FSesionBD.SetQuery(lAndGeneral.ToString());
                    FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);
                    FSesionBD.SetQueryParam("NOMBRE", FBOCliente.Nombre);
                    FSesionBD.SetQueryParamAsId("COND_PAGO_ID", FBOCliente.CondPagoId);
                    FSesionBD.SetQueryParam("NOTAS", FBOCliente.Notas);
                    // A zone or seller id of 0 is stored as NULL rather than as a reference to id
                    // 0.
                    if (FBOCliente.ZonaId == 0)
                    {
                        FSesionBD.SetQueryParamToNull("ZONA_CLIENTE_ID");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("ZONA_CLIENTE_ID", FBOCliente.ZonaId);
                    }
                    if (FBOCliente.VendedorId == 0)
                    {
                        FSesionBD.SetQueryParamToNull("VENDEDOR_ID");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("VENDEDOR_ID", FBOCliente.VendedorId);
                    }
                    FSesionBD.EjecutarQueryUpdate();
                }
                else
                {
                    // Updating an existing client writes only NOMBRE, NOTAS and the modification
                    // timestamp. All other columns keep their stored values.
                    lAndGeneral.AppendLine("UPDATE CLIENTES SET NOMBRE = @NOMBRE, NOTAS = @NOTAS, FECHA_HORA_ULT_MODIF = @FECHA_HORA_ULT_MODIF ");
                    lAndGeneral.AppendLine("WHERE  CLIENTE_ID = @CLIENTE_ID ");
                    FSesionBD.SetQuery(lAndGeneral.ToString());
                    FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);
                    FSesionBD.SetQueryParam("NOTAS", FBOCliente.Notas);
                    FSesionBD.SetQueryParam("NOMBRE", FBOCliente.Nombre);

                    // DateTime.Now is the local clock of the machine running this code, not the
                    // database server's clock.
                    DateTime lFechaHora = DateTime.Now;
                    FSesionBD.SetQueryParam("FECHA_HORA_ULT_MODIF", lFechaHora);

                    FSesionBD.EjecutarQueryUpdate();
                }

                // Addresses are saved after the client row so that inserted addresses carry the Id
                // assigned above.
                foreach (TmspDireccionCliente lDireccionCliente in FBOCliente.Direcciones)
                {
                    this.GuardarDireccionCliente(lDireccionCliente);
                }

                if (lTranLocal)
                {
                    FSesionBD.CommitTransaction(this);
                }
            }
            catch (ApplicationException)
            {
                if (lTranLocal)
                {
                    FSesionBD.RollbackTransaction(this);
                }

                throw;
            }
        }

        /// <summary>
        /// Inserts the address when DirCliId is 0 and updates it when it has an id and Modificado
        /// is true. Otherwise it writes nothing. The insert path turns empty strings and zero ids
        /// into NULL, while the update path binds values as they are. Transactions follow the
        /// TranUnica rule.
        /// </summary>
        private void GuardarDireccionCliente(TmspDireccionCliente ADireccionCliente)
        {
            Boolean lTranLocal = !FSesionBD.TranUnica();

            try
            {
                if (lTranLocal)
                {
                    FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                    FSesionBD.StartTransaction(this);
                }

                StringBuilder lAndGeneral = new StringBuilder();
                if (ADireccionCliente.DirCliId == 0)
                {
                    // GenerarDireccionId writes a new id taken from the same ID_CATALOGOS
                    // generator the clients use, so client ids and address ids come from one
                    // sequence.
                    this.GenerarDireccionId(ADireccionCliente);

                    lAndGeneral.AppendLine("INSERT INTO DIRS_CLIENTES (DIR_CLI_ID, CLIENTE_ID, CALLE, ");
                    lAndGeneral.AppendLine("NOMBRE_CALLE, NUM_EXTERIOR, NUM_INTERIOR, COLONIA, ");
                    lAndGeneral.AppendLine("POBLACION, REFERENCIA, CIUDAD_ID, ESTADO_ID, PAIS_ID, USAR_PARA_ENVIOS, ");
                    lAndGeneral.AppendLine("TELEFONO1, EMAIL, RFC_CURP, ES_DIR_PPAL, CODIGO_POSTAL, NOMBRE_CONSIG) ");
                    lAndGeneral.AppendLine("VALUES (@DIR_CLI_ID, @CLIENTE_ID, @CALLE, ");
                    lAndGeneral.AppendLine("@NOMBRE_CALLE, @NUM_EXTERIOR, @NUM_INTERIOR, @COLONIA, ");
                    lAndGeneral.AppendLine("@POBLACION, @REFERENCIA, @CIUDAD_ID, @ESTADO_ID, @PAIS_ID, @USAR_PARA_ENVIOS, ");
                    lAndGeneral.AppendLine("@TELEFONO1, @EMAIL, @RFC_CURP, @ES_DIR_PPAL, @CODIGO_POSTAL, @NOMBRE_CONSIG) ");
                    FSesionBD.SetQuery(lAndGeneral.ToString());
                    FSesionBD.SetQueryParamAsId("DIR_CLI_ID", ADireccionCliente.DirCliId);
                    FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);
                    // CALLE is filled from DireccionRentas only on the principal address and only
                    // when that value is not empty; every other address stores NULL.
                    // RecuperarDireccionesCliente later reads CALLE back as the first part of
                    // DireccionImp.
                    if (ADireccionCliente.EsDireccionPrincipal)
                    {
                        if (string.IsNullOrEmpty(ADireccionCliente.DireccionRentas))
                        {
                            FSesionBD.SetQueryParamToNull("CALLE");
                        }
                        else
                        {
                            FSesionBD.SetQueryParam("CALLE", ADireccionCliente.DireccionRentas);
                        }
                    }
                    else
                    {
                        FSesionBD.SetQueryParamToNull("CALLE");
                    }
                    // Each optional text column is bound as NULL when the property is null or
                    // empty, so this insert stores NULL rather than an empty string for these
                    // fields.
                    if (string.IsNullOrEmpty(ADireccionCliente.NombreCalle))
                    {
                        FSesionBD.SetQueryParamToNull("NOMBRE_CALLE");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("NOMBRE_CALLE", ADireccionCliente.NombreCalle);
                    }
                    if (string.IsNullOrEmpty(ADireccionCliente.NoExterior))
                    {
                        FSesionBD.SetQueryParamToNull("NUM_EXTERIOR");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("NUM_EXTERIOR", ADireccionCliente.NoExterior);
                    }
                    if (string.IsNullOrEmpty(ADireccionCliente.NoInterior))
                    {
                        FSesionBD.SetQueryParamToNull("NUM_INTERIOR");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("NUM_INTERIOR", ADireccionCliente.NoInterior);
                    }
                    if (string.IsNullOrEmpty(ADireccionCliente.Colonia))
                    {
                        FSesionBD.SetQueryParamToNull("COLONIA");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("COLONIA", ADireccionCliente.Colonia);
                    }
                    if (string.IsNullOrEmpty(ADireccionCliente.Poblacion))
                    {
                        FSesionBD.SetQueryParamToNull("POBLACION");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("POBLACION", ADireccionCliente.Poblacion);
                    }
                    if (string.IsNullOrEmpty(ADireccionCliente.Referencia))
                    {
                        FSesionBD.SetQueryParamToNull("REFERENCIA");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("REFERENCIA", ADireccionCliente.Referencia);
                    }
                    // Catalog ids of 0 are stored as NULL. Non-zero ids are bound through
                    // SetQueryParamAsId.
                    if (ADireccionCliente.MunicipioId == 0)
                    {
                        FSesionBD.SetQueryParamToNull("CIUDAD_ID");
                    }
                    else
                    {
                        FSesionBD.SetQueryParamAsId("CIUDAD_ID", ADireccionCliente.MunicipioId);
                    }
                    if (ADireccionCliente.EstadoId == 0)
                    {
                        FSesionBD.SetQueryParamToNull("ESTADO_ID");
                    }
                    else
                    {
                        FSesionBD.SetQueryParamAsId("ESTADO_ID", ADireccionCliente.EstadoId);
                    }
                    if (ADireccionCliente.PaisId == 0)
                    {
                        FSesionBD.SetQueryParamToNull("PAIS_ID");
                    }
                    else
                    {
                        FSesionBD.SetQueryParamAsId("PAIS_ID", ADireccionCliente.PaisId);
                    }
                    if (string.IsNullOrEmpty(ADireccionCliente.Telefono))
                    {
                        FSesionBD.SetQueryParamToNull("TELEFONO1");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("TELEFONO1", ADireccionCliente.Telefono);
                    }
                    if (string.IsNullOrEmpty(ADireccionCliente.NombreConsignatario))
                    {
                        FSesionBD.SetQueryParamToNull("NOMBRE_CONSIG");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("NOMBRE_CONSIG", ADireccionCliente.NombreConsignatario);
                    }
                    // USAR_PARA_ENVIOS is 'N' when the consignee name contains "PUBLICO EN
                    // GENERAL", using String.Contains, which is case-sensitive and ordinal.
                    // Otherwise it is 'S'.
                    if (!string.IsNullOrEmpty(ADireccionCliente.NombreConsignatario) && ADireccionCliente.NombreConsignatario.Contains("PUBLICO EN GENERAL"))
                    {
                        FSesionBD.SetQueryParam("USAR_PARA_ENVIOS", "N");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("USAR_PARA_ENVIOS", "S");
                    }

                    // ES_DIR_PPAL is stored as 'S' or 'N', the two values
                    // RecuperarDireccionesCliente maps back to the flag.
                    if (ADireccionCliente.EsDireccionPrincipal == true)
                    {
                        FSesionBD.SetQueryParam("ES_DIR_PPAL", "S");
                    }
                    else
                    {
                        FSesionBD.SetQueryParam("ES_DIR_PPAL", "N");
                    }

                    // Emails are joined with "; " and no trailing separator, so uno, dos and tres
                    // become "uno; dos; tres". The reader splits on ';' and trims, so the list
                    // round-trips. An empty list binds an empty string, not NULL.
                    String lEmails = String.Empty;
                    for (Int32 lind = 0; lind < ADireccionCliente.Email.Count; lind++)
                    {
                        lEmails += ADireccionCliente.Email[lind];
                        if (lind < ADireccionCliente.Email.Count - 1)
                        {
                            lEmails += "; ";
                        }
                    }

                    FSesionBD.SetQueryParam("EMAIL", lEmails);
                    // RFC_CURP and CODIGO_POSTAL are bound as they are, without the empty-to-NULL
                    // rule used for the other text columns.
                    FSesionBD.SetQueryParam("RFC_CURP", ADireccionCliente.RFCCurp);
                    FSesionBD.SetQueryParam("CODIGO_POSTAL", ADireccionCliente.CodigoPostal);

                    FSesionBD.EjecutarQueryUpdate();
                }
                else if (ADireccionCliente.Modificado)
                {
                    // This update is reached only when the address already has an id and
                    // Modificado is set. It rewrites the location, phone, email and RFC columns
                    // but leaves ES_DIR_PPAL, NOMBRE_CONSIG and USAR_PARA_ENVIOS as stored. It
                    // matches on both CLIENTE_ID and DIR_CLI_ID, so an address id that belongs to
                    // another client updates no row.
                    lAndGeneral.AppendLine("UPDATE DIRS_CLIENTES SET CALLE = @CALLE, ");
                    lAndGeneral.AppendLine("NOMBRE_CALLE = @NOMBRE_CALLE, NUM_EXTERIOR = @NUM_EXTERIOR, ");
                    lAndGeneral.AppendLine("NUM_INTERIOR = @NUM_INTERIOR, COLONIA = @COLONIA, POBLACION = @POBLACION, ");
                    lAndGeneral.AppendLine("REFERENCIA = @REFERENCIA, CIUDAD_ID = @CIUDAD_ID, ");
                    lAndGeneral.AppendLine("ESTADO_ID = @ESTADO_ID, PAIS_ID = @PAIS_ID, CODIGO_POSTAL = @CODIGO_POSTAL, ");
                    lAndGeneral.AppendLine("TELEFONO1 = @TELEFONO1, EMAIL = @EMAIL, RFC_CURP = @RFC_CURP ");
                    lAndGeneral.AppendLine("WHERE  CLIENTE_ID = @CLIENTE_ID");
                    lAndGeneral.AppendLine("AND  DIR_CLI_ID = @DIR_CLI_ID");
                    FSesionBD.SetQuery(lAndGeneral.ToString());
                    FSesionBD.SetQueryParamAsId("CLIENTE_ID", FBOCliente.Id);
                    // On the principal address, CALLE takes DireccionRentas even when it is empty,
                    // unlike the insert path. Other addresses set it to NULL.
                    if (ADireccionCliente.EsDireccionPrincipal)
                    {
                        FSesionBD.SetQueryParam("CALLE", ADireccionCliente.DireccionRentas);
                    }
                    else
                    {
                        FSesionBD.SetQueryParamToNull("CALLE");
                    }
                    FSesionBD.SetQueryParamAsId("DIR_CLI_ID", ADireccionCliente.DirCliId);
                    // Text and id values are bound directly, so empty strings are written as empty
                    // strings and zero ids are passed to SetQueryParamAsId unchanged.
                    FSesionBD.SetQueryParam("NOMBRE_CALLE", ADireccionCliente.NombreCalle);
                    FSesionBD.SetQueryParam("NUM_EXTERIOR", ADireccionCliente.NoExterior);
                    FSesionBD.SetQueryParam("NUM_INTERIOR", ADireccionCliente.NoInterior);
                    FSesionBD.SetQueryParam("COLONIA", ADireccionCliente.Colonia);
                    FSesionBD.SetQueryParam("POBLACION", ADireccionCliente.Poblacion);
                    FSesionBD.SetQueryParam("REFERENCIA", ADireccionCliente.Referencia);
                    FSesionBD.SetQueryParamAsId("CIUDAD_ID", ADireccionCliente.MunicipioId);
                    FSesionBD.SetQueryParamAsId("ESTADO_ID", ADireccionCliente.EstadoId);
                    FSesionBD.SetQueryParamAsId("PAIS_ID", ADireccionCliente.PaisId);
                    FSesionBD.SetQueryParam("CODIGO_POSTAL", ADireccionCliente.CodigoPostal);
                    FSesionBD.SetQueryParam("TELEFONO1", ADireccionCliente.Telefono);

                    // Emails are joined with the same "; " separator as on insert.
                    string lEmails = string.Empty;
                    for (int lind = 0; lind < ADireccionCliente.Email.Count; lind++)
                    {
                        lEmails += ADireccionCliente.Email[lind];
                        if (lind < ADireccionCliente.Email.Count - 1)
                        {
                            lEmails += "; ";
                        }
                    }

                    FSesionBD.SetQueryParam("EMAIL", lEmails);
                    FSesionBD.SetQueryParam("RFC_CURP", ADireccionCliente.RFCCurp);

                    FSesionBD.EjecutarQueryUpdate();
                }

                if (lTranLocal)
                {
                    FSesionBD.CommitTransaction(this);
                }
            }
            catch (ApplicationException)
            {
                if (lTranLocal)
                {
                    FSesionBD.RollbackTransaction(this);
                }

                throw;
            }
        }

        /// <summary>
        /// Este método genera un id nuevo para el cliente.
        /// </summary>
        private void GenerarClienteId()
        {
            // Reads the next value of the ID_CATALOGOS generator. GEN_ID with step 1 increments
            // the generator and returns the new value, and RDB$DATABASE is Firebird's one-row
            // system table, so one row comes back. The value goes into FBOCliente.Id; if no row
            // were returned, Id would keep its previous value.
            Boolean lTranLocal = !FSesionBD.TranUnica();

            try
            {
                if (lTranLocal)
                {
                    FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                    FSesionBD.StartTransaction(this);
                }

                StringBuilder lAndGeneral = new StringBuilder();

                lAndGeneral.AppendLine("SELECT GEN_ID(ID_CATALOGOS, 1) AS CLIENTE_ID ");
                lAndGeneral.AppendLine("FROM RDB$DATABASE ");
                FSesionBD.SetQuery(lAndGeneral.ToString());
                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                if (lTabla != null && lTabla.Rows.Count > 0)
                {
                    FBOCliente.Id = Convert.ToInt32(lTabla.Rows[0]["CLIENTE_ID"]);
                }

                if (lTranLocal)
                {
                    FSesionBD.CommitTransaction(this);
                }
            }
            catch (ApplicationException)
            {
                if (lTranLocal)
                {
                    FSesionBD.RollbackTransaction(this);
                }

                throw;
            }
        }

        /// <summary>
        /// Performs the same generator read as GenerarClienteId, but stores the value in the
        /// address's DirCliId. Both methods draw from ID_CATALOGOS, so each call advances the
        /// shared sequence by one whether or not the surrounding save later commits.
        /// </summary>
        private void GenerarDireccionId(TmspDireccionCliente ADireccionCliente)
        {
            Boolean lTranLocal = !FSesionBD.TranUnica();

            try
            {
                if (lTranLocal)
                {
                    FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                    FSesionBD.StartTransaction(this);
                }

                StringBuilder lAndGeneral = new StringBuilder();

                lAndGeneral.AppendLine("SELECT GEN_ID(ID_CATALOGOS, 1) AS DIR_CLI_ID ");
                lAndGeneral.AppendLine("FROM RDB$DATABASE ");
                FSesionBD.SetQuery(lAndGeneral.ToString());
                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                if (lTabla != null && lTabla.Rows.Count > 0)
                {
                    ADireccionCliente.DirCliId = Convert.ToInt32(lTabla.Rows[0]["DIR_CLI_ID"]);
                }

                if (lTranLocal)
                {
                    FSesionBD.CommitTransaction(this);
                }
            }
            catch (ApplicationException)
            {
                if (lTranLocal)
                {
                    FSesionBD.RollbackTransaction(this);
                }

                throw;
            }
        }

        /// <summary>
        /// Método que busca si existe el nombre del Cliente.
        /// </summary>
        public bool ExisteClienteNombre()
        {
            // Counts CLIENTES rows whose NOMBRE equals this client's name under the database's
            // comparison rules and whose id differs from FBOCliente.Id, so the client's own stored
            // row is not counted. For a new client with Id 0, every client with the same name
            // counts. The method always opens and closes its own ReadUncommitted transaction.
            Int32 lCuenta = 0;
            try
            {
                FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                FSesionBD.StartTransaction(this);

                StringBuilder lAndGeneral = new StringBuilder();
                lAndGeneral.AppendLine("SELECT COUNT(*) AS COUNTNOMBRE ");
                lAndGeneral.AppendLine("FROM CLIENTES ");
                lAndGeneral.AppendLine("WHERE NOMBRE = @NOMBRE ");
                lAndGeneral.AppendLine("AND CLIENTE_ID <> @CLIENTE_ID ");
                FSesionBD.SetQuery(lAndGeneral.ToString());
                FSesionBD.SetQueryParam("NOMBRE", FBOCliente.Nombre);
                FSesionBD.SetQueryParam("CLIENTE_ID", FBOCliente.Id);

                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                if (lTabla != null && lTabla.Rows.Count > 0)
                {
                    lCuenta = Convert.ToInt32(lTabla.Rows[0]["COUNTNOMBRE"]);
                }

                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);

                throw;
            }

            // COUNT(*) without GROUP BY returns exactly one row, so lCuenta stays 0 only when no
            // other client has the name.
            return (lCuenta > 0);
        }

        /// <summary>
        /// Returns true when any DIRS_CLIENTES row of another client carries the RFC_CURP of this
        /// client's principal address. ObtenerDireccionPrincipal must return an address whose
        /// RFCCurp is not null, because RFCCurp.ToString is called before binding. Address rows are
        /// counted, so one other client with two matching addresses gives 2, which still yields
        /// true.
        /// </summary>
        public bool ExisteClienteRfc()
        {
            Int32 lCuenta = 0;
            try
            {
                FSesionBD.SetTransactionType(TmspTransactionType.ReadUncommitted);
                FSesionBD.StartTransaction(this);

                StringBuilder lAndGeneral = new StringBuilder();
                lAndGeneral.AppendLine("SELECT COUNT(*) AS COUNTRFC ");
                lAndGeneral.AppendLine("FROM DIRS_CLIENTES ");
                lAndGeneral.AppendLine("WHERE RFC_CURP = @RFC ");
                lAndGeneral.AppendLine("AND CLIENTE_ID <> @CLIENTE_ID ");
                FSesionBD.SetQuery(lAndGeneral.ToString());
                FSesionBD.SetQueryParam("RFC", FBOCliente.ObtenerDireccionPrincipal().RFCCurp.ToString());
                FSesionBD.SetQueryParam("CLIENTE_ID", FBOCliente.Id);

                DataTable lTabla = FSesionBD.EjecutarQueryVista();

                if (lTabla != null && lTabla.Rows.Count > 0)
                {
                    lCuenta = Convert.ToInt32(lTabla.Rows[0]["COUNTRFC"]);
                }

                FSesionBD.CommitTransaction(this);
            }
            catch (ApplicationException)
            {
                FSesionBD.RollbackTransaction(this);

                throw;
            }

            return (lCuenta > 0);
        }
    }
}
