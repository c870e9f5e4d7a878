/*
 * Keeps a sales order in memory: its header data, its line items, an optional pair of taxes where
 * one replaces the other, and a currency. The class drives saving, deleting, validating, totalling
 * and printing a plain-text ticket. Construction sets a TmspPersistorPedido and creates the
 * embedded client, currency and tax objects. It then resets every field through Inicializar, which
 * also loads per-user defaults for the replaced tax and the replacing tax. Guardar runs a
 * duplicate check, reloads the embedded objects, computes totals only when TotalesCalculados is
 * false, validates, and then persists; setters that affect totals clear that flag. GuardarEstado
 * copies the current values into a second instance so RecuperarEstado can write them back later.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BrilalinComun;
using BrilalinComun.TmspCommon;
using ObdeBex;
using DorreRel;

namespace LanraDor
{
    /// <summary>
    /// Implements ImspDoctoVe, so code written against that interface can handle an order. The
    /// interface's EsModificado is implemented explicitly at the end of the class and forwards to
    /// the base flag, so both views read and write the same value.
    /// </summary>
    public class TmspBoPedido : TmspObjetoDeNegocio, ImspDoctoVe
    {
        /// <summary>
        /// Rule-violation codes passed to TmspExceptionReglaNegocio as CodigoError. RedactarError's
        /// switch turns each code into a Spanish message. Code 11 has no case there, so the text it
        /// was built with in ValidarLimiteCredito is left in place. If you add a code, add its case
        /// in RedactarError too, or the user gets no specific message for it.
        /// </summary>
        private const int PedidoFechaNoIndicada = 0;
        private const int PedidoClienteNoIndicado = 1;
        private const int PedidoImpuestoReemplazadoNoIndicado = 2;
        private const int PedidoImpuestoNuevoNoIndicado = 3;
        private const int PedidoReemplazadoDebeSerTipoImpuesto = 4;
        private const int PedidoNuevoDebeSerTipoImpuesto = 5;
        private const int PedidoTasaImpuestoReemplazadoIgualQueNueva = 6;
        private const int PedidoMonedaNoIndicada = 7;
        private const int PedidoTipoCambioNoDisponible = 8;
        private const int PedidoListaPartidasNoIndicadas = 9;
        private const int PedidoImporteNetoNegativo = 10;
        private const int PedidoImporteExcedeLimiteCredito = 11;
        private const int PedidoFechaFueraDelPeriodoVentaZennerex = 12;
        private const int PedidoEnviadoNoEliminable = 1000;
        private const int PedidoPorSurtirNoSeEliminan = 1001;

        /// <summary>
        /// Public and set to 1 by TmspBoPedidoInterno. AddPartida changes neither this field nor
        /// the Posicion of the line it adds, so callers handle line numbering themselves.
        /// </summary>
        public int FPosicionPartida;

        /// <summary>
        /// Snapshot filled by GuardarEstado and read back by RecuperarEstado. Null means there is
        /// no snapshot, and RecuperarEstado then does nothing; InicializarEstado sets it back to
        /// null.
        /// </summary>
        private TmspBoPedido FEstadoPedido;
        private DateTime FFecha;
        private decimal FTipoCambio;
        private List<ImspPartidaVe> FListaPartidas;
        private TmspBoImpuesto FImpuestoSustituido;
        private TmspBoImpuesto FImpuestoSustituto;
        private TmspBoMoneda FMoneda;
        private string FDescripcion;
        private string FOrdenCompra;
        private string FEstatus;
        private string FFolio;
        private bool FEnviadoPorCorreo;
        private DateTime FFechaHoraEnvio;
        private List<string> FCorreoEnvio;

        public TmspBoCliente Cliente { get; set; }
        /// <summary>
        /// The setter acts only on a real change. It neither refetches TipoCambio nor clears
        /// TotalesCalculados. Only the Moneda setter reads the exchange rate, and it reads it for
        /// FFecha as it stands at that moment. So when both change, set Fecha before Moneda if the
        /// rate should follow the new date.
        /// </summary>
        public DateTime Fecha
        {
            get { return FFecha; }
            set
            {
                if (value != FFecha)
                {
                    FFecha = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("Fecha");
                }
            }
        }
        public DateTime FechaEntrega { get; set; }
        public decimal TipoCambio
        {
            get { return FTipoCambio; }
            set
            {
                if (value != FTipoCambio)
                {
                    FTipoCambio = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("TipoCambio");
                }
            }
        }
        /// <summary>
        /// Unlike the other setters, this one has no equality check: any assignment, even of the
        /// same list, marks the order modified and raises a notification. It does not clear
        /// TotalesCalculados, whereas AddPartida and RemovePartida do.
        /// </summary>
        public List<ImspPartidaVe> ListaPartidas
        {
            get
            {
                return this.FListaPartidas;
            }
            set
            {
                this.FListaPartidas = value;
                this.EsModificado = true;
                FirePropertyChangedNotification("ListaPartidas");
            }
        }
        /// <summary>
        /// The assignment happens when the current value is null, the new value is null, or the Ids
        /// differ. Assigning another object with the same Id is therefore ignored and the old
        /// instance is kept. Any accepted change clears TotalesCalculados, because replacing a tax
        /// changes the tax totals.
        /// </summary>
        public TmspBoImpuesto ImpuestoSustituido
        {
            get
            {
                return FImpuestoSustituido;
            }
            set
            {
                if (FImpuestoSustituido == null || value == null || value.Id != FImpuestoSustituido.Id)
                {
                    FImpuestoSustituido = value;
                    EsModificado = true;
                    this.TotalesCalculados = false;
                    FirePropertyChangedNotification("ImpuestoSustituido");
                }
            }
        }
        /// <summary>
        /// Same rule as ImpuestoSustituido: a different instance with an equal Id is ignored, and
        /// any accepted change clears TotalesCalculados.
        /// </summary>
        public TmspBoImpuesto ImpuestoSustituto
        {
            get
            {
                return FImpuestoSustituto;
            }
            set
            {
                if (FImpuestoSustituto == null || value == null || value.Id != FImpuestoSustituto.Id)
                {
                    FImpuestoSustituto = value;
                    EsModificado = true;
                    this.TotalesCalculados = false;
                    FirePropertyChangedNotification("ImpuestoSustituto");
                }
            }
        }
        /// <summary>
        /// Null is rejected, so Moneda is never null once CrearObjetosEmbebidos has run.
        /// NombreMoneda, GenerarTextoTicket, ValidarDatos and ValidarLimiteCredito all dereference
        /// it without checking.
        /// </summary>
        public TmspBoMoneda Moneda
        {
            get
            {
                return FMoneda;
            }
            set
            {
                if (value == null)
                {
                    throw new Exception("No puede asignarse una moneda nula.");
                }

                if (FMoneda == null || FMoneda.Id != value.Id)
                {
                    // CambiarMoneda must run before FMoneda is replaced, because it reads FMoneda
                    // as the currency the current line prices are in. Swapping these two lines
                    // would convert the prices from the new currency into itself.
                    this.CambiarMoneda(value);
                    FMoneda = value;
                    // The rate is written straight to the field, not through TipoCambio, so no
                    // separate "TipoCambio" notification is raised. It comes from the new currency
                    // at the order's current date, FFecha.
                    FTipoCambio = FMoneda.GetTipoCambio(this.FFecha);
                    EsModificado = true;
                    TotalesCalculados = false;
                    FirePropertyChangedNotification("Moneda");
                }
            }
        }
        public string Descripcion
        {
            get
            {
                return FDescripcion;
            }
            set
            {
                if (value != FDescripcion)
                {
                    FDescripcion = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("Descripcion");
                }
            }
        }
        public string TipoDscto { get; set; }
        public decimal DsctoPctje { get; set; }
        public decimal DsctoImporte { get; set; }
        public decimal TotalImpuestos { get; set; }
        public decimal TotalRetenciones { get; set; }
        public decimal SubTotal { get; set; }
        public decimal ImporteNeto { get; set; }
        public decimal TotalDescuentoArt { get; set; }
        /// <summary>
        /// Computed on every read and never stored. For example, ImporteNeto 100, Fletes 10,
        /// OtrosCargos 5, TotalImpuestos 16 and TotalRetenciones 4 give 100 + 10 + 5 + 16 − 4 =
        /// 127.
        /// </summary>
        public decimal TotalAPagar => ImporteNeto + Fletes + OtrosCargos + TotalImpuestos - TotalRetenciones;
        public decimal Fletes { get; set; }
        public decimal OtrosCargos { get; set; }
        public string OrdenCompra
        {
            get
            {
                return FOrdenCompra;
            }
            set
            {
                if (value != FOrdenCompra)
                {
                    FOrdenCompra = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("OrdenCompra");
                }
            }
        }
        public ImspCalcTotalesDoctoVe CalcTotales { get; set; }
        public string Estatus
        {
            get
            {
                return FEstatus;
            }
            set
            {
                if (value != FEstatus)
                {
                    FEstatus = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("Estatus");
                }
            }
        }
        /// <summary>
        /// Folio and FolioJustificado share FFolio. This getter passes it through
        /// TmspFormatos.FolioSinJustificar, while FolioJustificado returns it untouched. Neither
        /// setter marks the order modified or raises a notification.
        /// </summary>
        public string Folio
        {
            get
            {
                return TmspFormatos.FolioSinJustificar(FFolio);
            }
            set
            {
                FFolio = value;
            }
        }
        public string FolioJustificado
        {
            get
            {
                return FFolio;
            }
            set
            {
                FFolio = value;
            }
        }
        /// <summary>
        /// Cleared by the tax and currency setters, AddPartida, RemovePartida, Recuperar and
        /// Inicializar, and set only by CalculaTotales. Editing Fletes, OtrosCargos, discounts or a
        /// line in place does not clear it, so call CalculaTotales after clearing the flag
        /// yourself.
        /// </summary>
        public bool TotalesCalculados { get; set; }
        /// <summary>
        /// Safe to read only after construction, because it dereferences Moneda without a check.
        /// The Moneda setter's null rejection is what keeps this from failing.
        /// </summary>
        public string NombreMoneda
        {
            get
            {
                return Moneda.Nombre;
            }
        }
        public int AlmacenId { get; set; }
        public int VendedorId { get; set; }
        public bool EnviadoPorCorreo
        {
            get
            {
                return FEnviadoPorCorreo;
            }
            set
            {
                if (value != FEnviadoPorCorreo)
                {
                    FEnviadoPorCorreo = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("EnviadoPorCorreo");
                }
            }
        }
        public DateTime FechaHoraEnvio
        {
            get
            {
                return FFechaHoraEnvio;
            }
            set
            {
                if (value != FFechaHoraEnvio)
                {
                    FFechaHoraEnvio = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("FechaHoraEnvio");
                }
            }
        }
        public List<string> CorreoEnvio
        {
            get
            {
                return FCorreoEnvio;
            }
            set
            {
                if (value != FCorreoEnvio)
                {
                    FCorreoEnvio = value;
                    EsModificado = true;
                    FirePropertyChangedNotification("CorreoEnvio");
                }
            }
        }
        /// <summary>
        /// Joins the addresses with "; " and drops the trailing two characters. For example,
        /// ["a@x", "b@y"] builds "a@x; b@y; ", which becomes "a@x; b@y". An empty list gives
        /// string.Empty. CorreoEnvio must not be null; Inicializar gives it an empty list.
        /// </summary>
        public string CorreoEnvioImp
        {
            get
            {
                if (this.CorreoEnvio.Count > 0)
                {
                    System.Text.StringBuilder lCorreos = new System.Text.StringBuilder();
                    foreach (string lString in CorreoEnvio)
                    {
                        lCorreos.Append(lString + "; ");
                    }

                    return lCorreos.ToString().Substring(0, lCorreos.ToString().Length - 2);
                }
                return string.Empty;
            }
        }
        public bool FormaEmitida { get; set; }

        /// <summary>
        /// Runs the shared initialisation with a blank embedded client, so ValidarDatos rejects the
        /// order until a client with a nonzero Id is assigned.
        /// </summary>
        public TmspBoPedido()
        {
            this.TmspBoPedidoInterno();
        }

        /// <summary>
        /// Appends a fixed-layout ticket whose amount column is right-aligned to 30 characters. It
        /// writes the header, then three lines per item, then the totals, with optional lines only
        /// for non-zero taxes and withholdings. Totals come from the current property values and
        /// are not recalculated here, so call CalculaTotales first if lines have changed.
        /// </summary>
        public void GenerarTextoTicket(StringBuilder ATicket)
        {
            ATicket.AppendLine("Pedido");
            ATicket.AppendLine("Folio: " + this.Folio);
            ATicket.AppendLine("Fecha: " + this.Fecha.ToString("dd/MM/yy"));
            ATicket.AppendLine();
            ATicket.AppendLine("ARTICULO");
            ATicket.AppendLine("UNIDADES X PRECIO - DESCUENTO");
            ATicket.AppendLine("IMPORTE".PadLeft(30));
            // Reloads the currency's data from storage before use, so the local-currency flag and
            // the symbol printed in the total line are current rather than whatever the embedded
            // object held.
            new TmspPersistorMoneda(this.Moneda).Recuperar();
            foreach (ImspPartidaVe lPartida in this.ListaPartidas)
            {
                ATicket.AppendLine(lPartida.Articulo.Nombre);
                // Units show up to five decimals and the price shows 2 to 6 decimals. The discount
                // part is added only when PctjeDscto is non-zero. For example, 2.5 units of "PZA"
                // at 12.5 with 10% discount prints "2.5 PZA x $12.50 - 10%". Here "$" is a literal
                // character in the custom format strings.
                ATicket.AppendLine(lPartida.Unidades.ToString("#,##0.#####") + " " + lPartida.UVenta + " x " + lPartida.PrecioUnitario.ToString("$#,##0.00####") + (lPartida.PctjeDscto != decimal.Zero ? " - " + lPartida.PctjeDscto.ToString("#0.##") + "%" : ""));
                ATicket.AppendLine(lPartida.ImporteNeto.ToString("$#,#0.00").PadLeft(30));
            }
            ATicket.AppendLine();
            // The net-amount line appears only when extra charges, taxes or withholdings make the
            // total differ from ImporteNeto; otherwise it would just repeat the total.
            if (this.TotalAPagar != this.ImporteNeto)
            {
                ATicket.AppendLine("Importe neto: ".PadRight(18) + this.ImporteNeto.ToString("$#,##0.00").PadLeft(12));
            }
            if (this.TotalImpuestos != decimal.Zero)
            {
                ATicket.AppendLine("+ Impuestos: ".PadRight(18) + this.TotalImpuestos.ToString("$#,##0.00").PadLeft(12));
            }
            if (this.TotalRetenciones != decimal.Zero)
            {
                ATicket.AppendLine("- Retenciones: ".PadRight(18) + this.TotalRetenciones.ToString("$#,##0.00").PadLeft(12));
            }
            // Foreign currencies get their Simbolo in front, and local ones get an empty prefix; a
            // space always follows. For example, a local total of 1234.5 becomes " $1,234.50" (10
            // characters), padded left to 12.
            ATicket.AppendLine("Total: ".PadRight(18) + ((this.Moneda.EsMonedaLocal ? "" : this.Moneda.Simbolo) + " " + this.TotalAPagar.ToString("$#,##0.00")).PadLeft(12));
            ATicket.AppendLine("Partidas: ".PadRight(18) + this.ListaPartidas.Count.ToString("#0"));
            ATicket.AppendLine();
            ATicket.AppendLine();
            ATicket.AppendLine();
            ATicket.AppendLine("------------------------------");
        }

        /// <summary>
        /// Relies on Persistor being a TmspPersistorPedido, which both constructors set. With any
        /// other persistor the "as" cast yields null and the call throws NullReferenceException.
        /// </summary>
        public void GuardarPedidoATicket(string AFilePath)
        {
            (this.Persistor as TmspPersistorPedido).GuardarPedidoATicket(AFilePath);
        }

        /// <summary>
        /// The null check runs before any initialisation, so a null client fails fast without
        /// touching the server or the option store.
        /// </summary>
        public TmspBoPedido(TmspBoCliente ACliente)
        {
            if (ACliente == null)
            {
                throw new TmspException("No se indicó cliente.", 0, "");
            }

            this.TmspBoPedidoInterno();
            // Must follow TmspBoPedidoInterno, because CrearObjetosEmbebidos and Inicializar in
            // there would otherwise replace or reset the given client.
            this.Cliente = ACliente;
        }
        /// <summary>
        /// The order matters. FFecha is read before CrearObjetosEmbebidos so the Moneda setter
        /// looks up the exchange rate for the server date. The list is created before Inicializar
        /// because Inicializar calls FListaPartidas.Clear. The embedded objects must exist before
        /// Inicializar, which calls Inicializar on each of them.
        /// </summary>
        private void TmspBoPedidoInterno()
        {
            base.Persistor = new TmspPersistorPedido(this);
            base.FDescripcionSingular = "pedido";
            base.FDescripcionPlural = "pedidos";
            base.FGenero = TmspNaturalezaType.Masculino;
            FFecha = TmspInfoServerBd.GetFechaHoraServer();
            ListaPartidas = new List<ImspPartidaVe>();
            this.CrearObjetosEmbebidos();
            Inicializar();
            CalcTotales = new TmspCalcTotalesDoctoVe();
            this.FPosicionPartida = 1;
        }
        /// <summary>
        /// The currency goes through the Moneda setter, so a first call also fetches TipoCambio.
        /// CambiarMoneda returns at once then, because FMoneda is still null.
        /// </summary>
        public override void CrearObjetosEmbebidos()
        {
            Cliente = new TmspBoCliente();
            Moneda = new TmspBoMoneda();
            ImpuestoSustituido = new TmspBoImpuesto();
            ImpuestoSustituto = new TmspBoImpuesto();
        }
        /// <summary>
        /// Validation runs before the persistor deletes anything. Any TmspException gets a user
        /// message from RedactarError with the action "eliminar" and is rethrown with "throw;", so
        /// the original stack trace is kept.
        /// </summary>
        public override void Eliminar()
        {
            try
            {
                base.ValidarEliminacion();
                Persistor.Eliminar();
            }
            catch (TmspException ex)
            {
                this.RedactarError(ex, "eliminar");
                throw;
            }
        }
        /// <summary>
        /// Only database exceptions are caught and given a message here. Rule violations from
        /// ValidarDatos already received their message inside ValidarDatos before propagating.
        /// </summary>
        public override void Guardar()
        {
            try
            {
                // When a matching order already exists, nothing is saved, no exception is raised
                // and the flags are left as they were, so the caller sees a normal return.
                if (this.PedidoYaExiste() == false)
                {
                    // Reloading the client, taxes and currency before validating lets ValidarDatos
                    // and ValidarLimiteCredito work from stored data such as the credit limit and
                    // tax nature. Totals are then computed only if stale, because both the credit
                    // check and the negative-amount check read them.
                    this.RecuperarObjetosEmbebidos();
                    if (!this.TotalesCalculados)
                    {
                        this.CalculaTotales();
                    }
                    this.ValidarDatos();
                    Persistor.Guardar();
                    EsNuevo = false;
                    EsModificado = false;
                }
            }
            catch (TmspExceptionBaseDatos ex)
            {
                this.RedactarError(ex, "guardar");
                throw;
            }
        }

        /// <summary>
        /// Reports whether an identical order was already stored on the same day. The candidates
        /// are the orders the persistor returns for the server session date, used as both start and
        /// end of the period. A candidate counts when it has the same client, the same seller, the
        /// same calendar date and the same number of lines, and every line of this order has an
        /// exact match among its lines.
        /// </summary>
        public bool PedidoYaExiste()
        {
            bool lPedidoExiste = false;
            // Obtener pedidos del mismo día
            List<TmspBoPedido> lPedidos = (this.Persistor as TmspPersistorPedido).RecuperarPedidosPorPeriodo(TmspInfoServerBd.GetFechaHoraServerSesion("EmpresaBrilalin"), TmspInfoServerBd.GetFechaHoraServerSesion("EmpresaBrilalin"), 2);
            // An empty candidate list skips straight to returning false.
            if (lPedidos.Count > 0)
            {
                for (int lIndex = 0; lIndex < lPedidos.Count; lIndex++)
                {
                    // An unsaved order may match any candidate. A saved one skips the candidate
                    // with its own Id, so saving an order does not find itself as a duplicate.
                    if (this.Cliente.Id == lPedidos[lIndex].Cliente.Id && this.VendedorId == lPedidos[lIndex].VendedorId && (this.EsNuevo || this.Id != lPedidos[lIndex].Id))
                    {
                        // If both orders have zero lines, the line loop below never runs and
                        // lTodasSonIdenticas stays true, so they count as duplicates.
                        if (this.Fecha.Date == lPedidos[lIndex].Fecha.Date && this.ListaPartidas.Count == lPedidos[lIndex].ListaPartidas.Count)
                        {
                            // Hasta este punto existe ya un pedido del mismo cliente del mismo vendedor 
                            // en el día.
                            bool lEncontroPartida = false;
                            bool lTodasSonIdenticas = true;
                            for (int lIndex2 = 0; lIndex2 < this.ListaPartidas.Count; lIndex2++)
                            {
                                lEncontroPartida = false;
                                for (int lIndex3 = 0; lIndex3 < lPedidos[lIndex].ListaPartidas.Count; lIndex3++)
                                {
                                    // A line matches on article Id and Clave, all four discount
                                    // percentages, units and unit price. Matching is not
                                    // one-to-one: lines [A, A] here against [A, B] there both find
                                    // A, and the equal line counts let the order count as a
                                    // duplicate.
                                    if (this.ListaPartidas[lIndex2].Articulo.Id == lPedidos[lIndex].ListaPartidas[lIndex3].Articulo.Id && this.ListaPartidas[lIndex2].Articulo.Clave == lPedidos[lIndex].ListaPartidas[lIndex3].Articulo.Clave 
                                        && this.ListaPartidas[lIndex2].PctjeDscto == lPedidos[lIndex].ListaPartidas[lIndex3].PctjeDscto && this.ListaPartidas[lIndex2].PctjeDsctoCli == lPedidos[lIndex].ListaPartidas[lIndex3].PctjeDsctoCli 
                                        && this.ListaPartidas[lIndex2].PctjeDsctoPromo == lPedidos[lIndex].ListaPartidas[lIndex3].PctjeDsctoPromo && this.ListaPartidas[lIndex2].PctjeDsctoVol == lPedidos[lIndex].ListaPartidas[lIndex3].PctjeDsctoVol 
                                        && this.ListaPartidas[lIndex2].Unidades == lPedidos[lIndex].ListaPartidas[lIndex3].Unidades && this.ListaPartidas[lIndex2].PrecioUnitario == lPedidos[lIndex].ListaPartidas[lIndex3].PrecioUnitario)
                                    {
                                        lEncontroPartida = true;
                                    }
                                }
                                // One line with no match rules out this candidate, and the loop
                                // moves on to the next one.
                                if (lEncontroPartida == false)
                                {
                                    lTodasSonIdenticas = false;
                                    break;
                                }
                            }

                            // The first fully matching candidate ends the search.
                            if (lTodasSonIdenticas)
                            {
                                // El pedido ya existe
                                lPedidoExiste = true;
                                break;
                            }
                        }
                    }
                }
            }
            return lPedidoExiste;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure throws. The order is: date, client,
        /// credit limit, tax pair, currency, exchange rate, lines, non-negative net amount, then
        /// sales period. Each rule exception gets its message from RedactarError and is rethrown.
        /// Totals must already be current, because both the credit check and the net-amount check
        /// read them.
        /// </summary>
        public override void ValidarDatos()
        {
            try
            {
                if (string.IsNullOrEmpty(this.FFecha.ToString()))
                {
                    throw new TmspExceptionReglaNegocio(PedidoFechaNoIndicada, "Pedido.Fecha");
                }

                if (this.Cliente.Id == 0)
                {
                    throw new TmspExceptionReglaNegocio(PedidoClienteNoIndicado, "Pedido.Cliente");
                }

                ValidarLimiteCredito();

                // The tax pair is optional, but it is all or nothing. Once either Id is non-zero,
                // both must be set, both must have Impuesto nature rather than withholding nature,
                // and they must be different taxes.
                if (FImpuestoSustituido.Id != 0 || FImpuestoSustituto.Id != 0)
                {
                    if (FImpuestoSustituido.Id == 0)
                    {
                        throw new TmspExceptionReglaNegocio(PedidoImpuestoReemplazadoNoIndicado, "Pedido.ImpuestoSustituido");
                    }

                    if (FImpuestoSustituto.Id == 0)
                    {
                        throw new TmspExceptionReglaNegocio(PedidoImpuestoNuevoNoIndicado, "Pedido.ImpuestoSustituto");
                    }

                    if (FImpuestoSustituido.TipoImpuesto.Naturaleza != TmspNaturalezaImpuestoType.Impuesto)
                    {
                        throw new TmspExceptionReglaNegocio(PedidoReemplazadoDebeSerTipoImpuesto, "Pedido.ImpuestoSustituido");
                    }

                    if (FImpuestoSustituto.TipoImpuesto.Naturaleza != TmspNaturalezaImpuestoType.Impuesto)
                    {
                        throw new TmspExceptionReglaNegocio(PedidoNuevoDebeSerTipoImpuesto, "Pedido.ImpuestoSustituto");
                    }

                    if (FImpuestoSustituto.Id == FImpuestoSustituido.Id)
                    {
                        throw new TmspExceptionReglaNegocio(PedidoTasaImpuestoReemplazadoIgualQueNueva, "Pedido.ImpuestoSustituido");
                    }
                }

                if (FMoneda.Id == 0)
                {
                    throw new TmspExceptionReglaNegocio(PedidoMonedaNoIndicada, "Pedido.Moneda");
                }

                if (FTipoCambio == decimal.Zero)
                {
                    throw new TmspExceptionReglaNegocio(PedidoTipoCambioNoDisponible, "Pedido.TipoCambio");
                }

                if (FListaPartidas.Count == 0)
                {
                    throw new TmspExceptionReglaNegocio(PedidoListaPartidasNoIndicadas, "Pedido.ListaPartidas");
                }

                if (ImporteNeto < decimal.Zero)
                {
                    throw new TmspExceptionReglaNegocio(PedidoImporteNetoNegativo, "Pedido.ImporteNeto");
                }

                // FFecha's date must fall within the Ventas capture period, bounds included. For
                // example, with a period from the 1st to the 31st, a date on the 31st passes and
                // one on the 1st of the next month fails.
                TmspPeriodoCapturaSistemasNG lPeriodoSistemasNG = new TmspPeriodoCapturaSistemasNG();
                lPeriodoSistemasNG.ObtenerDatos(TmspSistemasBrilalinNG.Ventas);
                if (FFecha.Date < lPeriodoSistemasNG.FechaInicial.Date || FFecha.Date > lPeriodoSistemasNG.FechaFinal.Date)
                {
                    throw new TmspExceptionReglaNegocio(PedidoFechaFueraDelPeriodoVentaZennerex, "Pedido.PeriodoCaptura");
                }
            }
            catch (TmspExceptionReglaNegocio ex)
            {
                this.RedactarError(ex, "Validar");
                throw;
            }
        }

        /// <summary>
        /// Resets the order to an empty state. Most values are written to the backing fields, so no
        /// notifications are raised for them. It then reads the user's saved tax defaults. The
        /// three mailing properties go through their setters; CorreoEnvio always receives a new
        /// list reference, which sets EsModificado and raises a notification. FListaPartidas and
        /// the embedded objects must already exist.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();
            // A new order starts with status "P", discount type "I", exchange rate 1 and the
            // server's current date and time.
            FEstatus = "P";
            Cliente.Inicializar();
            FFecha = TmspInfoServerBd.GetFechaHoraServer();
            FImpuestoSustituido.Inicializar();
            FImpuestoSustituto.Inicializar();
            FMoneda.Inicializar();
            FTipoCambio = decimal.One;
            FDescripcion = "";
            TipoDscto = "I";
            DsctoPctje = decimal.Zero;
            DsctoImporte = decimal.Zero;
            TotalImpuestos = decimal.Zero;
            TotalRetenciones = decimal.Zero;
            SubTotal = decimal.Zero;
            ImporteNeto = decimal.Zero;
            TotalDescuentoArt = decimal.Zero;
            Cliente.Inicializar();
            FOrdenCompra = "";
            FFolio = "";
            FListaPartidas.Clear();
            FechaEntrega = new DateTime();
            TotalesCalculados = false;
            VendedorId = 0;
            AlmacenId = 0;
            Fletes = decimal.Zero;
            OtrosCargos = decimal.Zero;
            TmspBoUsuario lUsuario = TmspStrgyVarGlobales.GetInstancia().Usuario;
            int lEmpresaId = int.Parse(TmspStrgyVarGlobales.GetInstancia().EmpresaId.ToString());
            TmspPersistorOpcion lPersistorOpciones = new TmspPersistorOpcion();
            // Options are keyed by a path built from the current user's name and the company Id,
            // under Ventas. A stored value must be an integer text, because int.Parse throws
            // FormatException otherwise. A missing value (null) leaves the Id as Inicializar left
            // it.
            TmspOpcion lOpcion = new TmspOpcion(@"\" + lUsuario.Nombre + @"\Ventas\" + lEmpresaId, "Impuesto sustituido");
            lPersistorOpciones.Recuperar(lOpcion);
            if (lOpcion.ValorString != null)
            {
                this.ImpuestoSustituido.Id = int.Parse(lOpcion.ValorString);
            }
            lOpcion = new TmspOpcion(@"\" + lUsuario.Nombre + @"\Ventas\" + lEmpresaId, "Impuesto sustituto");
            lPersistorOpciones.Recuperar(lOpcion);
            if (lOpcion.ValorString != null)
            {
                this.ImpuestoSustituto.Id = int.Parse(lOpcion.ValorString);
            }
            // Not sent by mail, with DateTime.MinValue standing for no send time.
            this.EnviadoPorCorreo = false;
            this.FechaHoraEnvio = DateTime.MinValue;
            this.CorreoEnvio = new List<string>();
        }
        /// <summary>
        /// Clearing the flag after loading forces the next CalculaTotales to run the calculator
        /// instead of returning early.
        /// </summary>
        public override void Recuperar(bool ALazyMode)
        {
            base.Recuperar(ALazyMode);
            //To be sure it's recalculated
            this.TotalesCalculados = false;
        }
        /// <summary>
        /// Client and currency are always reloaded. A tax is reloaded only when its Id is non-zero,
        /// because an Id of 0 means no tax substitution was chosen.
        /// </summary>
        public override void RecuperarObjetosEmbebidos()
        {
            Cliente.Recuperar(false);
            if (FImpuestoSustituido.Id != 0)
            {
                FImpuestoSustituido.Recuperar(false);
            }
            if (FImpuestoSustituto.Id != 0)
            {
                FImpuestoSustituto.Recuperar(false);
            }
            FMoneda.Recuperar(false);
        }

        /// <summary>
        /// Runs only when the company preference asks for it and the client has a positive limit,
        /// so a limit of 0 disables the check. The order amount is ImporteNeto + TotalImpuestos −
        /// TotalRetenciones; unlike TotalAPagar, it leaves out Fletes and OtrosCargos.
        /// </summary>
        private void ValidarLimiteCredito()
        {
            TmspBoPreferenciasEmpresa lPreferencias = new TmspBoPreferenciasEmpresa();
            lPreferencias.Recuperar(false);
            if (lPreferencias.VerificarLimiteCredito && Cliente.LimiteCredito > decimal.Zero)
            {
                decimal lSaldoCliente = Cliente.ResumenDeActividades.ClienteSaldo;

                // Se calcula el importe por acreditar del cliente. Ventas incluye dentro del importe de saldos en una divisa distinta por acreditar.
                TmspClienteSaldoPorAcreditar lCxCPorAcreditar = new TmspClienteSaldoPorAcreditar();
                lCxCPorAcreditar.ClienteId = Cliente.Id;
                lCxCPorAcreditar.ObtenerDatos();
                decimal lImporteSaldoPorAcreditar = lCxCPorAcreditar.Monto;

                decimal lNuevoSaldoCliente = this.ImporteNeto + this.TotalImpuestos - this.TotalRetenciones;

                // The amount is converted into the client's currency before it is compared with
                // the limit. The conversion uses today's date, not the order's Fecha.
                if (Moneda.Id != Cliente.Moneda.Id)
                {
                    lNuevoSaldoCliente = TmspConversionCantidadMoneda.ConvierteImporte(lNuevoSaldoCliente, Moneda, DateTime.Now.Date, Cliente.Moneda);
                }

                // The overflow is the balance, less pending credits, plus this order, minus the
                // limit. For example, a balance of 8000, pending credits of 1000, an order of 2500
                // and a limit of 9000 give 8000 − 1000 + 2500 − 9000 = 500. Since 500 is above
                // zero, the check throws with "Excede" showing 500.
                decimal lMontoCredito = lSaldoCliente - lImporteSaldoPorAcreditar + lNuevoSaldoCliente - Cliente.LimiteCredito;
                if (lMontoCredito > decimal.Zero)
                {
                    StringBuilder lMensaje = new StringBuilder();
                    lMensaje.AppendLine("El cliente tiene su límite de crédito excedido.");
                    lMensaje.AppendLine("   Saldo: " + lSaldoCliente.ToString("C"));
                    lMensaje.AppendLine("   Venta: " + lNuevoSaldoCliente.ToString("C"));
                    lMensaje.AppendLine("   Crédito: " + Cliente.LimiteCredito.ToString("C"));
                    lMensaje.AppendLine("   Excede: " + lMontoCredito.ToString("C"));
                    throw new TmspExceptionReglaNegocio(lMensaje.ToString(),
                        PedidoImporteExcedeLimiteCredito, "Pedido.LimiteCredito");
                }
            }
        }
        public override void ValidarEliminacion()
        {
        }
        /// <summary>
        /// Uses exact type comparisons, so at most one branch runs, and an exception of a derived
        /// type matches none of them. Database errors get their message from
        /// TmspExceptionBaseDatosDescripcion. Plain TmspException gets a generic sentence, and rule
        /// exceptions get a fixed text per code.
        /// </summary>
        protected override void RedactarError(TmspException AException, string AAccion)
        {
            StringBuilder lMensaje;

            if (AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
            }

            // For example, action "eliminar" with the message "X" sets MessageBrilalin to "No es
            // posible eliminar el pedido." followed by a line break and then "X".
            if (AException.GetType() == typeof(TmspException))
            {
                lMensaje = new StringBuilder();
                lMensaje.Append("No es posible ");
                lMensaje.Append(AAccion);
                lMensaje.Append(" el pedido.");
                lMensaje.AppendLine();
                lMensaje.Append(AException.Message);
                AException.MessageBrilalin = lMensaje.ToString();
            }

            // Codes without a case here keep MessageBrilalin as the exception already had it; code
            // 11 relies on this.
            if (AException.GetType() == typeof(TmspExceptionReglaNegocio))
            {
                switch (AException.CodigoError)
                {
                    case PedidoFechaNoIndicada:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("La fecha del pedido no ha sido indicada.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoClienteNoIndicado:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("El cliente del pedido no ha sido indicado.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoImpuestoReemplazadoNoIndicado:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("El impuesto a reemplazar del pedido no ha sido indicado.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoImpuestoNuevoNoIndicado:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("El impuesto nuevo del pedido no ha sido indicado.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoReemplazadoDebeSerTipoImpuesto:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("La tasa de impuesto reemplazada del pedido no debe ser una retención.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoNuevoDebeSerTipoImpuesto:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("La tasa de impuesto del pedido no debe ser una retención.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoTasaImpuestoReemplazadoIgualQueNueva:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("La tasa de impuesto reemplazada del pedido debe ser diferente a la tasa nueva.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoMonedaNoIndicada:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("La moneda del pedido no ha sido indicada.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoTipoCambioNoDisponible:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("No fue posible localizar el tipo de cambio.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoListaPartidasNoIndicadas:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("Las partidas del pedido no han sido indicadas.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoImporteNetoNegativo:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("El descuento extra es mayor que el subtotal del pedido.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoFechaFueraDelPeriodoVentaZennerex:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("La fecha del pedido no es del período de trabajo del sistema de Ventas Zennerex.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoEnviadoNoEliminable:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("Los pedidos enviados no pueden ser eliminados.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;

                    case PedidoPorSurtirNoSeEliminan:
                        lMensaje = new StringBuilder();
                        lMensaje.Append("Los pedidos por surtir no se pueden eliminar.");
                        AException.MessageBrilalin = lMensaje.ToString();
                        break;
                }
            }
        }
        /// <summary>
        /// Recalculates only when the flag is clear, so callers must clear TotalesCalculados after
        /// any change the setters do not track.
        /// </summary>
        public void CalculaTotales()
        {
            if (TotalesCalculados)
            {
                return;
            }

            // The expression reduces to !EsNuevo && !EsModificado. It is true only for a stored
            // order with no pending edits, and false for any new or edited order.
            bool lRecalcular = !EsNuevo && (EsNuevo || !EsModificado);
            CalcTotales.CalculaTotales(this, lRecalcular);
            TotalesCalculados = true;
        }
        /// <summary>
        /// A null line is ignored. The line is added as it is, without setting its Posicion, and
        /// totals are marked stale.
        /// </summary>
        public void AddPartida(TmspBoPedidoPartida APartida)
        {
            if (APartida == null)
            {
                return;
            }

            ListaPartidas.Add(APartida);
            EsModificado = true;
            TotalesCalculados = false;
            FirePropertyChangedNotification("ListaPartidas");
        }
        /// <summary>
        /// Flags and notifications change only when the line was actually in the list; a null or
        /// absent line leaves the order untouched.
        /// </summary>
        public void RemovePartida(TmspBoPedidoPartida APartida)
        {
            if (APartida == null)
            {
                return;
            }

            if (ListaPartidas.IndexOf(APartida) != -1)
            {
                ListaPartidas.Remove(APartida);
                EsModificado = true;
                TotalesCalculados = false;
                FirePropertyChangedNotification("ListaPartidas");
            }
        }
        /// <summary>
        /// Converts every line's unit price from the current currency into the new one, at the
        /// order's date, passing 0.01m as the final argument. It does nothing on the very first
        /// currency assignment, when FMoneda is still null. Every item in ListaPartidas must be a
        /// TmspBoPedidoPartida, because the foreach casts each one.
        /// </summary>
        private void CambiarMoneda(TmspBoMoneda AMoneda)
        {
            if (FMoneda == null)
            {
                return;
            }

            // Loads the current currency afresh by Id, so the conversion uses stored data for the
            // source currency rather than the embedded object's fields.
            TmspBoMoneda lMonedaActualPed = new TmspBoMoneda();
            lMonedaActualPed.Recuperar(FMoneda.Id, false);

            foreach (TmspBoPedidoPartida lPartida in ListaPartidas)
            {
                lPartida.PrecioUnitario = TmspConversionCantidadMoneda.ConvierteImporte(lPartida.PrecioUnitario, lMonedaActualPed, this.Fecha, AMoneda, 0.01m);
            }
        }
        /// <summary>
        /// A new persistor bound to this order is created for each call, and the out values come
        /// straight from it.
        /// </summary>
        public void GetFactorVentaArt(int aArticuloId, out bool oAplicarFactorVenta, out decimal oFactorVenta, out string oNivelFactor)
        {
            TmspPersistorPedido lPersistor = new TmspPersistorPedido(this);
            lPersistor.GetFactorVentaArt(aArticuloId, out oAplicarFactorVenta, out oFactorVenta, out oNivelFactor);
        }
        public bool ValidaFactorVenta(int aArticuloId, decimal aUnidades, out decimal oFactorVenta, out string oNivelFactor)
        {
            TmspPersistorPedido lPersistor = new TmspPersistorPedido(this);
            return lPersistor.ValidaFactorVenta(aArticuloId, aUnidades, out oFactorVenta, out oNivelFactor);
        }

        /// <summary>
        /// Builds a separate TmspBoPedido holding the current values; constructing it runs full
        /// initialisation, including a server date read and the option lookups. The client and the
        /// persistor are shared by reference, not copied. EnviadoPorCorreo, FechaHoraEnvio,
        /// CorreoEnvio, Fletes and OtrosCargos are not part of the snapshot.
        /// </summary>
        public override void GuardarEstado()
        {
            FEstadoPedido = new TmspBoPedido(Cliente);
            FEstadoPedido.ListaPartidas.Clear();
            for (int i = 0; i < ListaPartidas.Count; i++)
            {
                // Copied lines are created with this order as their parent, not the snapshot, and
                // each article is reloaded by Id.
                FEstadoPedido.ListaPartidas.Add(new TmspBoPedidoPartida(this));

                FEstadoPedido.ListaPartidas[i].Articulo.Id = ListaPartidas[i].Articulo.Id;
                FEstadoPedido.ListaPartidas[i].Articulo.Recuperar(true);
                FEstadoPedido.ListaPartidas[i].ClaveArticulo = ListaPartidas[i].ClaveArticulo;
                FEstadoPedido.ListaPartidas[i].DsctoExtra = ListaPartidas[i].DsctoExtra;
                FEstadoPedido.ListaPartidas[i].NombreArticulo = ListaPartidas[i].NombreArticulo;
                FEstadoPedido.ListaPartidas[i].Notas = ListaPartidas[i].Notas;
                FEstadoPedido.ListaPartidas[i].PctjeDscto = ListaPartidas[i].PctjeDscto;
                FEstadoPedido.ListaPartidas[i].PctjeDsctoCli = ListaPartidas[i].PctjeDsctoCli;
                FEstadoPedido.ListaPartidas[i].PctjeDsctoPromo = ListaPartidas[i].PctjeDsctoPromo;
                FEstadoPedido.ListaPartidas[i].PctjeDsctoVol = ListaPartidas[i].PctjeDsctoVol;
                FEstadoPedido.ListaPartidas[i].Posicion = ListaPartidas[i].Posicion;
                FEstadoPedido.ListaPartidas[i].PrecioTotalNeto = ListaPartidas[i].PrecioTotalNeto;
                FEstadoPedido.ListaPartidas[i].PrecioUnitario = ListaPartidas[i].PrecioUnitario;
                FEstadoPedido.ListaPartidas[i].Unidades = ListaPartidas[i].Unidades;
                FEstadoPedido.ListaPartidas[i].UnidadesSurtidas = ListaPartidas[i].UnidadesSurtidas;
                FEstadoPedido.ListaPartidas[i].UVenta = ListaPartidas[i].UVenta;
            }
            FEstadoPedido.AlmacenId = AlmacenId;
            FEstadoPedido.Cliente = Cliente;
            FEstadoPedido.Descripcion = Descripcion;
            FEstadoPedido.DsctoImporte = DsctoImporte;
            FEstadoPedido.DsctoPctje = DsctoPctje;
            FEstadoPedido.EsModificado = EsModificado;
            FEstadoPedido.EsNuevo = EsNuevo;
            FEstadoPedido.Estatus = Estatus;
            FEstadoPedido.Fecha = Fecha;
            FEstadoPedido.FechaEntrega = FechaEntrega;
            FEstadoPedido.Folio = Folio;
            FEstadoPedido.Id = Id;
            FEstadoPedido.ImporteNeto = ImporteNeto;
            FEstadoPedido.ImpuestoSustituido.Id = ImpuestoSustituido.Id;
            FEstadoPedido.ImpuestoSustituido.Recuperar(true);
            FEstadoPedido.ImpuestoSustituto.Id = ImpuestoSustituto.Id;
            FEstadoPedido.ImpuestoSustituto.Recuperar(true);
            FEstadoPedido.Moneda.Id = Moneda.Id;
            FEstadoPedido.Moneda.Recuperar(true);
            FEstadoPedido.OrdenCompra = OrdenCompra;
            FEstadoPedido.Persistor = Persistor;
            FEstadoPedido.SubTotal = SubTotal;
            FEstadoPedido.TipoCambio = TipoCambio;
            FEstadoPedido.TipoDscto = TipoDscto;
            FEstadoPedido.TotalDescuentoArt = TotalDescuentoArt;
            FEstadoPedido.TotalesCalculados = TotalesCalculados;
            FEstadoPedido.TotalImpuestos = TotalImpuestos;
            FEstadoPedido.TotalRetenciones = TotalRetenciones;
            FEstadoPedido.VendedorId = VendedorId;
        }
        /// <summary>
        /// Writes the snapshot back. The line list is rebuilt from new TmspBoPedidoPartida objects,
        /// so references held to the previous line objects are no longer in the order.
        /// </summary>
        public override void RecuperarEstado()
        {
            if (FEstadoPedido == null)
            {
                return;
            }
            ListaPartidas.Clear();
            for (int i = 0; i < FEstadoPedido.ListaPartidas.Count; i++)
            {
                ListaPartidas.Add(new TmspBoPedidoPartida(this));

                ListaPartidas[i].Articulo.Id = FEstadoPedido.ListaPartidas[i].Articulo.Id;
                ListaPartidas[i].Articulo.Recuperar(true);
                ListaPartidas[i].ClaveArticulo = FEstadoPedido.ListaPartidas[i].ClaveArticulo;
                ListaPartidas[i].DsctoExtra = FEstadoPedido.ListaPartidas[i].DsctoExtra;
                ListaPartidas[i].NombreArticulo = FEstadoPedido.ListaPartidas[i].NombreArticulo;
                ListaPartidas[i].Notas = FEstadoPedido.ListaPartidas[i].Notas;
                ListaPartidas[i].PctjeDscto = FEstadoPedido.ListaPartidas[i].PctjeDscto;
                ListaPartidas[i].PctjeDsctoCli = FEstadoPedido.ListaPartidas[i].PctjeDsctoCli;
                ListaPartidas[i].PctjeDsctoPromo = FEstadoPedido.ListaPartidas[i].PctjeDsctoPromo;
                ListaPartidas[i].PctjeDsctoVol = FEstadoPedido.ListaPartidas[i].PctjeDsctoVol;
                ListaPartidas[i].Posicion = FEstadoPedido.ListaPartidas[i].Posicion;
                ListaPartidas[i].PrecioTotalNeto = FEstadoPedido.ListaPartidas[i].PrecioTotalNeto;
                ListaPartidas[i].PrecioUnitario = FEstadoPedido.ListaPartidas[i].PrecioUnitario;
                ListaPartidas[i].Unidades = FEstadoPedido.ListaPartidas[i].Unidades;
                ListaPartidas[i].UnidadesSurtidas = FEstadoPedido.ListaPartidas[i].UnidadesSurtidas;
                ListaPartidas[i].UVenta = FEstadoPedido.ListaPartidas[i].UVenta;
            }
            AlmacenId = FEstadoPedido.AlmacenId;
            // The currency is restored by setting Moneda.Id on the existing object and reloading
            // it, not through the Moneda setter. This skips CambiarMoneda, so line prices are not
            // converted, and TipoCambio is then restored separately from the snapshot.
            Cliente = FEstadoPedido.Cliente;
            Descripcion = FEstadoPedido.Descripcion;
            DsctoImporte = FEstadoPedido.DsctoImporte;
            DsctoPctje = FEstadoPedido.DsctoPctje;
            EsModificado = FEstadoPedido.EsModificado;
            EsNuevo = FEstadoPedido.EsNuevo;
            Estatus = FEstadoPedido.Estatus;
            Fecha = FEstadoPedido.Fecha;
            FechaEntrega = FEstadoPedido.FechaEntrega;
            Folio = FEstadoPedido.Folio;
            Id = FEstadoPedido.Id;
            ImporteNeto = FEstadoPedido.ImporteNeto;
            ImpuestoSustituido.Id = FEstadoPedido.ImpuestoSustituido.Id;
            ImpuestoSustituido.Recuperar(true);
            ImpuestoSustituto.Id = FEstadoPedido.ImpuestoSustituto.Id;
            ImpuestoSustituto.Recuperar(true);
            Moneda.Id = FEstadoPedido.Moneda.Id;
            Moneda.Recuperar(true);
            OrdenCompra = FEstadoPedido.OrdenCompra;
            Persistor = FEstadoPedido.Persistor;
            SubTotal = FEstadoPedido.SubTotal;
            TipoCambio = FEstadoPedido.TipoCambio;
            TipoDscto = FEstadoPedido.TipoDscto;
            TotalDescuentoArt = FEstadoPedido.TotalDescuentoArt;
            TotalesCalculados = FEstadoPedido.TotalesCalculados;
            TotalImpuestos = FEstadoPedido.TotalImpuestos;
            TotalRetenciones = FEstadoPedido.TotalRetenciones;
            VendedorId = FEstadoPedido.VendedorId;
        }
        /// <summary>
        /// Dropping the snapshot makes any later RecuperarEstado do nothing until GuardarEstado
        /// runs again.
        /// </summary>
        public override void InicializarEstado()
        {
            FEstadoPedido = null;
        }

        /// <summary>
        /// Hands the work to the persistor's method of the same name, with the same requirement as
        /// GuardarPedidoATicket that Persistor is a TmspPersistorPedido.
        /// </summary>
        public void ActualizarDescripcion()
        {
            (this.Persistor as TmspPersistorPedido).ActualizarDescripcion();
        }

        public void ActualizarDatosEnvio()
        {
            (this.Persistor as TmspPersistorPedido).ActualizarDatosEnvio();
        }

        #region ImspDoctoVe Members

        /// <summary>
        /// The explicit implementation forwards both ways to the base flag, so setting it through
        /// ImspDoctoVe is seen by Guardar and CalculaTotales.
        /// </summary>
        bool ImspDoctoVe.EsModificado
        {
            get
            {
                return base.EsModificado;
            }
            set
            {
                base.EsModificado = value;
            }
        }

        #endregion
    }
}
