/*
 * Runs a web form for adding, editing or viewing one line item (partida) of an order kept in
 * session, and fills in the hooks that its CRUD-detail base page calls for each mode. The order
 * lives in Session["Bo"] and the line being worked on lives in Session["DoctoPartida"]. Nearly
 * every method reads that line, copies it to or from the textboxes and browse labels, and uses
 * GuardarEstado/RecuperarEstado to take a snapshot and roll back to it when validation or
 * calculation fails. Price and discount come from calculator objects; CalcularTotalModoEdicion
 * decides what to recompute, and CalculaTotalPartida shows the net and tax-inclusive totals. The
 * query-string "Modo" (alta, edicion, browse) and a permission string kept in ViewState decide
 * which controls can be edited or are shown. Saving either appends the line and resets the form
 * (alta) or redirects back to the order page.
 */
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using LanraDor;
using DorreRel;
using BrilalinComun;
using ElteVel;
using JalreVo;
using ObdeBex;
using CyteMex;
using CyteMex.Pages;

namespace WelreRia
{
    public partial class TmspPageCRUDPartida : TmspPageCRUDDetalle
    {
        /// <summary>
        /// Flag kept in session that marks the current price as chosen by the user, either picked
        /// from the price-list grid or typed into the price box. When it is set, GuardarPartida
        /// keeps the textbox price; otherwise it asks the price calculator again.
        /// PrepararNuevaPartida clears it for each new line.
        /// </summary>
        public bool CambioPrecio
        {
            get
            {
                // A missing session entry reads as false, so a fresh session behaves as if the
                // price was never touched.
                if (Session["CambioPrecio"] == null)
                {
                    return false;
                }
                else
                {
                    return (bool)Session["CambioPrecio"];
                }
            }
            set
            {
                Session["CambioPrecio"] = value;
            }
        }

        /// <summary>
        /// Called with the row picked in the article search: Args[0] holds the article id as text
        /// and Args[1] the quantity text. It loads the article into the session line and shows the
        /// calculation panel. Any TmspException from loading or from the branch checks sends the
        /// user back to the order page.
        /// </summary>
        protected override void ElementoBusquedaSeleccionado(List<Object> Args)
        {
            try
            {
                int lId = int.Parse(Args[0].ToString());
                string lCantidad = Args[1].ToString();
                OcultarTodosLosMensajes();
                CargarArticulo(lId, lCantidad);
                pnlCalculo.Visible = true;
                // The description label stays empty when CargarArticulo refuses a suspended
                // article, so panels, buttons and focus are only set up after a successful load.
                if (lblDescProducto.Text != string.Empty)
                {
                    TmspOperacionesSucursales operacionesSucursales = new TmspOperacionesSucursales();
                    // Under the branch scheme, the current user's agent warehouse is checked for
                    // being assigned to a branch, and the agent for having access to that branch;
                    // a TmspException raised here goes to the catch below.
                    if (operacionesSucursales.VerificarSiSeEstaTrabajandoBajoElEsquemaDeSucursales())
                    {
                        TmspBoUsuario usuario = TmspStrgyVarGlobales.GetInstancia().Usuario;
                        TmspBoAgente lAgente = new TmspBoAgente();
                        lAgente.RecuperarPorUsuarioBrilalin(usuario.Nombre, false);
                        TmspValidacionesSucursalesZennerexRutaWeb validacionesSucursal = new TmspValidacionesSucursalesZennerexRutaWeb(BrilalinComun.TmspEnumeraciones.TmspPagina.RW_PEDIDO);
                        validacionesSucursal.ValidarElQueAlmacenEsteAsignadoAUnaSucursal(lAgente.AlmacenId);
                        validacionesSucursal.ValidarQueElAgenteTengaAccesoALaSucursalDelAlmacen(lAgente.AlmacenId, usuario.Nombre);
                    }
                    VisibilidadPanelesExtra(true);
                    divBotones.Visible = true;
                    TmspFocoControl.EstablecerFocoControl(txtbxCantidad, this.Page);
                }
            }
            catch (TmspException lEx)
            {
                // The message is stored in session under ErrorEnPartida before the redirect,
                // because the redirect throws away this page's labels.
                Session["ErrorEnPartida"] = null;
                Session["ErrorEnPartida"] = lEx.Message;
                RegresarPaginaAnterior();
            }
        }

        /// <summary>
        /// Called when search results are listed. It hides the calculation panel, the extra panels
        /// and the buttons so only the search is visible. CargarArticulo also calls it to return to
        /// this state after refusing a suspended article.
        /// </summary>
        protected override void MostrarResultadosBusqueda()
        {
            OcultarMensaje();
            pnlCalculo.Visible = false;
            VisibilidadPanelesExtra(false);
            divBotones.Visible = false;
        }

        /// <summary>
        /// Builds every grid column in code, with AutoGenerateColumns off, so each grid shows only
        /// the fields bound here. The double-click guard is attached to the save button last.
        /// </summary>
        protected override void ConfiguracionInicialPagina()
        {
            #region "Config. Grid Existencias"

            grdvwAlmacenes.AutoGenerateColumns = false;

            BoundField lBounFieldAlmacen = new BoundField();
            lBounFieldAlmacen.HeaderText = "Almacén";
            lBounFieldAlmacen.DataField = "NOMBRE";
            lBounFieldAlmacen.ItemStyle.CssClass = "ColWidth136em";
            grdvwAlmacenes.Columns.Add(lBounFieldAlmacen);

            BoundField lBounFieldExistencia = new BoundField();
            lBounFieldExistencia.HeaderText = "Existencia";
            lBounFieldExistencia.DataField = "EXISTENCIA";
            // Shows up to five decimals and drops trailing zeros, with group separators: 1234.5
            // shows as "1,234.5".
            lBounFieldExistencia.DataFormatString = "{0:#,#0.#####}";
            lBounFieldExistencia.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            grdvwAlmacenes.Columns.Add(lBounFieldExistencia);

            #endregion

            #region "Config. Grid ListaPrecios"

            grdvwPrecios.AutoGenerateColumns = false;

            ButtonField ButtonFieldSel;
            // In browse mode no select column is added, so a price cannot be picked from the list.
            if (base.Request.QueryString["Modo"] != "browse")
            {
                ButtonFieldSel = new ButtonField();
                ButtonFieldSel.Text = "Sel";
                ButtonFieldSel.CommandName = "Select";
                grdvwPrecios.Columns.Add(ButtonFieldSel);
            }
            BoundField BoundFieldListaPrecios = new BoundField();
            BoundFieldListaPrecios.HeaderText = "Lista de precios";
            BoundFieldListaPrecios.DataField = "PrecioEmpresaStr";
            grdvwPrecios.Columns.Add(BoundFieldListaPrecios);

            BoundField BoundFieldImporte = new BoundField();
            BoundFieldImporte.HeaderText = "Precio";
            BoundFieldImporte.DataField = "Importe";
            BoundFieldImporte.DataFormatString = "{0:#,#0.00####}";
            BoundFieldImporte.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            BoundFieldImporte.ItemStyle.CssClass = "ColWidth5em";
            grdvwPrecios.Columns.Add(BoundFieldImporte);

            BoundField BoundFieldSimboloMoneda = new BoundField();
            BoundFieldSimboloMoneda.HeaderText = "Moneda";
            BoundFieldSimboloMoneda.DataField = "SimboloMonedaStr";
            BoundFieldSimboloMoneda.ItemStyle.CssClass = "ColWidth2em";
            grdvwPrecios.Columns.Add(BoundFieldSimboloMoneda);

            // ListaPreciosSelected reads these three keys from the clicked row: the amount, the
            // currency symbol it is compared with, and the price Id it reloads when the currencies
            // differ.
            grdvwPrecios.DataKeyNames = new string[] { "Importe", "SimboloMonedaStr" , "Id" };

            #endregion

            #region "Config. Grid cabecero politicas de volumen"

            // The volume-policy header grid always gets a select column; selecting a row raises
            // SelectedIndexChanging, which loads that policy's tiers.
            ButtonFieldSel = new ButtonField();
            ButtonFieldSel.Text = "Sel";
            ButtonFieldSel.CommandName = "Select";
            grdvwPoliticasVol.Columns.Add(ButtonFieldSel);

            BoundField lBFNombre = new BoundField();
            lBFNombre.DataField = "Nombre";
            lBFNombre.ItemStyle.CssClass = "ColWidth9em";
            grdvwPoliticasVol.Columns.Add(lBFNombre);

            grdvwPoliticasVol.ShowHeader = false;
            // Starting on the first row matches LlenarPoliticasVol, which loads the detail of the
            // first policy in the list.
            grdvwPoliticasVol.SelectedIndex = 0;
            // PoliticaVolSelected reads this single key through DataKeys[index].Value to get the
            // policy id.
            grdvwPoliticasVol.DataKeyNames = new string[] { "ID" };
            #endregion

            #region "Config. Grid detalle politicas de volumen"

            BoundField lBFPctjeDscto = new BoundField();
            lBFPctjeDscto.DataField = "PctjeDscto";
            lBFPctjeDscto.HeaderText = "Descto.(%)";
            lBFPctjeDscto.DataFormatString = "{0:#,#0.00####}";
            lBFPctjeDscto.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            grdvwPoliticasVolDet.Columns.Add(lBFPctjeDscto);

            BoundField lBFUnidades = new BoundField();
            lBFUnidades.DataField = "Unidades";
            lBFUnidades.HeaderText = "Unidades";
            lBFUnidades.DataFormatString = "{0:#,#0.#####}";
            lBFUnidades.ItemStyle.HorizontalAlign = HorizontalAlign.Right;
            lBFUnidades.ItemStyle.CssClass = "ColWidth54em";
            grdvwPoliticasVolDet.Columns.Add(lBFUnidades);

            #endregion

            // The guard works on the pair btnGuardar/htmlBtnGuardar. The confirm script built in
            // CargarArticulo undoes the swap by showing btnGuardar and hiding htmlBtnGuardar when
            // the user declines.
            TmspDeshabilitaDobleClick.DeshabilitarDobleClickBtn(this.btnGuardar, this.htmlBtnGuardar);
        }

        /// <summary>
        /// Handles a pick in the price-list grid. It puts the chosen price into the price box,
        /// converted into the order's currency when needed, marks the price as user-chosen, and
        /// recalculates and validates the line. On any error it rolls the line back and shows the
        /// message next to the price list.
        /// </summary>
        private void ListaPreciosSelected(int AIndice)
        {
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            OcultarTodosLosMensajes();

            // ValidarCamposPartida already rolls back and repaints the controls when it fails, so
            // nothing else is needed here.
            if (!ValidarCamposPartida()) { return; }

            decimal lPrecioDestino;
            // Currencies are matched by their symbol text. When they match, the row amount is used
            // as it stands.
            if (lPartida.Pedido.Moneda.Simbolo == grdvwPrecios.DataKeys[AIndice].Values["SimboloMonedaStr"].ToString())
            {
                lPrecioDestino = decimal.Parse(grdvwPrecios.DataKeys[AIndice].Values["Importe"].ToString());
            }
            else
            {
                TmspBoPrecio lPrecio = new TmspBoPrecio();
                // The price record is reloaded by Id only to learn its currency. The amount is
                // converted on the order's date, so the same row can give different prices on
                // orders with different dates.
                lPrecio.Recuperar(int.Parse(grdvwPrecios.DataKeys[AIndice].Values["Id"].ToString()), false);
                lPrecioDestino = TmspConversionCantidadMoneda.ConvierteImporte(decimal.Parse(grdvwPrecios.DataKeys[AIndice].Values["Importe"].ToString()),
                                                           lPrecio.Moneda,
                                                           lPartida.Pedido.Fecha,
                                                           lPartida.Pedido.Moneda, 0.01m);
            }
            txtbxPrecio.Text = lPrecioDestino.ToString("#,#0.00####");
            // Setting the flag makes GuardarPartida keep this picked price instead of recomputing
            // it from the calculator.
            CambioPrecio = true;
            lblBrowsePrecio.Text = txtbxPrecio.Text;

            try
            {
                // ValidarYRecalcularPartida copies the textboxes into the line and then runs
                // ValidarDatos. If either step throws, the handlers restore the snapshot and
                // repaint the controls from it.
                ValidarYRecalcularPartida();
                TmspFocoControl.MoverScroll(this, "TOP");
            }
            catch (TmspException e)
            {
                // The two handlers differ only in the message they show: MessageBrilalin for
                // TmspException and Message for any other exception.
                lPartida.RecuperarEstado();
                SetMensajeError(lblMensajeListaPrecios, e.MessageBrilalin);
                // Scrolls to the "listaprecios" position so the error label next to the grid is in
                // view.
                TmspFocoControl.MoverScroll(this, "listaprecios");
                PasarBoAControles();
            }
            catch (Exception e)
            {
                lPartida.RecuperarEstado();
                SetMensajeError(lblMensajeListaPrecios, e.Message);
                TmspFocoControl.MoverScroll(this, "listaprecios");
                PasarBoAControles();
            }
        }

        /// <summary>
        /// Going back from the search shows the calculation panel and buttons again. The extra
        /// panels return only if an article was already loaded.
        /// </summary>
        protected override void CancelarBusquedaElemento()
        {
            pnlCalculo.Visible = true;
            divBotones.Visible = true;
            if (lblDescProducto.Text != string.Empty)
            {
                VisibilidadPanelesExtra(true);
            }
            else
            {
                VisibilidadPanelesExtra(false);
            }
        }

        protected override void EstableceFocoInicialAlta()
        {
            usrctrlBuscador.SetFocoInicial();
        }

        /// <summary>
        /// When editing, the article is fixed and the search control is hidden, so focus starts on
        /// the quantity.
        /// </summary>
        protected override void EstableceFocoInicialEdicion()
        {
            TmspFocoControl.EstablecerFocoControl(txtbxCantidad, this.Page);
        }

        /// <summary>
        /// Sets up the edit mode controls. Holders of B62 get an editable price box and holders of
        /// B63 get editable discount parts and the recalc link; everyone else sees labels. The
        /// search is hidden because the line's article cannot change. The action buttons are hidden
        /// here and VisibilidadPanelesExtra turns them on later.
        /// </summary>
        protected override void InicioEdicion()
        {
            // Needs LeerPermisosUsuario to have stored the string first; if the ViewState entry is
            // missing, ToString throws.
            string lPermisos = ViewState["Permisos"].ToString();
            // Permission codes are stored side by side with no separator, so a presence test is a
            // substring search: "B61B63" contains "B63" but not "B62".
            if (lPermisos.IndexOf("B62", StringComparison.CurrentCulture) >= 0)
            {
                lblBrowsePrecio.Visible = false;
                txtbxPrecio.Visible = true;
            }
            else
            {
                lblBrowsePrecio.Visible = true;
                txtbxPrecio.Visible = false;
            }
            usrctrlBuscador.Visible = false;
            txtbxDescuento.Visible = true;
            txtbxCantidad.Visible = true;
            lblBrowseCantidad.Visible = false;
            lblBrowseDescuento.Visible = false;
            lnkbtnRecalcular.Visible = false;
            btnGuardar.Visible = false;
            btnGuardar.Text = "Guardar";
            btnEliminar.Visible = false;
            btnCancelar.Visible = false;
            lblNotas.Visible = false;
            txtbxNotas.Visible = true;
            anchorPoliticasVol.Visible = false;
            pnlPoliticasVol.Visible = false;

            // B63 switches the three discount parts and the total discount between textboxes and
            // labels. It also sets the recalc link here, though VisibilidadPanelesExtra may
            // override that.
            if (lPermisos.IndexOf("B63", StringComparison.CurrentCulture) >= 0)
            {
                txtbxDescuentosCliente.Visible = true;
                txtbxDescuentosProm.Visible = true;
                txtbxDescuentosVol.Visible = true;
                lblBrowseDsctoCte.Visible = false;
                lblBrowseDestoProm.Visible = false;
                lblBrowseDesctoVol.Visible = false;
                lnkbtnRecalcular.Visible = true;
                txtbxDescuento.Visible = true;
                lblBrowseDescuento.Visible = false;
            }
            else
            {
                txtbxDescuentosCliente.Visible = false;
                txtbxDescuentosProm.Visible = false;
                txtbxDescuentosVol.Visible = false;
                lblBrowseDsctoCte.Visible = true;
                lblBrowseDestoProm.Visible = true;
                lblBrowseDesctoVol.Visible = true;
                lnkbtnRecalcular.Visible = false;
                txtbxDescuento.Visible = false;
                lblBrowseDescuento.Visible = true;
            }
        }

        /// <summary>
        /// Browse mode is read-only whatever the permissions: every input is replaced by its label,
        /// and all action buttons and the volume-policy panel are hidden.
        /// </summary>
        protected override void InicioBrowse()
        {
            usrctrlBuscador.Visible = false;
            txtbxCantidad.Visible = false;
            txtbxPrecio.Visible = false;
            txtbxDescuento.Visible = false;
            lblBrowseCantidad.Visible = true;
            lblBrowsePrecio.Visible = true;
            lblBrowseDescuento.Visible = true;
            lnkbtnRecalcular.Visible = false;
            btnGuardar.Visible = false;
            btnEliminar.Visible = false;
            btnCancelar.Visible = false;
            lblNotas.Visible = true;
            txtbxNotas.Visible = false;
            txtbxDescuentosCliente.Visible = false;
            txtbxDescuentosProm.Visible = false;
            txtbxDescuentosVol.Visible = false;
            lblBrowseDsctoCte.Visible = true;
            lblBrowseDestoProm.Visible = true;
            lblBrowseDesctoVol.Visible = true;
            lnkbtnRecalcular.Visible = false;
            anchorPoliticasVol.Visible = false;
            pnlPoliticasVol.Visible = false;
        }

        /// <summary>
        /// Sets up the add mode controls. It follows the same permission rules as edit mode, but
        /// shows the article search. It also hides the product description and the tax-inclusive
        /// total row until an article is chosen.
        /// </summary>
        protected override void InicioAlta()
        {
            string lPermisos = ViewState["Permisos"].ToString();
            if (lPermisos.IndexOf("B62", StringComparison.CurrentCulture) >= 0)
            {
                lblBrowsePrecio.Visible = false;
                txtbxPrecio.Visible = true;
            }
            else
            {
                lblBrowsePrecio.Visible = true;
                txtbxPrecio.Visible = false;
            }
            usrctrlBuscador.Visible = true;
            txtbxCantidad.Visible = true;
            txtbxDescuento.Visible = true;
            lblBrowseCantidad.Visible = false;
            lblBrowseDescuento.Visible = false;
            lblTotalConImp.Visible = false;
            lblTotalConImpDesc.Visible = false;
            trConImpuestos.Visible = false;
            lnkbtnRecalcular.Visible = false;
            btnGuardar.Visible = false;
            btnGuardar.Text = "Guardar";
            btnEliminar.Visible = false;
            btnCancelar.Visible = false;
            lblNotas.Visible = false;
            txtbxNotas.Visible = true;
            anchorPoliticasVol.Visible = false;
            pnlPoliticasVol.Visible = false;
            divDescProducto.Visible = false;

            if (lPermisos.IndexOf("B63", StringComparison.CurrentCulture) >= 0)
            {
                txtbxDescuentosCliente.Visible = true;
                txtbxDescuentosProm.Visible = true;
                txtbxDescuentosVol.Visible = true;
                lblBrowseDsctoCte.Visible = false;
                lblBrowseDestoProm.Visible = false;
                lblBrowseDesctoVol.Visible = false;
                lnkbtnRecalcular.Visible = true;
                txtbxDescuento.Visible = true;
                lblBrowseDescuento.Visible = false;
            }
            else
            {
                txtbxDescuentosCliente.Visible = false;
                txtbxDescuentosProm.Visible = false;
                txtbxDescuentosVol.Visible = false;
                lblBrowseDsctoCte.Visible = true;
                lblBrowseDestoProm.Visible = true;
                lblBrowseDesctoVol.Visible = true;
                lnkbtnRecalcular.Visible = false;
                txtbxDescuento.Visible = false;
                lblBrowseDescuento.Visible = true;
            }
        }

        /// <summary>
        /// Copies the stored line's units and discount split (client, promotion, volume, total)
        /// into both the labels and the textboxes of the discount panel.
        /// </summary>
        private void LlenarDescuentos(TmspBoArticulo AArt)
        {
            TmspBoPedido lPedido = (TmspBoPedido)Session["Bo"];
            // Returns early in alta mode or when the order has no lines, because FIdPartida is
            // used below as an index into the existing lines.
            if (lPedido.ListaPartidas.Count == 0 || base.Request.QueryString["Modo"] == "alta") { return; }

            lblDescuentoUnidades.Text = lPedido.ListaPartidas[FIdPartida].Unidades.ToString("#,##0.#####");
            lblUVtaDesctos.Text = AArt.UVenta;
            lblBrowseDsctoCte.Text = lPedido.ListaPartidas[FIdPartida].PctjeDsctoCli.ToString("#,#0.00####");
            lblBrowseDestoProm.Text = lPedido.ListaPartidas[FIdPartida].PctjeDsctoPromo.ToString("#,#0.00####");
            lblBrowseDesctoVol.Text = lPedido.ListaPartidas[FIdPartida].PctjeDsctoVol.ToString("#,#0.00####");
            txtbxDescuentosCliente.Text = lPedido.ListaPartidas[FIdPartida].PctjeDsctoCli.ToString("#,#0.00####");
            txtbxDescuentosProm.Text = lPedido.ListaPartidas[FIdPartida].PctjeDsctoPromo.ToString("#,#0.00####");
            txtbxDescuentosVol.Text = lPedido.ListaPartidas[FIdPartida].PctjeDsctoVol.ToString("#,#0.00####");
            lblBrowseDesctoTotal.Text = lPedido.ListaPartidas[FIdPartida].PctjeDscto.ToString("#,#0.00####");
        }

        /// <summary>
        /// Binds the article's price lists to the grid. Without the branch scheme it uses every
        /// list; under the branch scheme it uses only the lists of the session's branch. With no
        /// lists the grid and count are hidden; otherwise the count label uses singular or plural,
        /// for example 3 gives "3 listas de precios".
        /// </summary>
        private void LlenarListasPrecios(TmspBoArticulo AArt)
        {
            TmspPrecioArticulo lPreciosArticulo = new TmspPrecioArticulo(AArt);

            List<TmspBoPrecio> ListaPrecios = null;
            int lIdDeSucursal = TmspStrgyVarGlobales.GetInstancia().SucursalId;
            TmspOperacionesSucursales lOperacionesSucursales = new TmspOperacionesSucursales();

            if (lOperacionesSucursales.VerificarSiSeEstaTrabajandoBajoElEsquemaDeSucursales() == false)
                ListaPrecios = lPreciosArticulo.ObtenerPrecios();
            else
                ListaPrecios = lPreciosArticulo.ObtenerListasDePreciosDeSucursal(lIdDeSucursal);

            if (ListaPrecios.Count == 0)
            {
                grdvwPrecios.Visible = false;
                lblTotalListaPrecios.Visible = false;
            }
            else
            {
                grdvwPrecios.Visible = true;
                grdvwPrecios.DataSource = ListaPrecios;
                grdvwPrecios.DataBind();

                lblTotalListaPrecios.Visible = true;
                if (ListaPrecios.Count == 1)
                {
                    lblTotalListaPrecios.Text = "1 lista de precios";
                }
                else
                {
                    lblTotalListaPrecios.Text = ListaPrecios.Count.ToString("#,##0") + " listas de precios";
                }
            }
        }

        /// <summary>
        /// Shows stock for the article. The agent's own warehouse goes into dedicated labels, and
        /// the grid lists only other warehouses that hold positive stock. The edit flag passed to
        /// GetExistenciaDisp is false only in browse mode.
        /// </summary>
        private void LlenarAlmacenes(TmspBoArticulo AArt)
        {
            try
            {
                // Obtener la sucursal de la sesión
                int sucursalId = TmspStrgyVarGlobales.GetInstancia().SucursalId;
                TdorreRel inventarios = new TdorreRel();
                DataTable lExist;
                bool lEdicion;

                lEdicion = (base.Request.QueryString["Modo"] != "browse");

                lExist = inventarios.GetExistenciaDisp(AArt, lEdicion);

                TmspBoUsuario lUsuario = TmspStrgyVarGlobales.GetInstancia().Usuario;
                TmspBoAgente lAgente = new TmspBoAgente();
                lAgente.RecuperarPorUsuarioBrilalin(lUsuario.Nombre, false);

                int lIdAlmacenAgente = lAgente.AlmacenId;

                // Rows.Find searches by the table's primary key, so the returned table must be
                // keyed on the warehouse id that matches the agent's AlmacenId.
                DataRow lRenAlma = lExist.Rows.Find(lIdAlmacenAgente);
                lblAlmacenAgente.Text = lRenAlma["NOMBRE"].ToString();
                decimal lExistencia = decimal.Parse(lRenAlma["EXISTENCIA"].ToString());

                // Negative stock is shown as zero: an existence of -3 shows "0".
                if (lExistencia < 0)
                {
                    lExistencia = 0;
                }

                lblExistenciaDisponible.Text = lExistencia.ToString("#,##0.#####");
                lblUmedExistDisp.Text = AArt.UVenta;
                // The agent's row is removed so that the grid lists only the other warehouses.
                lExist.Rows.Remove(lRenAlma);

                int i = 0;
                // The index moves on only when a row is kept, because RemoveAt shifts the next row
                // into position i. Stocks [5, 0, -2, 7] end as [5, 7].
                while ((lExist.Rows.Count > 0) && (i < lExist.Rows.Count))
                {
                    if (double.Parse(lExist.Rows[i]["EXISTENCIA"].ToString()) <= 0)
                    {
                        lExist.Rows.RemoveAt(i);
                    }
                    else
                    {
                        i++;
                    }
                }

                if (lExist.Rows.Count == 0)
                {
                    grdvwAlmacenes.Visible = false;
                    lblTotalAlmacenes.Visible = false;
                }
                else
                {
                    grdvwAlmacenes.Visible = true;
                    grdvwAlmacenes.DataSource = lExist;
                    grdvwAlmacenes.DataBind();

                    lblTotalAlmacenes.Visible = true;
                    // The count label uses singular for exactly one warehouse and a formatted
                    // plural otherwise.
                    if (lExist.Rows.Count == 1)
                    {
                        lblTotalAlmacenes.Text = "1 almacén";
                    }
                    else
                    {
                        lblTotalAlmacenes.Text = lExist.Rows.Count.ToString("#,##0") + " almacenes";
                    }
                }
            }
            catch (TmspException lEx)
            {
                throw (lEx);
            }
        }

        /// <summary>
        /// Other methods test lblDescProducto.Text to know whether an article is loaded, so
        /// clearing it here also means "no article".
        /// </summary>
        private void MostrarProducto(string AArticulo)
        {
            if (AArticulo == string.Empty)
            {
                divDescProducto.Visible = false;
                lblDescProducto.Text = string.Empty;
            }
            else
            {
                divDescProducto.Visible = true;
                lblDescProducto.Text = AArticulo;
            }
        }

        /// <summary>
        /// Starts a blank line for a new entry: the fields are cleared, a new line object is put in
        /// session, and the extra panels are hidden until an article is chosen.
        /// </summary>
        protected override void MostrarValoresInicialesAlta()
        {
            this.Title = "Añadir partida";
            MostrarProducto(string.Empty);
            PrepararNuevaPartida();
            VisibilidadPanelesExtra(false);
        }

        /// <summary>
        /// Points the session line at the order's line at FIdPartida and fills the read-only labels
        /// from it. No snapshot is taken in this mode.
        /// </summary>
        protected override void MostrarValoresInicialesBrowse()
        {
            TmspBoPedido lPedido = (TmspBoPedido)Session["Bo"];

            this.Title = "Editar partida";
            Session["DoctoPartida"] = lPedido.ListaPartidas[FIdPartida];
            MostrarProducto(lPedido.ListaPartidas[FIdPartida].NombreArticulo);
            lblUVta.Text = lPedido.ListaPartidas[FIdPartida].UVenta;
            lblBrowseDescuento.Text = lPedido.ListaPartidas[FIdPartida].PctjeDscto.ToString("#,#0.00####");
            lblBrowseCantidad.Text = lPedido.ListaPartidas[FIdPartida].Unidades.ToString("#,#0.#####");
            lblBrowsePrecio.Text = lPedido.ListaPartidas[FIdPartida].PrecioUnitario.ToString("#,#0.00####");
            lblNotas.Text = lPedido.ListaPartidas[FIdPartida].Notas;
            // The notes label and its caption are shown only when the line has notes.
            lblNotas.Visible = (lPedido.ListaPartidas[FIdPartida].Notas == string.Empty) ? false : true;
            lblNotasDesc.Visible = lblNotas.Visible;
            // Orders in the local currency show no symbol; other orders show the currency symbol
            // next to amounts.
            if (lPedido.Moneda.EsMonedaLocal)
            {
                lblMoneda.Text = string.Empty;
            }
            else
            {
                lblMoneda.Text = lPedido.Moneda.Simbolo;
            }
            CalculaTotalPartida();
            VisibilidadPanelesExtra(false);
        }

        /// <summary>
        /// Prepares the existing line for editing. The snapshot is taken before anything can
        /// change, so Cancel and any failed validation restore the values the line had on entering
        /// the page.
        /// </summary>
        protected override void MostrarValoresInicialesEdicion()
        {
            TmspBoPedido lPedido = (TmspBoPedido)Session["Bo"];

            this.Title = "Editar partida";
            Session["DoctoPartida"] = lPedido.ListaPartidas[FIdPartida];
            (lPedido.ListaPartidas[FIdPartida] as TmspBoPedidoPartida).GuardarEstado();
            MostrarProducto(lPedido.ListaPartidas[FIdPartida].NombreArticulo);
            lblUVta.Text = lPedido.ListaPartidas[FIdPartida].UVenta;
            PasarBoAControles();
            txtbxNotas.Text = lPedido.ListaPartidas[FIdPartida].Notas;
            if (lPedido.Moneda.EsMonedaLocal)
            {
                lblMoneda.Text = string.Empty;
            }
            else
            {
                lblMoneda.Text = lPedido.Moneda.Simbolo;
            }
            // With both flags false and the textboxes just filled from the line, this call mainly
            // refreshes the totals; a recalculation runs only if the parsed text differs from the
            // line's values.
            CalcularTotalModoEdicion(false, false);

            VisibilidadPanelesExtra(true);
        }

        /// <summary>
        /// Repaints every editable textbox and its browse label from the session line, then
        /// refreshes the totals. It is called after RecuperarEstado so that the screen shows the
        /// rolled-back values.
        /// </summary>
        private void PasarBoAControles()
        {
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            txtbxDescuento.Text = lPartida.PctjeDscto.ToString("#,#0.00####");
            lblBrowseDescuento.Text = txtbxDescuento.Text;
            txtbxCantidad.Text = lPartida.Unidades.ToString("#,#0.#####");
            lblBrowseCantidad.Text = txtbxCantidad.Text;
            txtbxPrecio.Text = lPartida.PrecioUnitario.ToString("#,#0.00####");
            lblBrowsePrecio.Text = lPartida.PrecioUnitario.ToString("#,#0.00####");
            txtbxDescuentosCliente.Text = lPartida.PctjeDsctoCli.ToString("#,#0.00####");
            lblBrowseDsctoCte.Text = txtbxDescuentosCliente.Text;
            txtbxDescuentosProm.Text = lPartida.PctjeDsctoPromo.ToString("#,#0.00####");
            lblBrowseDestoProm.Text = txtbxDescuentosProm.Text;
            txtbxDescuentosVol.Text = lPartida.PctjeDsctoVol.ToString("#,#0.00####");
            lblBrowseDesctoVol.Text = txtbxDescuentosVol.Text;
            lblDescuentoUnidades.Text = lPartida.Unidades.ToString("#,#0.#####");
            lblUVtaDesctos.Text = lPartida.Articulo.UVenta;
            lblBrowseDesctoTotal.Text = txtbxDescuento.Text;
            txtbxNotas.Text = lPartida.Notas;
            lblNotas.Text = txtbxNotas.Text;

            CalculaTotalPartida();
        }

        /// <summary>
        /// Central visibility switch for the action buttons and for the price-list, stock, discount
        /// and volume-policy panels. AVisibilidad is the requested state; permissions, mode,
        /// company preferences and whether an article is loaded can force a panel off. When an
        /// article is loaded it also reloads each panel's data.
        /// </summary>
        private void VisibilidadPanelesExtra(bool AVisibilidad)
        {
            //Recupero los permisos del botón que estan en ViewState y los guardo en la variable lPermisos
            string lPermisos = ViewState["Permisos"].ToString();

            // Buttons are always hidden in browse mode or before an article is loaded; Delete is
            // offered only in edit mode.
            if ((base.Request.QueryString["Modo"] == "browse") || (lblDescProducto.Text == string.Empty))
            {
                lnkbtnRecalcular.Visible = false;
                btnGuardar.Visible = false;
                btnCancelar.Visible = false;
                btnEliminar.Visible = false;
            }
            else
            {
                lnkbtnRecalcular.Visible = AVisibilidad;
                btnGuardar.Visible = AVisibilidad;
                btnCancelar.Visible = AVisibilidad;
                if (base.Request.QueryString["Modo"] == "edicion")
                {
                    btnEliminar.Visible = AVisibilidad;
                }
                else
                {
                    btnEliminar.Visible = false;
                }
            }

            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];
            TmspBoPreferenciasEmpresa lPreferencias = new TmspBoPreferenciasEmpresa();
            // Company preferences are read on every call; IntegVeConIn controls whether the stock
            // panel can appear at all.
            lPreferencias.Recuperar(false);

            #region "Lista de precios"

            //Otorgo la capacidad para desplegar los precios a cualquiera que cuente por lo menos con el permiso para ver B61
            if (lPermisos.IndexOf("B61", StringComparison.CurrentCulture) >= 0)
            {
                if (lblDescProducto.Text != string.Empty)
                {
                    LlenarListasPrecios(lPartida.Articulo);
                }
                // The panel is shown only when requested and the grid has rows. anchorPrecio and
                // lblPrecioDesc are alternatives: one is shown when the panel is visible and the
                // other when it is not.
                pnlListaPrecios.Visible = AVisibilidad && grdvwPrecios.Rows.Count > 0;

                if (AVisibilidad && grdvwPrecios.Rows.Count > 0)
                {
                    anchorPrecio.Visible = true;
                    lblPrecioDesc.Visible = false;
                }
                else
                {
                    anchorPrecio.Visible = false;
                    lblPrecioDesc.Visible = true;
                }
            }
            else
            {
                pnlListaPrecios.Visible = false;
                anchorPrecio.Visible = false;
                lblPrecioDesc.Visible = true;
            }

            #endregion

            #region "Existencias"

            // The stock panel needs the IntegVeConIn preference, an article that is storable or a
            // kit, and B65. If any of these is missing, the panel and its anchor are hidden and
            // the plain caption is shown.
            if (lPreferencias.IntegVeConIn)
            {
                if (lPartida.Articulo.EsAlmacenable || lPartida.Articulo.EsJuego)
                {
                    // Un usuario tiene acceso a ver las existencias solo si tiene los permisos
                    if (lPermisos.IndexOf("B65", StringComparison.CurrentCulture) >= 0)
                    {
                        if (lblDescProducto.Text != string.Empty)
                        {
                            LlenarAlmacenes(lPartida.Articulo);
                        }
                        pnlExistencias.Visible = AVisibilidad;

                        if (pnlExistencias.Visible)
                        {
                            anchorCantidad.Visible = true;
                            lblCantidadDesc.Visible = false;
                        }
                        else
                        {
                            anchorCantidad.Visible = false;
                            lblCantidadDesc.Visible = true;
                        }
                    }
                    else
                    {
                        pnlExistencias.Visible = false;
                        anchorCantidad.Visible = false;
                        lblCantidadDesc.Visible = true;
                    }
                }
                else
                {
                    pnlExistencias.Visible = false;
                    anchorCantidad.Visible = false;
                    lblCantidadDesc.Visible = true;
                }
            }
            else
            {
                pnlExistencias.Visible = false;
                anchorCantidad.Visible = false;
                lblCantidadDesc.Visible = true;
            }
            #endregion

            #region "Desctos"
            // Mostrar u ocultar la tabla con la información de descuentos
            if (lblDescProducto.Text != string.Empty)
            {
                LlenarDescuentos(lPartida.Articulo);
            }

            // Without B63, or in browse mode, the discount panel is read-only. It is shown only
            // when the line carries a non-zero total discount, and its recalc/apply buttons are
            // hidden.
            if ((lPermisos.IndexOf("B63", StringComparison.CurrentCulture) < 0)
                || (base.Request.QueryString["Modo"] == "browse"))
            {
                // A line with a 0% total discount hides the panel entirely; any other value shows
                // it.
                if (lPartida.PctjeDscto == 0)
                {
                    pnlDescuentos.Visible = false;
                    anchorDescuento.Visible = false;
                    lblDescuentoDesc.Visible = true;
                }
                else
                {
                    pnlDescuentos.Visible = true;
                }
                DivBotonesDesctos.Visible = false;
            }
            else
            {
                // With B63 outside browse mode, the panel and its buttons follow the requested
                // visibility.
                pnlDescuentos.Visible = AVisibilidad;
                DivBotonesDesctos.Visible = AVisibilidad;
            }

            // The anchor and caption pair is synced again from the panel's final state, which also
            // covers the branch above that only set the panel.
            if (pnlDescuentos.Visible)
            {
                anchorDescuento.Visible = true;
                lblDescuentoDesc.Visible = false;
            }
            else
            {
                anchorDescuento.Visible = false;
                lblDescuentoDesc.Visible = true;
            }
            #endregion

            // The volume-policy panel is handled last because it depends on the session line's
            // current total discount.
            PanelPoliticasVol();
        }

        /// <summary>
        /// Shows the volume-policy panel only in alta or edicion mode with an article loaded.
        /// MarcarDescuentoPorVolumen decides the anchor's visibility, and the panel copies it.
        /// </summary>
        private void PanelPoliticasVol()
        {
            if ((lblDescProducto.Text != string.Empty)
                && ((base.Request.QueryString["Modo"] == "alta")
                    || (base.Request.QueryString["Modo"] == "edicion")))
            {
                MarcarDescuentoPorVolumen();
                pnlPoliticasVol.Visible = anchorPoliticasVol.Visible;
            }
            else
            {
                pnlPoliticasVol.Visible = false;
            }
        }

        /// <summary>
        /// Fills the master page texts: location, shortened user name, and a title made of system
        /// and company. The home button is hidden while a new visit is being captured.
        /// </summary>
        protected override void SetParamsMasterPage()
        {
            base.SetParamsMasterPage();

            // The null check comes before the unboxing cast, since unboxing a missing entry would
            // throw.
            if ((Session["CapturandoNuevaVisita"] != null) && ((bool)Session["CapturandoNuevaVisita"]))
            {
                this.FMostrarBotonInicio = false;
            }

            this.TextoPathUbicacion = "Partida de pedido";
            // Names longer than 9 characters are cut to 9 and given "...": "administrador" shows
            // as "administr...".
            if (TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Length > 9)
            {
                this.TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre.Substring(0, 9)
                                         + "...";
            }
            else
            {
                this.TextoUsuarioConectado = TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre;
            }
            this.FTituloPagina = TmspStrgyVarGlobales.GetInstancia().Sistema
                                       + " - "
                                       + TmspStrgyVarGlobales.GetInstancia().Empresa;
        }

        /// <summary>
        /// Resets only the displayed fields to zero or empty; it does not touch the session line.
        /// </summary>
        private void BorrarCampos()
        {
            MostrarProducto(string.Empty);
            lblUVta.Text = string.Empty;
            lblTotal.Text = "0.00";
            lblTotalConImp.Text = "0.00";
            txtbxCantidad.Text = "0";
            txtbxDescuento.Text = "0.00";
            lblBrowseDescuento.Text = "0.00";
            txtbxPrecio.Text = "0.00";
            lblBrowsePrecio.Text = "0.00";
            txtbxNotas.Text = string.Empty;
            lblNotas.Text = txtbxNotas.Text;
            lblMoneda.Text = string.Empty;
        }

        /// <summary>
        /// Tells the base page which page to return to, which label gets messages, and that the
        /// search control looks up articles.
        /// </summary>
        protected override void SetParamsCRUDDetalle()
        {
            FPageDocumentoNombre = "TmspPagePedido.aspx";
            base.LabelMensajes = lblMensaje;
            FUCBuscador = usrctrlBuscador;
            FUCBuscador.TypeBuscador = typeof(TmspBuscadorArticulos);
        }

        /// <summary>
        /// Puts a new line for the session order into session, placed after the existing lines. It
        /// is not added to the order until GuardarPartida succeeds.
        /// </summary>
        private void PrepararNuevaPartida()
        {
            TmspBoPedido lPedido = (TmspBoPedido)Session["Bo"];

            BorrarCampos();

            Session["DoctoPartida"] = new TmspBoPedidoPartida(lPedido);
            (Session["DoctoPartida"] as TmspBoPedidoPartida).Posicion = lPedido.ListaPartidas.Count + 1;

            TmspDeshabilitaDobleClick.DeshabilitarDobleClickBtn(this.btnGuardar, this.htmlBtnGuardar);

            // Clearing the flag keeps a price chosen for an earlier line from being reused for
            // this one.
            CambioPrecio = false;
        }

        /// <summary>
        /// Loads the article chosen in the search into the session line and fills the form, with
        /// price and discount computed by the calculators. Articles with status "V" or "S" are
        /// handled as suspended from sales: without B64 they are refused; with B64 the save button
        /// asks for confirmation.
        /// </summary>
        private void CargarArticulo(int AId, string ACantidad)
        {
            TmspDeshabilitaDobleClick.DeshabilitarDobleClickBtn(this.btnGuardar, this.htmlBtnGuardar);

            //Recupero los permisos del botón que estan en ViewState y los guardo en la variable lPermisos
            string lPermisos = ViewState["Permisos"].ToString();

            TmspBoArticulo lArti = new TmspBoArticulo();
            TmspBoPedidoPartida lPartida;
            lArti.Recuperar(AId, false);

            if (lArti.Estatus == "V" || lArti.Estatus == "S")
            {
                if (lPermisos.IndexOf("B64", StringComparison.CurrentCulture) < 0)
                {
                    MostrarResultadosBusqueda();
                    SetMensajeError("El artículo está suspendido de ventas. No es posible agregarlo al pedido.");
                    return;
                }
                else
                {
                    // The confirm script is appended after whatever the double-click guard put in
                    // OnClientClick. If the user declines, it shows btnGuardar again, hides
                    // htmlBtnGuardar and returns false so the postback does not happen.
                    btnGuardar.OnClientClick += " var lResp = confirm('El artículo está suspendido de ventas.  ¿Desea agregarlo al pedido?'); "
                                             + "if (lResp) "
                                             +   "{ "
                                             +    "   return (true) "
                                             +   " } "
                                             + " else " +
                                             " { "
                                             + "   document.getElementById('"+ this.btnGuardar.ClientID + "').style.display = 'inline';document.getElementById('"+ this.htmlBtnGuardar.ClientID + "').style.display = 'none';" + "  return (false) " +
                                             " }";
                }
            }

            MostrarProducto(lArti.Nombre);
            lblUVta.Text = lArti.UVenta;

            // The quantity text comes from the search while the line's units are set to 1.
            // CalcularTotalModoEdicion then sees the difference and copies the quantity into the
            // line: with "5", units go from 1 to 5 and the discount is calculated for 5.
            txtbxCantidad.Text = ACantidad;
            txtbxDescuento.Text = "0.00";
            lblBrowseDescuento.Text = "0.00";
            // The price box is set to zero before the call so that it parses; ARecalcPrecio then
            // replaces the value with the calculator's price.
            txtbxPrecio.Text = "0.00";
            lblBrowsePrecio.Text = "0.00";
            lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];
            lPartida.Articulo = lArti;
            lPartida.Unidades = 1;

            CalcularTotalModoEdicion(true, true);
            if (lPartida.Pedido.Moneda.EsMonedaLocal)
            {
                lblMoneda.Text = string.Empty;
            }
            else
            {
                lblMoneda.Text = lPartida.Pedido.Moneda.Simbolo;
            }

            // In alta mode the snapshot is taken after the article, price and discount are set, so
            // later rollbacks return to this calculated state rather than to an empty line.
            if (base.Request.QueryString["Modo"] == "alta")
            {
                lPartida.GuardarEstado();
            }
        }

        /// <summary>
        /// Works out the discount the calculator gives for 999999999 units of the article. The
        /// volume-policy panel is shown only when that discount is above the line's current total
        /// discount and at least one volume policy is in force.
        /// </summary>
        private void MarcarDescuentoPorVolumen()
        {
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];
            TmspCalcDsctoArtSp lCalc = new TmspCalcDsctoArtSp();
            lCalc.Cliente = lPartida.Pedido.Cliente;
            lCalc.Fecha = lPartida.Pedido.Fecha;
            lCalc.Hora = lPartida.Pedido.Fecha;
            lCalc.IdDeSucursal = TmspStrgyVarGlobales.GetInstancia().SucursalId;
            lCalc.CalcDscto(lPartida.Articulo, 999999999m);
            decimal lPctjeDscto = lCalc.Descuento;

            TmspPoliticasDesctosVigentesSp lPoliticaVol = new TmspPoliticasDesctosVigentesSp();
            lPoliticaVol.Articulo = lPartida.Articulo;
            lPoliticaVol.Cliente = lPartida.Pedido.Cliente;
            lPoliticaVol.Fecha = lPartida.Pedido.Fecha;
            lPoliticaVol.IdDeSucursal = TmspStrgyVarGlobales.GetInstancia().SucursalId;       

            if ((lPctjeDscto > lPartida.PctjeDscto) && (lPoliticaVol.PoliticasVigentesVol.Count > 0))
            {
                anchorPoliticasVol.Visible = true;
                pnlPoliticasVol.Visible = true;
                LlenarPoliticasVol();
            }
            else
            {
                anchorPoliticasVol.Visible = false;
                pnlPoliticasVol.Visible = false;
            }
        }

        /// <summary>
        /// Binds the policies in force for the line's article, client, date and branch, then loads
        /// the tiers of the first one to match the grid's SelectedIndex of 0. It indexes element 0,
        /// so it relies on MarcarDescuentoPorVolumen calling it only when the list is not empty.
        /// </summary>
        private void LlenarPoliticasVol()
        {
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            TmspPoliticasDesctosVigentesSp lPoliticaVol = new TmspPoliticasDesctosVigentesSp();
            lPoliticaVol.Articulo = lPartida.Articulo;
            lPoliticaVol.Cliente = lPartida.Pedido.Cliente;
            lPoliticaVol.Fecha = lPartida.Pedido.Fecha;
            lPoliticaVol.IdDeSucursal = TmspStrgyVarGlobales.GetInstancia().SucursalId;

            grdvwPoliticasVol.DataSource = lPoliticaVol.PoliticasVigentesVol;
            grdvwPoliticasVol.DataBind();

            int i = lPoliticaVol.PoliticasVigentesVol[0].Id;
            LlenarPoliticaVolDet(i);
        }

        /// <summary>
        /// Uses the price calculator kept in Session["CalcPrecioArtCli"], which must already exist.
        /// It sets client, date, destination currency and branch from the order and session, then
        /// writes the article's unit price into the line.
        /// </summary>
        private void CalcularPrecioUnitario(TmspBoPedidoPartida APartida)
        {
            TmspCalcPrecioArtCliSp lCalc = (TmspCalcPrecioArtCliSp)Session["CalcPrecioArtCli"];
            lCalc.Cliente = APartida.Pedido.Cliente;
            lCalc.Fecha = APartida.Pedido.Fecha;
            lCalc.MonedaDestino = APartida.Pedido.Moneda;
            lCalc.IdDeSucursal = TmspStrgyVarGlobales.GetInstancia().SucursalId;
            lCalc.CalcPrecio(APartida.Articulo);
            APartida.PrecioUnitario = lCalc.PrecioUnitario;
        }

        /// <summary>
        /// Calculo de Descuentos con el Componente
        /// </summary>
        /// <param name="APartida">Partida de la cual partiran los datos para calcular el descuento</param>
        public void CalcularDescuento(TmspBoPedidoPartida APartida)
        {
            // The discount calculator comes from Session["CalcDsctoArt"] and must already exist.
            // Fecha gets only the date part of the order timestamp and Hora gets the full
            // timestamp.
            TmspCalcDsctoArtSp lCalc = (TmspCalcDsctoArtSp)Session["CalcDsctoArt"];
            
            lCalc.Cliente = APartida.Pedido.Cliente;
            lCalc.Fecha = APartida.Pedido.Fecha.Date;
            lCalc.Hora = APartida.Pedido.Fecha;
            lCalc.IdDeSucursal = TmspStrgyVarGlobales.GetInstancia().SucursalId;

            lCalc.CalcDscto(APartida.Articulo, APartida.Unidades);

            #region "Calcular precio unitario y descuento ante la política de volumen"

            //Solo si el cálculo encontró un precio unitario capturado por política de volumen, usarlo,
            //es decir, no recalcular.
            if ((lCalc.PrecioUnitario > 0) && lCalc.AplicaDsctoVol)
            {
                APartida.PrecioUnitario = lCalc.PrecioUnitario;
            }

            //Si el calculador topó el descuento, recalcular descuentos en el orden en que se topa.
            if (lCalc.FueTopado)
            {
                // When the calculator capped the discount, the whole capped value is put on the
                // client part: a cap of 20 gives total 20, client 20, promotion 0 and volume 0.
                APartida.PctjeDscto = lCalc.Descuento;
                APartida.PctjeDsctoCli = lCalc.Descuento;
                APartida.PctjeDsctoVol = 0.0m;
                APartida.PctjeDsctoPromo = 0.0m;
            }
            else
            {
                // Otherwise each part is taken from the calculator's typed breakdown. The switch
                // has no default, so a part whose code is absent keeps the value the line already
                // had.
                APartida.PctjeDscto = lCalc.Descuento;
                foreach (TmspTipoDscto lTipoDscto in lCalc.DescuentoTipos)
                {
                    switch (lTipoDscto.Tipo)
                    {
                        case "C":
                            APartida.PctjeDsctoCli = lTipoDscto.Descuento;
                            break;
                        case "P":
                            APartida.PctjeDsctoPromo = lTipoDscto.Descuento;
                            break;
                        case "V":
                            APartida.PctjeDsctoVol = lTipoDscto.Descuento;
                            break;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Writes the form into the session line and saves it. It validates the number format of
        /// quantity, price and discount, copies them into the line, and runs the line's own
        /// ValidarDatos. In alta mode the line is added to the order and the form resets for
        /// another; in edit mode a fresh snapshot is taken and the page returns to the order.
        /// </summary>
        private void GuardarPartida()
        {
            TmspBoPedido lPedido = (TmspBoPedido)Session["Bo"];
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            OcultarMensaje();

            TmspValidaTextBox lValidaTxt = new TmspValidaTextBox(txtbxCantidad, lblMensaje,
                                                                "Unidades",
                                                                 BrilalinComun.TmspCommon.TmspNaturalezaType.Positiva,
                                                                 BrilalinComun.TmspCommon.TmspCardinalityType.Unaria);
            try
            {
                // Each failed check returns at once; the validator was given lblMensaje as its
                // message label.
                lValidaTxt.ValidaDouble();
            }
            catch (TmspException)
            {
                return;
            }

            lValidaTxt.SetTextBox(txtbxPrecio);
            lValidaTxt.SetEtiqueta("Precio");
            try
            {
                lValidaTxt.ValidaDouble();
            }
            catch (TmspException)
            {
                return;
            }

            lValidaTxt.SetTextBox(txtbxDescuento);
            lValidaTxt.SetEtiqueta("Descuento");
            try
            {
                lValidaTxt.ValidaDouble();
            }
            catch (TmspException)
            {
                return;
            }

            lPartida.ClaveArticulo = lPartida.Articulo.Clave;
            lPartida.PctjeDscto = decimal.Parse(txtbxDescuento.Text.Trim());
            lPartida.Unidades = decimal.Parse(txtbxCantidad.Text.Trim());
            // Example: a typed 12.50, which set the flag through TextChanged, is stored as the
            // price. Without the flag, the textbox is ignored and the calculator's price is used.
            if (CambioPrecio)
            {
                lPartida.PrecioUnitario = decimal.Parse(txtbxPrecio.Text.Trim());
            }
            else
            {
                CalcularPrecioUnitario(lPartida);
            }
            lPartida.Notas = txtbxNotas.Text;

            try
            {
                //Validar datos de la partida
                lPartida.ValidarDatos();
            }
            catch (TmspException e)
            {
                SetMensajeError(e.MessageBrilalin);
                // On failure the line goes back to its last snapshot and the form is repainted
                // from it, so a half-applied edit is never left in session.
                lPartida.RecuperarEstado();
                PasarBoAControles();
                return;
            }
            catch (Exception e)
            {
                SetMensajeError(e.Message);
                lPartida.RecuperarEstado();
                PasarBoAControles();
                return;
            }

            if (base.Request.QueryString["Modo"] == "alta")
            {
                //Guardar partida en el pedido
                lPedido.AddPartida(lPartida);
                InicioAlta();
                MostrarValoresInicialesAlta();
                EstableceFocoInicialAlta();
            }
            else
            {
                // The snapshot must be taken before RegresarPaginaAnterior, because that method
                // calls RecuperarEstado; with a fresh snapshot, the restore keeps the saved values
                // instead of undoing them.
                lPartida.GuardarEstado();
                RegresarPaginaAnterior();
            }
        }

        /// <summary>
        /// Returns to the order page after restoring the session line to its last snapshot. It
        /// passes LeerBd=false and DesdePartida=true; alta and edicion both open the order in edit
        /// mode, browse opens it in browse mode, and any other mode does not redirect.
        /// </summary>
        protected override void RegresarPaginaAnterior()
        {
            ((TmspBoPedidoPartida)Session["DoctoPartida"]).RecuperarEstado();

            if ((base.Request.QueryString["Modo"] == "edicion") || (base.Request.QueryString["Modo"] == "alta"))
            {
                base.Response.Redirect(FPageDocumentoNombre + "?LeerBd=false&Modo=edicion&Id=0&DesdePartida=true");
            }
            else if (base.Request.QueryString["Modo"] == "browse")
            {
                base.Response.Redirect(FPageDocumentoNombre + "?LeerBd=false&Modo=browse&Id=0&DesdePartida=true");
            }
        }

        protected void btnGuardar_Click(object sender, EventArgs e)
        {
            // Save button: validation, recalculation and saving all go through GuardarSelected.
            GuardarSelected();
        }

        /// <summary>
        /// Normalises and range-checks the inputs, recalculates only what the inputs require, then
        /// saves.
        /// </summary>
        private void GuardarSelected()
        {
            OcultarTodosLosMensajes();
            if (ValidarCamposPartida())
            {
                CalcularTotalModoEdicion(false, false);
                GuardarPartida();
            }
        }

        /// <summary>
        /// Copies the textboxes into the session line and recomputes price and discount as asked.
        /// The change flags are worked out before the line is overwritten, by comparing the line's
        /// old units and discount with the textboxes. A changed quantity, or ARecalcDscto, triggers
        /// a full discount calculation; a discount typed by hand, with the quantity unchanged,
        /// replaces the split.
        /// </summary>
        private void CalcularTotalModoEdicion(bool ARecalcPrecio, bool ARecalcDscto)
        {
            bool lCambioCantidad = false;
            bool lCambioDescuento = false;
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            // decimal.Parse uses its default number style, which accepts the group separators
            // these textboxes are formatted with, such as "1,250.5".
            if (lPartida.Unidades != decimal.Parse(txtbxCantidad.Text)) { lCambioCantidad = true; }
            if (lPartida.PctjeDscto != decimal.Parse(txtbxDescuento.Text)) { lCambioDescuento = true; }

            lPartida.Unidades = decimal.Parse(txtbxCantidad.Text);
            lPartida.PrecioUnitario = decimal.Parse(txtbxPrecio.Text);
            lPartida.PctjeDscto = decimal.Parse(txtbxDescuento.Text);

            // ARecalcPrecio asks the calculator for the catalog price, replacing whatever the
            // price box held.
            if (ARecalcPrecio)
            {
                CalcularPrecioUnitario(lPartida);
                txtbxPrecio.Text = lPartida.PrecioUnitario.ToString("#,#0.00####");
                lblBrowsePrecio.Text = txtbxPrecio.Text;
            }
            // A new quantity can move the line into another volume tier, and CalcularDescuento may
            // also replace the price. For example, going from 10 to 50 units recalculates the
            // discount for 50.
            if (ARecalcDscto | lCambioCantidad)
            {
                CalcularDescuento(lPartida);
                txtbxPrecio.Text = lPartida.PrecioUnitario.ToString("#,#0.00####");
                txtbxDescuento.Text = lPartida.PctjeDscto.ToString("#,#0.00####");
                lblBrowseDescuento.Text = txtbxDescuento.Text;
                lblBrowseDesctoTotal.Text = lPartida.PctjeDscto.ToString("#,#0.00####");
                //Descuento por cliente
                txtbxDescuentosCliente.Text = lPartida.PctjeDsctoCli.ToString("#,#0.00####");
                //Descuento por promoción
                txtbxDescuentosProm.Text = lPartida.PctjeDsctoPromo.ToString("#,#0.00####");
                txtbxDescuentosVol.Text = lPartida.PctjeDsctoVol.ToString("#,#0.00####");
                lblBrowseDsctoCte.Text = txtbxDescuentosCliente.Text;
                lblBrowseDestoProm.Text = txtbxDescuentosProm.Text;
                lblBrowseDesctoVol.Text = txtbxDescuentosVol.Text;
                lblDescuentoUnidades.Text = lPartida.Unidades.ToString("#,#0.#####");
                lblUVtaDesctos.Text = lPartida.Articulo.UVenta;
            }
            else if (lCambioDescuento)
            {
                lPartida.PctjeDscto = decimal.Parse(txtbxDescuento.Text);
                lPartida.PctjeDsctoCli = decimal.Parse(txtbxDescuento.Text);
                lPartida.PctjeDsctoPromo = 0.0m;
                lPartida.PctjeDsctoVol = 0.0m;
                //Pasar Bo a Controles
                lblBrowseDesctoTotal.Text = lPartida.PctjeDscto.ToString("#,#0.00####");
                txtbxDescuentosCliente.Text = lPartida.PctjeDsctoCli.ToString("#,#0.00####");
                txtbxDescuentosProm.Text = lPartida.PctjeDsctoPromo.ToString("#,#0.00####");
                txtbxDescuentosVol.Text = lPartida.PctjeDsctoVol.ToString("#,#0.00####");
                lblBrowseDsctoCte.Text = txtbxDescuentosCliente.Text;
                lblBrowseDestoProm.Text = txtbxDescuentosProm.Text;
                lblBrowseDesctoVol.Text = txtbxDescuentosVol.Text;
                lblDescuentoUnidades.Text = lPartida.Unidades.ToString("#,#0.#####");
                lblUVtaDesctos.Text = lPartida.Articulo.UVenta;
            }

            CalculaTotalPartida();
        }

        /// <summary>
        /// Shows the line's ImporteNeto as the total, then works out a tax-inclusive amount. Gross
        /// is rounded first, then the discount on it, then taxes are added. Example: 4 × 25.00 =
        /// 100.00, 10% gives 10.00, and taxes of 14.40 give 104.40. The extra row appears only
        /// outside browse mode and only when this amount differs from ImporteNeto.
        /// </summary>
        private void CalculaTotalPartida()
        {
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            lblTotal.Text = String.Format("{0:#,#0.00}", lPartida.ImporteNeto);

            TmspCalcImpuestosPartida lCalcImp = new TmspCalcImpuestosPartida();

            lCalcImp.CalcularImpuestos(lPartida, lPartida.Pedido.ImpuestoSustituido, lPartida.Pedido.ImpuestoSustituto, lPartida.Pedido.Cliente);

            decimal lImporteBruto = TmspNumFuncs.RoundMin(lPartida.Unidades * lPartida.PrecioUnitario, 0.01m);
            decimal lImporteDesc = TmspNumFuncs.RoundMin(lImporteBruto * (lPartida.PctjeDscto / 100.0m), 0.01m);

            decimal lImporteNet = lImporteBruto - lImporteDesc + lCalcImp.TotalImpuestosPartida;


            if ((base.Request.QueryString["Modo"] != "browse") && (lPartida.ImporteNeto != lImporteNet))
            {
                lblTotalConImp.Text = String.Format("{0:#,#0.00}", lImporteNet);
                lblTotalConImp.Visible = true;
                lblTotalConImpDesc.Visible = true;
                trConImpuestos.Visible = true;
            }
            else
            {
                lblTotalConImp.Visible = false;
                lblTotalConImpDesc.Visible = false;
                trConImpuestos.Visible = false;
            }
        }

        /// <summary>
        /// Range-checks the three general textboxes and then rewrites them in a standard format.
        /// Quantity must be a positive number from 0.00001 to 9999999999999, price from 0 to
        /// 9999999999999.999999, and discount from 0 to 100. The first failure rolls the line back,
        /// repaints the form and returns false.
        /// </summary>
        private bool ValidarCamposPartida()
        {
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            OcultarMensaje();
            TmspValidaTextBox lValidaTxt = new TmspValidaTextBox(txtbxCantidad, lblMensaje,
                                                                "Unidades",
                                                                 BrilalinComun.TmspCommon.TmspNaturalezaType.Positiva,
                                                                 BrilalinComun.TmspCommon.TmspCardinalityType.Unaria);
            try
            {
                lValidaTxt.ValidaDouble();
                lValidaTxt.ValidaRango(0.00001m, 9999999999999.0m);
            }
            catch (TmspException )
            {
                lPartida.RecuperarEstado();
                PasarBoAControles();
                return false;
            }

            lValidaTxt.SetTextBox(txtbxPrecio);
            lValidaTxt.SetEtiqueta("Precio");
            // Price uses the General sign and cardinality rules instead of Positiva/Unaria, and
            // the discount check keeps them because they are not reset.
            lValidaTxt.SetNaturaleza(TmspCommon.TmspNaturalezaType.General);
            lValidaTxt.SetNumero(TmspCommon.TmspCardinalityType.General);
            try
            {
                lValidaTxt.ValidaDouble();
                lValidaTxt.ValidaRango(0, 9999999999999.999999m);
            }
            catch (TmspException )
            {
                lPartida.RecuperarEstado();
                PasarBoAControles();
                return false;
            }

            lValidaTxt.SetTextBox(txtbxDescuento);
            lValidaTxt.SetEtiqueta("Descuento");
            try
            {
                lValidaTxt.ValidaDouble();
                lValidaTxt.ValidaRango(0, 100);
            }
            catch (TmspException )
            {
                lPartida.RecuperarEstado();
                PasarBoAControles();
                return false;
            }

            // Normalises the text after validation: "1250.5" becomes "1,250.5", a price of "3"
            // becomes "3.00", and a discount of "7.5" becomes "7.50", with no group separator.
            txtbxCantidad.Text = decimal.Parse(txtbxCantidad.Text).ToString("#,##0.#####");
            txtbxPrecio.Text = decimal.Parse(txtbxPrecio.Text).ToString("#,##0.00####");
            txtbxDescuento.Text = decimal.Parse(txtbxDescuento.Text).ToString("#0.00####");
            return true;
        }

        /// <summary>
        /// Previews the combined discount from the three parts without touching the session line.
        /// Client 10 and promotion 5 give 0.9 × 0.95 = 0.855, shown as 14.50.
        /// </summary>
        private void RecalcularPanelDesctosSelected()
        {
            // Empty parts are treated as 0.00, so they pass validation and count as no discount.
            ReemplazaCadenaVacia(txtbxDescuentosCliente);
            ReemplazaCadenaVacia(txtbxDescuentosProm);
            ReemplazaCadenaVacia(txtbxDescuentosVol);

            if (!ValidarCamposDescuento())
            {
                TmspFocoControl.MoverScroll(this, "descuentos");
                return;
            }

            decimal lFactor = 1.0m;
            ActualizaFactorDescuento(decimal.Parse(txtbxDescuentosCliente.Text), ref lFactor);
            ActualizaFactorDescuento(decimal.Parse(txtbxDescuentosProm.Text), ref lFactor);
            ActualizaFactorDescuento(decimal.Parse(txtbxDescuentosVol.Text), ref lFactor);

            lblBrowseDesctoTotal.Text = ((1 - lFactor) * 100).ToString("##0.00####");
            txtbxDescuentosCliente.Text = decimal.Parse(txtbxDescuentosCliente.Text).ToString("#,#0.00####");
            lblBrowseDsctoCte.Text = txtbxDescuentosCliente.Text;
            txtbxDescuentosProm.Text = decimal.Parse(txtbxDescuentosProm.Text).ToString("#,#0.00####");
            lblBrowseDestoProm.Text = txtbxDescuentosProm.Text;
            txtbxDescuentosVol.Text = decimal.Parse(txtbxDescuentosVol.Text).ToString("#,#0.00####");
            lblBrowseDesctoVol.Text = txtbxDescuentosVol.Text;

            TmspFocoControl.MoverScroll(this, "descuentos");
        }

        /// <summary>
        /// Copies the form into the line, recomputing only what changed, then runs the line's own
        /// validation; callers catch whatever it throws.
        /// </summary>
        private void ValidarYRecalcularPartida()
        {
            CalcularTotalModoEdicion(false, false);
            ((TmspBoPedidoPartida)Session["DoctoPartida"]).ValidarDatos();
        }

        protected void btnEliminar_Click(object sender, EventArgs e)
        {
            // Delete button: removes the line at FIdPartida and returns to the order.
            BorrarDetalle(FIdPartida);
        }

        /// <summary>
        /// Removes the line at the given index from the session order, writes the order back, and
        /// returns to the order page.
        /// </summary>
        protected override void BorrarDetalle(int APartida)
        {
            TmspBoPedido lPedido = (TmspBoPedido)Session["Bo"];

            lPedido.RemovePartida((TmspBoPedidoPartida)lPedido.ListaPartidas[APartida]);
            Session["Bo"] = lPedido;

            RegresarPaginaAnterior();
        }

        private void ReemplazaCadenaVacia(TextBox ATextBox)
        {
            if (ATextBox.Text == string.Empty)
            {
                ATextBox.Text = "0.00";
            }
        }

        /// <summary>
        /// Applies the three discount parts from the discount panel to the session line. Both the
        /// panel and the general fields are validated first. The parts are combined into the total,
        /// the line is validated, and the form, totals and volume-policy panel are refreshed; on
        /// failure the line is rolled back and the message shows in the discount panel.
        /// </summary>
        private void AplicarPanelDesctosSelected()
        {
            OcultarTodosLosMensajes();

            ReemplazaCadenaVacia(txtbxDescuentosCliente);
            ReemplazaCadenaVacia(txtbxDescuentosProm);
            ReemplazaCadenaVacia(txtbxDescuentosVol);

            // The || stops after the first failure, so the general fields are checked only when
            // the discount parts pass.
            if (!(ValidarCamposDescuento()) || !ValidarCamposPartida())
                return;

            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            lPartida.PrecioUnitario = decimal.Parse(txtbxPrecio.Text);
            lPartida.PctjeDsctoCli = decimal.Parse(txtbxDescuentosCliente.Text);
            lPartida.PctjeDsctoPromo = decimal.Parse(txtbxDescuentosProm.Text);
            lPartida.PctjeDsctoVol = decimal.Parse(txtbxDescuentosVol.Text);

            decimal lFactorDesc = 1.0m;
            ActualizaFactorDescuento(lPartida.PctjeDsctoCli, ref lFactorDesc);
            ActualizaFactorDescuento(lPartida.PctjeDsctoPromo, ref lFactorDesc);
            ActualizaFactorDescuento(lPartida.PctjeDsctoVol, ref lFactorDesc);
            // Parts are compounded, not added: 10, 5 and 0 give (1 − 0.9 × 0.95) × 100 = 14.5.
            lPartida.PctjeDscto = (1.0m - lFactorDesc) * 100;

            try
            {
                lPartida.ValidarDatos();
            }
            catch (TmspException e)
            {
                lPartida.RecuperarEstado();
                PasarBoAControles();
                SetMensajeError(lblMensajeDescuentos, e.MessageBrilalin);
                TmspFocoControl.MoverScroll(this, "descuentos");
                return;
            }

            lblBrowseDesctoTotal.Text = lPartida.PctjeDscto.ToString("#,#0.00####");
            txtbxDescuento.Text = lPartida.PctjeDscto.ToString("#,#0.00####");
            lblBrowseDescuento.Text = txtbxDescuento.Text;
            txtbxDescuentosCliente.Text = lPartida.PctjeDsctoCli.ToString("#,#0.00####");
            lblBrowseDsctoCte.Text = txtbxDescuentosCliente.Text;
            txtbxDescuentosProm.Text = lPartida.PctjeDsctoPromo.ToString("#,#0.00####");
            lblBrowseDestoProm.Text = txtbxDescuentosProm.Text;
            txtbxDescuentosVol.Text = lPartida.PctjeDsctoVol.ToString("#,#0.00####");
            lblBrowseDesctoVol.Text = txtbxDescuentosVol.Text;
            // Because txtbxDescuento now equals the line's total, the branch for a hand-typed
            // discount is skipped. A quantity that differs from the line would still trigger a
            // full recalculation that replaces these parts.
            CalcularTotalModoEdicion(false, false);

            // The applied discount changes the comparison MarcarDescuentoPorVolumen makes, so the
            // policy panel is re-evaluated.
            PanelPoliticasVol();

            TmspFocoControl.MoverScroll(this, "TOP");
        }

        /// <summary>
        /// Handles the general recalc link: validates the fields, copies them into the line and
        /// runs the line's validation, rolling back on any error. The volume-policy panel and the
        /// scroll-to-top run in every case.
        /// </summary>
        private void RecalcularPanelGralSelected()
        {
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            OcultarTodosLosMensajes();

            if (ValidarCamposPartida())
            {
                try
                {
                    ValidarYRecalcularPartida();
                }
                catch (TmspException e)
                {
                    lPartida.RecuperarEstado();
                    PasarBoAControles();
                    SetMensajeError(e.MessageBrilalin);
                }
                catch (Exception e)
                {
                    lPartida.RecuperarEstado();
                    PasarBoAControles();
                    SetMensajeError(e.Message);
                }
            }

            PanelPoliticasVol();
            TmspFocoControl.MoverScroll(this, "TOP");
        }

        /// <summary>
        /// Clears the three message labels: general, discounts and price list.
        /// </summary>
        private void OcultarTodosLosMensajes()
        {
            OcultarMensaje(lblMensajeDescuentos);
            OcultarMensaje(lblMensaje);
            OcultarMensaje(lblMensajeListaPrecios);
        }

        /// <summary>
        /// Checks that each discount part is a number from 0 to 100, with messages in the discount
        /// panel's label. The first failure rolls the line back, repaints the form and scrolls to
        /// the panel.
        /// </summary>
        private bool ValidarCamposDescuento()
        {
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            OcultarMensaje(lblMensajeDescuentos);
            TmspValidaTextBox lValidaTxt = new TmspValidaTextBox(txtbxDescuentosCliente, lblMensajeDescuentos,
                                                                "Descuento por cliente",
                                                                 TmspCommon.TmspNaturalezaType.General,
                                                                 TmspCommon.TmspCardinalityType.General);
            try
            {
                lValidaTxt.ValidaDouble();
                lValidaTxt.ValidaRango(0.00m, 100.00m);
            }
            catch (TmspException)
            {
                lPartida.RecuperarEstado();
                PasarBoAControles();
                TmspFocoControl.MoverScroll(this, "descuentos");
                return false;
            }

            lValidaTxt.SetEtiqueta("Descuento por promoción");
            lValidaTxt.SetTextBox(txtbxDescuentosProm);
            try
            {
                lValidaTxt.ValidaDouble();
                lValidaTxt.ValidaRango(0.00m, 100.00m);
            }
            catch (TmspException)
            {
                lPartida.RecuperarEstado();
                PasarBoAControles();
                TmspFocoControl.MoverScroll(this, "descuentos");
                return false;
            }

            lValidaTxt.SetEtiqueta("Descuento por volumen");
            lValidaTxt.SetTextBox(txtbxDescuentosVol);
            try
            {
                lValidaTxt.ValidaDouble();
                lValidaTxt.ValidaRango(0.00m, 100.00m);
            }
            catch (TmspException)
            {
                lPartida.RecuperarEstado();
                PasarBoAControles();
                TmspFocoControl.MoverScroll(this, "descuentos");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Multiplies the running factor by the share a discount leaves: 20% turns 1.0 into 0.8.
        /// Applying it part after part makes discounts compound, so 20 and 10 give 0.72, which is a
        /// 28% total.
        /// </summary>
        private void ActualizaFactorDescuento(decimal ADescuento, ref decimal AFactor)
        {
            AFactor *= (1.0m - (ADescuento / 100.0m));
        }

        /// <summary>
        /// Binds the tiers of the given volume policy to the detail grid; an id of 0 leaves the
        /// grid as it was.
        /// </summary>
        private void LlenarPoliticaVolDet(int AId)
        {
            TmspBoPedidoPartida lPartida = (TmspBoPedidoPartida)Session["DoctoPartida"];

            TmspPoliticasDesctosVigentesSp lPoliticaVol = new TmspPoliticasDesctosVigentesSp();
            lPoliticaVol.Articulo = lPartida.Articulo;                                            

            if (AId != 0)
            {
                grdvwPoliticasVolDet.DataSource = lPoliticaVol.ObtenerDetallePoliticaVolumen(AId);
                grdvwPoliticasVolDet.DataBind();
            }
        }

        protected void grdvwPoliticasVol_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            // Selecting a volume policy row loads its tiers.
            PoliticaVolSelected(e.NewSelectedIndex);
        }

        /// <summary>
        /// Reads the policy ID stored as the row's data key, shows its tiers, and scrolls to the
        /// "politicasvol" position.
        /// </summary>
        protected void PoliticaVolSelected(int AIndice)
        {
            int lId = int.Parse(grdvwPoliticasVol.DataKeys[AIndice].Value.ToString());
            LlenarPoliticaVolDet(lId);
            TmspFocoControl.MoverScroll(this, "politicasvol");
        }

        protected void grdvwPrecios_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            // Selecting a price-list row applies that price to the line.
            ListaPreciosSelected(e.NewSelectedIndex);
        }

        /// <summary>
        /// Checks five privileges for the current user and joins the codes held into one string in
        /// ViewState; the other methods test it with IndexOf. A user holding only B61 and B65 gets
        /// "B61B65".
        /// </summary>
        protected override void LeerPermisosUsuario()
        {
            TmspBoUsuario lUsuario;
            string lPermisos;

            lUsuario = TmspStrgyVarGlobales.GetInstancia().Usuario;
            lPermisos = string.Empty;

            if (TmspVerificadorDePrivilegio.VerificarPrivilegio(lUsuario, "B61"))
            {
                lPermisos = lPermisos + "B61";
            }
            if (TmspVerificadorDePrivilegio.VerificarPrivilegio(lUsuario, "B62"))
            {
                lPermisos = lPermisos + "B62";
            }
            if (TmspVerificadorDePrivilegio.VerificarPrivilegio(lUsuario, "B63"))
            {
                lPermisos = lPermisos + "B63";
            }
            if (TmspVerificadorDePrivilegio.VerificarPrivilegio(lUsuario, "B64"))
            {
                lPermisos = lPermisos + "B64";
            }
            if (TmspVerificadorDePrivilegio.VerificarPrivilegio(lUsuario, "B65"))
            {
                lPermisos = lPermisos + "B65";
            }

            ViewState["Permisos"] = lPermisos;
        }

        protected void btnCancelar_Click(object sender, EventArgs e)
        {
            // Cancel returns to the order after restoring the line's last snapshot.
            RegresarPaginaAnterior();
        }

        protected void lnkbtnRecalcular_Click(object sender, EventArgs e)
        {
            RecalcularPanelGralSelected();
        }

        protected void btnRecalcular_Desctos_Click(object sender, EventArgs e)
        {
            RecalcularPanelDesctosSelected();
        }

        protected void btnAplicar_Desctos_Click(object sender, EventArgs e)
        {
            AplicarPanelDesctosSelected();
        }

        /// <summary>
        /// Fires on postback when the price text changed; it marks the price as user-entered so
        /// GuardarPartida keeps it.
        /// </summary>
        protected void txtbxPrecio_TextChanged(object sender, EventArgs e)
        {
            CambioPrecio = true;
        }
    }
}
