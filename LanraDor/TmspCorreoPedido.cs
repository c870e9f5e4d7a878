/*
 * Builds the e-mail for a sales order. The subject comes from the order folio, the body from the
 * text stored in the sales preferences, and the recipients from the e-mail addresses of the
 * customer's main address. There is one HTML attachment, rendered from a template. Reading
 * ArchivosAnexos regenerates that file every time: it reads frmtPedido.htm from the application's
 * Formatos folder, replaces its ::Name: placeholders with company, order, customer, total and line
 * data, and writes the result into the temporary folder named in the app settings. The setters for
 * subject, body and recipients ignore their value. Paths come from HttpContext.Current, so a web
 * request must be in progress.
 */
using System.Net.Mail;
using BrilalinComun;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Web;
using System.Text;
using System.IO;
using System;
using System.Configuration;

namespace LanraDor
{
    public class TmspCorreoPedido : ImspCorreoObj
    {
        /// <summary>
        /// The order being mailed. Every getter reads it on demand, so changes to the order made
        /// before the mail is assembled still show up.
        /// </summary>
        private readonly TmspBoPedido FPedido;
        /// <summary>
        /// Replaced on each read of ArchivosAnexos, so a list assigned through the setter is
        /// discarded by the next get.
        /// </summary>
        private List<string> FArchivosAnexos;

        #region ImspCorreoObj Members

        /// <summary>
        /// Each get re-reads the company data and rewrites the attachment file, so reading it twice
        /// writes the file twice.
        /// </summary>
        public List<string> ArchivosAnexos
        {
            get
            {
                CrearArchivoAnexo();
                return FArchivosAnexos;
            }
            set
            {
                FArchivosAnexos = value;
            }
        }

        public string AsuntoCorreo
        {
            get
            {
                // The subject is "Pedido " followed by the folio as returned by
                // TmspFormatos.FolioSinJustificar.
                return "Pedido " + TmspFormatos.FolioSinJustificar(FPedido.Folio);
            }
            set
            {
                //No uso.
            }
        }

        public bool IsBodyHtml { get; set; }

        public string CuerpoCorreo
        {
            get
            {
                // Loads a new preferences object on every read and returns its CorreoPedido, so
                // the body always follows the preference as currently stored.
                TmspBoPreferenciasVe lPrefs = new TmspBoPreferenciasVe();
                lPrefs.Recuperar(false);

                return lPrefs.CorreoPedido;
            }
            set
            {
                //No uso. Se usa el cuerpo configurado en las preferencias de ventas.
            }
        }

        public Collection<MailAddress> Destinatarios
        {
            get
            {
                // Only the customer's main address is used. Each string is parsed by the
                // MailAddress constructor, and any string it rejects is skipped without error. One
                // bad address therefore never aborts the list, and the result can be empty.
                ObdeBex.TmspDireccionCliente lDir = FPedido.Cliente.ObtenerDireccionPrincipal();
                Collection<MailAddress> lRes = new Collection<MailAddress>();

                if (lDir.Email.Count > 0)
                {
                    foreach (string lEmail in lDir.Email)
                    {
                        try
                        {
                            lRes.Add(new MailAddress(lEmail));
                        }
                        catch (Exception)
                        {
                            //No agregamos por que no es un correo válido.
                        }

                    }
                }

                return lRes;
            }
            set
            {
                //No uso. Se usan los correos del cliente
            }
        }

        public Collection<MailAddress> DestinatariosCC { get; set; }

        public Collection<MailAddress> DestinatariosBCC { get; set; }

        #endregion

        public TmspCorreoPedido(TmspBoPedido APedido)
        {
            // The body defaults to plain text; the formatted order travels as the HTML attachment
            // instead.
            IsBodyHtml = false;
            FPedido = APedido;
        }

        /// <summary>
        /// Starts a new list on each call, so there is only ever one attachment. Path.Combine
        /// returns an absolute "Temporal" setting unchanged and resolves a relative one under the
        /// application's physical folder.
        /// </summary>
        private void CrearArchivoAnexo()
        {
            FArchivosAnexos = new List<string>();
            TmspBoDatosEmpresa lDatosEmp = new TmspBoDatosEmpresa();
            lDatosEmp.Recuperar(false);

            string lTemp = ConfigurationManager.AppSettings["Temporal"];
            lTemp = Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, lTemp);
            // The name takes the form <RFC>_Pedido_<folio>_<yyyyMMdd>.htm, built from the company
            // RFC, the unjustified folio and the order date. Regenerating for the same order and
            // date therefore overwrites the same file.
            string lArchivo = Path.Combine(lTemp, lDatosEmp.Rfc + "_Pedido_" + TmspFormatos.FolioSinJustificar(FPedido.Folio) + "_" + FPedido.Fecha.ToString("yyyyMMdd") + ".htm");
            FArchivosAnexos.Add(lArchivo);

            //Llenar el contenido del documento
            LlenarDocto(lArchivo);
        }

        /// <summary>
        /// Reads the whole template into memory and fills the placeholders with String.Replace,
        /// which replaces every occurrence of a token. It then writes the text to AFile in the
        /// system default encoding, overwriting any existing file because append is false.
        /// </summary>
        private void LlenarDocto(string AFile)
        {
            StreamReader lStreamRd = new StreamReader(Path.Combine(Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, "Formatos"), "frmtPedido.htm"));
            string lDocto = lStreamRd.ReadToEnd();
            lStreamRd.Close();

            TmspBoDatosEmpresa lDatosEmp = new TmspBoDatosEmpresa();
            lDatosEmp.Recuperar(false);
            TextWriter lWriter = new StreamWriter(AFile, false, Encoding.Default);

            //Datos de la empresa
            StringBuilder lSb = new StringBuilder();
            // Text values are HTML-encoded before insertion, so characters such as < or & in names
            // display as text instead of being read as markup.
            lSb.Append(HttpUtility.HtmlEncode(lDatosEmp.Nombre));
            lDocto = lDocto.Replace("::NombreEmpresa:", lSb.ToString());

            //RFC
            lSb = new StringBuilder();
            lSb.Append(HttpUtility.HtmlEncode(lDatosEmp.Rfc));
            lDocto = lDocto.Replace("::RfcEmpresa:", lSb.ToString());

            //OBTIENE INFORMACIÓN DEL PEDIDO
            //Estado de cancelado
            if (FPedido.Estatus == "C")
            {
                // Estatus "C" prints the CANCELADO mark; any other status removes the placeholder.
                lDocto = lDocto.Replace("::Cancelado:", "CANCELADO");
            }
            else
            {
                lDocto = lDocto.Replace("::Cancelado:", string.Empty);
            }

            //Folio del pedido
            lDocto = lDocto.Replace("::FolioPedido:", HttpUtility.HtmlEncode(FPedido.Folio));

            //Fecha del pedido
            lDocto = lDocto.Replace("::FechaPedido:", FPedido.Fecha.ToString("dd/MMM/yyyy"));

            // The agent comes from the user name of the current session's user, not from the
            // order. The same name fills both ::Agente: and ::Vendedor:.
            TmspBoAgente lAgente = new TmspBoAgente();
            lAgente.RecuperarPorUsuarioBrilalin(TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre, false);

            //Vendedor
            lDocto = lDocto.Replace("::Agente:", HttpUtility.HtmlEncode(lAgente.Nombre));

            //Datos del cliente
            lDocto = lDocto.Replace("::NombreCliente:", HttpUtility.HtmlEncode(FPedido.Cliente.Nombre));
            // DireccionImp is split on '@'. Field 0 is the street, fields 1 and 2 form the
            // ::CiudadEstadoCPCliente: line, and field 4 is the postal code; field 3 is not used.
            // The string needs at least five fields, or the indexing throws
            // IndexOutOfRangeException. Example: "A@B@C@D@E" gives street "A" and "B, C CP: E".
            string[] lDirCli = FPedido.Cliente.DireccionImp.Split('@');
            lSb = new StringBuilder();
            lSb.Append(HttpUtility.HtmlEncode(lDirCli[1]) + ", ");
            lSb.Append(HttpUtility.HtmlEncode(lDirCli[2]) + " ");
            lSb.Append("CP: ");
            lSb.Append(HttpUtility.HtmlEncode(lDirCli[4]));
            lDocto = lDocto.Replace("::CalleCliente:", HttpUtility.HtmlEncode(lDirCli[0]));
            lDocto = lDocto.Replace("::CiudadEstadoCPCliente:", lSb.ToString());
            // The customer's RFC here is taken from the main address object.
            lDocto = lDocto.Replace("::RfcCliente:", HttpUtility.HtmlEncode(FPedido.Cliente.ObtenerDireccionPrincipal().RFCCurp.ToString()));


            //OrdenCompra
            if (string.IsNullOrEmpty(FPedido.OrdenCompra))
            {
                // An empty purchase order is replaced with &nbsp; so the cell still has content.
                lDocto = lDocto.Replace("::OrdenCompra:", "&nbsp;");
            }
            else
            {
                lDocto = lDocto.Replace("::OrdenCompra:", HttpUtility.HtmlEncode(FPedido.OrdenCompra));
            }

            //Vendedor
            lDocto = lDocto.Replace("::Vendedor:", HttpUtility.HtmlEncode(lAgente.Nombre));

            //Cantidad con letra
            TmspCantStr lCantidadLetra = new TmspCantStr();
            // Amount in words. A foreign currency shows its symbol in parentheses and is spelled
            // with the currency name and no suffix. The local currency has no parenthesised symbol
            // and is spelled with its symbol and the suffix "m.n.". The total goes to a
            // current-culture string and back with double.Parse to get the double that
            // GetCantidadStr takes.
            if (!FPedido.Moneda.EsMonedaLocal)
            {
                lDocto = lDocto.Replace("::SimboloMonedaEntreParentesis:", "(" + HttpUtility.HtmlEncode(FPedido.Moneda.Simbolo) + ")");
                lDocto = lDocto.Replace("::CantidadLetra:", HttpUtility.HtmlEncode(lCantidadLetra.GetCantidadStr(double.Parse(FPedido.TotalAPagar.ToString(System.Globalization.CultureInfo.CurrentCulture)),
                                                             TmspCantStr.TLenguaje.lnEspanol,
                                                             false, FPedido.Moneda.Nombre, string.Empty)));
            }
            else
            {
                lDocto = lDocto.Replace("::SimboloMonedaEntreParentesis:", string.Empty);
                lDocto = lDocto.Replace("::CantidadLetra:", HttpUtility.HtmlEncode(lCantidadLetra.GetCantidadStr(double.Parse(FPedido.TotalAPagar.ToString(System.Globalization.CultureInfo.CurrentCulture)),
                                                             TmspCantStr.TLenguaje.lnEspanol, false,
                                                             FPedido.Moneda.Simbolo, "m.n.")));
            }

            //Descripción del pedido
            lDocto = lDocto.Replace("::DescripcionPedido:", HttpUtility.HtmlEncode(FPedido.Descripcion));

            //Totales
            lDocto = lDocto.Replace("::SubTotalPedido:", (FPedido.SubTotal - FPedido.TotalDescuentoArt).ToString("#,#0.00"));
            // The subtotal above is SubTotal minus TotalDescuentoArt. Tax and withholding rows
            // appear only when their totals are positive; otherwise the label becomes &nbsp; and
            // the amount is left blank. Amounts use "#,#0.00", e.g. 1234.5 becomes 1,234.50 with
            // comma grouping.
            if (FPedido.TotalImpuestos > 0)
            {
                lDocto = lDocto.Replace("::LetImpuestos:", "Impuestos");
                lDocto = lDocto.Replace("::ImpuestosPedido:", FPedido.TotalImpuestos.ToString("#,#0.00"));
            }
            else
            {
                lDocto = lDocto.Replace("::LetImpuestos:", "&nbsp;");
                lDocto = lDocto.Replace("::ImpuestosPedido:", string.Empty);
            }

            if (FPedido.TotalRetenciones > 0)
            {
                lDocto = lDocto.Replace("::LetRetenciones:", "Retenciones");
                lDocto = lDocto.Replace("::RetencionesPedido:", FPedido.TotalRetenciones.ToString("#,#0.00"));
            }
            else
            {
                lDocto = lDocto.Replace("::LetRetenciones:", "&nbsp;");
                lDocto = lDocto.Replace("::RetencionesPedido:", string.Empty);
            }

            lDocto = lDocto.Replace("::TotalPedido:", FPedido.TotalAPagar.ToString("#,#0.00"));

            //Obtiene el detalle
            lDocto = LlenarDetalle(lDocto);

            // Writes the finished HTML and closes the writer so the file is complete before it is
            // attached.
            lWriter.Write(lDocto);
            lWriter.Flush();
            lWriter.Close();
        }

        /// <summary>
        /// Builds a seven-cell table-row template, fills one copy per line in ListaPartidas, and
        /// puts all the rows in place of ::Detalle:. An order with no lines leaves ::Detalle:
        /// empty. Units show up to five decimals (1000 becomes 1,000 and 2.5 stays 2.5), the price
        /// shows two to six (12.5 becomes 12.50), the discount shows two decimals and a % sign, and
        /// the amount shows two decimals.
        /// </summary>
        private string LlenarDetalle(string AHtml)
        {
            string lDetallePedido;
            //Armar el HTML para el detalle.
            StringBuilder lDet = new StringBuilder();
            lDet.AppendLine(@"<tr>");
            lDet.AppendLine(@"    <td style=""text-align:left"">");
            lDet.AppendLine(@"      ::ClaveArticulo:");
            lDet.AppendLine(@"    </td>");
            lDet.AppendLine(@"    <td style=""text-align:left"">");
            lDet.AppendLine(@"      ::NombreArticulo:");
            lDet.AppendLine(@"    </td>");
            lDet.AppendLine(@"    <td style=""text-align:left"">");
            lDet.AppendLine(@"      ::UnidadVenta:");
            lDet.AppendLine(@"    </td>");
            lDet.AppendLine(@"    <td style=""text-align:right;"">");
            lDet.AppendLine(@"      ::UnidadesArticulo:");
            lDet.AppendLine(@"    </td>");
            lDet.AppendLine(@"    <td style=""text-align:right;"">");
            lDet.AppendLine(@"      ::PrecioArticulo:");
            lDet.AppendLine(@"    </td>");
            lDet.AppendLine(@"    <td style=""text-align:right;"">");
            lDet.AppendLine(@"      ::DescuentoArticulo:");
            lDet.AppendLine(@"    </td>");
            lDet.AppendLine(@"    <td style=""text-align:right;"">");
            lDet.AppendLine(@"      ::ImporteArticulo:");
            lDet.AppendLine(@"    </td>");
            lDet.AppendLine(@"</tr>");

            //Reemplazar el detalle
            StringBuilder lDetalle = new StringBuilder();
            foreach (ImspPartidaVe lPartidaVe in FPedido.ListaPartidas)
            {
                // lDet.ToString() gives a fresh copy of the template for each line, so the
                // template keeps its tokens for the next line.
                string lDetPartida = lDet.ToString().Replace("::ClaveArticulo:", HttpUtility.HtmlEncode(lPartidaVe.ClaveArticulo));
                lDetPartida = lDetPartida.Replace("::NombreArticulo:", HttpUtility.HtmlEncode(lPartidaVe.NombreArticulo));
                lDetPartida = lDetPartida.Replace("::UnidadVenta:", HttpUtility.HtmlEncode(lPartidaVe.UVenta));
                lDetPartida = lDetPartida.Replace("::UnidadesArticulo:", lPartidaVe.Unidades.ToString("#,#0.#####"));
                lDetPartida = lDetPartida.Replace("::PrecioArticulo:", lPartidaVe.PrecioUnitario.ToString("#,#0.00####"));
                lDetPartida = lDetPartida.Replace("::DescuentoArticulo:", lPartidaVe.PctjeDscto.ToString("#0.00") + "%");
                lDetPartida = lDetPartida.Replace("::ImporteArticulo:", lPartidaVe.ImporteNeto.ToString("#,#0.00"));

                lDetalle.AppendLine(lDetPartida);
            }

            //Reemplar todo el detalle
            lDetallePedido = AHtml.Replace("::Detalle:", lDetalle.ToString());

            return lDetallePedido;
        }
    }
}
