/*
 * Builds the email sent for a collection: subject, body, recipients and an HTML attachment, all
 * derived on demand from the TmspBoCobro passed to the constructor. Behavior depends on status:
 * "N" is a normal collection with a folio and "P" is one pending deposit; any other status gives
 * an empty subject and body. Reading ArchivosAnexos renders the template Formatos/frmtCobro.htm
 * into a file under the folder named by the Temporal app setting and returns its path, so it needs
 * a current HTTP request. The setters are empty, so assignments to these properties are discarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.Mail;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Web;

using BrilalinComun;


namespace ObdeBex
{
    public class TmspCorreoCobro : ImspCorreoObj
    {
        /// <summary>
        /// Every read rebuilds the attachment: it queries company data again and rewrites the file,
        /// so read it once and keep the list.
        /// </summary>
        public List<string> ArchivosAnexos
        {
            get
            {
                return CrearArchivoAnexo();
            }
            set
            {
                
            }
        }

        public bool IsBodyHtml { get; set; }

        public string AsuntoCorreo
        {
            get
            {
                // "N" puts the folio, formatted by FolioSinJustificar, into the subject; "P" uses
                // a fixed title with no folio.
                if (FCobro.Estatus == "N")
                {
                    return "Cobro " + TmspFormatos.FolioSinJustificar(FCobro.Folio);
                }
                    
                if (FCobro.Estatus == "P")
                {
                    return "Cobro por depositar";
                }
                    
                return string.Empty;
            }
            set { }
        }

        public string CuerpoCorreo
        {
            get
            {
                // The body is the preference email text for the status, retrieved from storage
                // again on each read of this property.
                TmspBoPreferenciasCc vprefer = new TmspBoPreferenciasCc();
                vprefer.Recuperar(false);

                if (FCobro.Estatus == "P")
                {
                    return vprefer.CorreoCobroPorDepositar;
                }
                    
                if (FCobro.Estatus == "N")
                {
                    return vprefer.CorreoCredito;
                }
                    
                return string.Empty;
            }
            set { }
        }

        /// <summary>
        /// Direcciones de correo
        /// </summary>
        public Collection<MailAddress> Destinatarios
        {
            get
            {
                // Recipients come from the client's principal address. Any entry that MailAddress
                // rejects is skipped, so the collection can come back empty.
                TmspDireccionCliente vmdir = FCobro.Cliente.ObtenerDireccionPrincipal();
                Collection<MailAddress> vret = new Collection<MailAddress>();

                //Agregando direcciones
                if (vmdir.Email.Count > 0)
                {
                    foreach (string vmail in vmdir.Email)
                    {
                        try
                        {
                            vret.Add(new MailAddress(vmail));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return vret;
            }
            set { }
        }

        public Collection<MailAddress> DestinatariosCC
        {
            get
            {
                // CC and BCC are always empty, and a new collection is returned on each read.
                return new Collection<MailAddress>();
            }
            set { }
        }

        public Collection<MailAddress> DestinatariosBCC
        {
            get
            {
                return new Collection<MailAddress>();
            }
            set { }
        }
        
       
        /// <summary>
        /// Cobro para pasarlo al correo
        /// </summary>
        private readonly TmspBoCobro FCobro;

        /// <summary>
        /// The body is plain text by default; the collection is kept for every later property read
        /// and is never replaced.
        /// </summary>
        public TmspCorreoCobro(TmspBoCobro ACobro)
        {
            //Por default
            this.IsBodyHtml = false;

            //El cobro
            this.FCobro = ACobro;
            
        }

        /// <summary>
        /// The file name is the company RFC plus "_Cobro_", then the folio for status "N", then the
        /// collection date as yyyyMMdd, then .htm; for "P" the folio part is left out. The path is
        /// added to the list before LlenarDocto writes the file.
        /// </summary>
        private List<string> CrearArchivoAnexo()
        {
            List<string> vret = new List<string>();

            //Obteniendo datos de la empresa
            TmspBoDatosEmpresa vdatos = new TmspBoDatosEmpresa();
            vdatos.Recuperar(false);

            //Obteniendo el path temporal
            string vdir = ConfigurationManager.AppSettings["Temporal"];
            // The Temporal setting is resolved relative to the web application's physical root.
            vdir = Path.Combine(HttpContext.Current.Request.PhysicalApplicationPath, vdir);

            //Obteniendo por estatus
            string vfile = string.Empty;
            if (FCobro.Estatus == "N")
            {
                vfile = Path.Combine(vdir, vdatos.Rfc + "_Cobro_" + TmspFormatos.FolioSinJustificar(FCobro.Folio) +
                         "_" + FCobro.Fecha.ToString("yyyyMMdd") + ".htm");
            }
            else if (FCobro.Estatus == "P")
            {
                vfile = Path.Combine(vdir, vdatos.Rfc + "_Cobro_" + FCobro.Fecha.ToString("yyyyMMdd") + ".htm");
            }

            //Agregandolo para retornar
            vret.Add(vfile);

            //Llenando el documento
            LlenarDocto(vfile);
            
            //Terminando
            return vret;
        }

        /// <summary>
        /// Fills the template by replacing ::Name: placeholders in this order: company, cancelled
        /// mark, status-dependent title, application date and folio, header fields, detail rows,
        /// then totals. Text taken from data is HTML-encoded. Amounts use "#,#0.00", so 1234.5
        /// becomes "1,234.50", and dates use dd/MMM/yyyy, whose month abbreviation follows the
        /// current culture.
        /// </summary>
        private void LlenarDocto(string AFile)
        {
            //Obteniendo el documento default del cobro
            StreamReader vr = new StreamReader(Path.Combine(Path.Combine(
                              HttpContext.Current.Request.PhysicalApplicationPath, "Formatos"), "frmtCobro.htm"));
            string vdocto = vr.ReadToEnd();
            vr.Close();

            //Obteniendo datos de la empresa
            TmspBoDatosEmpresa vtmsp = new TmspBoDatosEmpresa();
            vtmsp.Recuperar(false);

            //Creando el archivo a escribir
            StreamWriter vw = new StreamWriter(AFile, false, System.Text.Encoding.Default);

            //Llenando datos de la empresa
            StringBuilder vsb = new StringBuilder();
            // The writer was opened with append set to false, so any earlier file at that path is
            // overwritten, using the system default encoding. Each Replace below changes every
            // occurrence of its placeholder.
            vsb.Append(HttpUtility.HtmlEncode(vtmsp.Nombre));
            vdocto = vdocto.Replace("::NombreEmpresa:", vsb.ToString());
            vsb = new StringBuilder();
            vsb.Append(HttpUtility.HtmlEncode(vtmsp.Rfc));
            vdocto = vdocto.Replace("::RfcEmpresa:", vsb.ToString());

            //Leyendas del cobro por estatus cancelado
            if (FCobro.Cancelado)
            {
                // A cancelled collection shows CANCELADO; otherwise the placeholder is blanked so
                // no marker text stays in the HTML.
                vdocto = vdocto.Replace("::Cancelado:", "CANCELADO");
            }
            else
            {
                vdocto = vdocto.Replace("::Cancelado:", string.Empty);
            }

            //Leyendas de cobro por tipo
            if (FCobro.Estatus == "N") //NORMALES
            {
                vdocto = vdocto.Replace("::TituloCobro:", "Cobro");
                vdocto = vdocto.Replace("::LetFechaAplicacion:", string.Empty);
                vdocto = vdocto.Replace("::FechaAplicacion:", string.Empty);
                vdocto = vdocto.Replace("::FolioCobro:", HttpUtility.HtmlEncode(TmspFormatos.FolioSinJustificar(FCobro.Folio)));
            }
            else if (FCobro.Estatus == "P") //POR DEPOSITAR
            {
                vdocto = vdocto.Replace("::TituloCobro:", "Cobro por depositar");
                vdocto = vdocto.Replace("::LetFechaAplicacion:", "Fecha aplicación:");
                vdocto = vdocto.Replace("::FechaAplicacion:", FCobro.FechaAplicacion.ToString("dd/MMM/yyyy"));
                vdocto = vdocto.Replace("::FolioCobro:", string.Empty);
            }

            //Datos iniciales del cobro
            vdocto = vdocto.Replace("::FechaCobro:", FCobro.Fecha.ToString("dd/MMM/yyyy"));
            TmspBoAgente vag = new TmspBoAgente();
            // The agent shown is the one linked to the logged-in user who sends the email, not one
            // read from the collection.
            vag.RecuperarPorUsuarioBrilalin(TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre, false);
            vdocto = vdocto.Replace("::Agente:", HttpUtility.HtmlEncode(vag.Nombre));
            vdocto = vdocto.Replace("::ConceptoCobro:", HttpUtility.HtmlEncode(FCobro.Concepto.Nombre));
            vdocto = vdocto.Replace("::NumCliente:", HttpUtility.HtmlEncode(FCobro.Cliente.Clave));
            vdocto = vdocto.Replace("::ImporteCobro:", FCobro.Importe.ToString("#,#0.00"));
            // The currency symbol is printed only for clients whose currency is not the local one.
            if (!FCobro.Cliente.Moneda.EsMonedaLocal)
            {
                vdocto = vdocto.Replace("::SimboloMoneda:", HttpUtility.HtmlEncode(FCobro.Cliente.Moneda.Simbolo));
            }
            else
            {
                vdocto = vdocto.Replace("::SimboloMoneda:", string.Empty);
            }
            vdocto = vdocto.Replace("::NombreCliente:", HttpUtility.HtmlEncode(FCobro.Cliente.Nombre));
            vdocto = vdocto.Replace("::FormaCobro:", HttpUtility.HtmlEncode(FCobro.FormaCobroCC.Nombre));
            // The reference label, value and underline style appear only when the payment form
            // handles references; otherwise all three placeholders are blanked.
            if (FCobro.FormaCobroCC.ManejoRefer)
            {
                vdocto = vdocto.Replace("::LetReferenciaCobro:", "Referencia:");
                vdocto = vdocto.Replace("::ReferenciaCobro:", HttpUtility.HtmlEncode(FCobro.Referencia));
                vdocto = vdocto.Replace("::ReferenciaSubrayado:", "border-bottom:solid 1px black;");
            }
            else
            {
                vdocto = vdocto.Replace("::LetReferenciaCobro:", string.Empty);
                vdocto = vdocto.Replace("::ReferenciaCobro:", string.Empty);
                vdocto = vdocto.Replace("::ReferenciaSubrayado:", string.Empty);
            }
            vdocto = vdocto.Replace("::DescripcionCobro:", HttpUtility.HtmlEncode(FCobro.Descripcion));

            //Llenando el detalle
            vdocto = LlenarDetalle(vdocto);

            //Llenado los totales
            vdocto = vdocto.Replace("::TotalAcreditado:", FCobro.Importe.ToString("#,#0.00"));
            // Both totals reuse the collection's own Importe and Descuento rather than summing the
            // detail rows.
            vdocto = vdocto.Replace("::TotalDescuento:", FCobro.Descuento.ToString("#,#0.00"));

            //Escribiendo el archivo
            vw.Write(vdocto);

            //Cerrando la escritura
            vw.Flush();
            vw.Close();
        }

        /// <summary>
        /// Builds one table-row template holding ::Concepto:, ::Folio:, ::Acreditado: and
        /// ::Descuento:, fills a copy of it for each partida, and puts all the rows in place of
        /// ::Detalle:. For example, two partidas and a SaldoPorAcreditar of 50 give three rows, the
        /// last reading "Por acreditar" with 50.00 credited and a 0.00 discount.
        /// </summary>
        private string LlenarDetalle(string AHtml)
        {
            //Obteniendo el detalle en nodos
            StringBuilder vsb = new StringBuilder();
            vsb.AppendLine("<tr>");
            vsb.AppendLine("   <td>");
            vsb.AppendLine("       ::Concepto:");
            vsb.AppendLine("   </td>");
            vsb.AppendLine("   <td>");
            vsb.AppendLine("       ::Folio:");
            vsb.AppendLine("   </td>");
            vsb.AppendLine("   <td style=\"text-align:right\">");
            vsb.AppendLine("       ::Acreditado:");
            vsb.AppendLine("   </td>");
            vsb.AppendLine("   <td style=\"text-align:right\">");
            vsb.AppendLine("       ::Descuento:");
            vsb.AppendLine("   </td>            ");
            vsb.AppendLine("</tr>");

            string vsnodo;
            StringBuilder vsb2 = new StringBuilder();
            foreach (TmspBoCobroPartida vp in FCobro.ListaPartidas)
            {
                // Each row starts from a fresh copy of the template, so the template keeps its
                // placeholders for the next row.
                vsnodo = vsb.ToString().Replace("::Concepto:", HttpUtility.HtmlEncode(vp.NombreConcepto));
                vsnodo = vsnodo.Replace("::Folio:", HttpUtility.HtmlEncode(vp.FolioSinFormato));
                vsnodo = vsnodo.Replace("::Acreditado:", vp.ImporteAcreditado.ToString("#,#0.00"));
                vsnodo = vsnodo.Replace("::Descuento:", vp.DsctoAplicado.ToString("#,#0.00"));
                vsb2.AppendLine(vsnodo);
            }

            //Agregado la partida de SPA
            if (FCobro.SaldoPorAcreditar > 0)
            {
                // The unapplied balance adds a row only when it is positive; zero or a negative
                // value adds nothing.
                vsnodo = vsb.ToString().Replace("::Concepto:", "Por acreditar");
                vsnodo = vsnodo.Replace("::Folio:", string.Empty);
                vsnodo = vsnodo.Replace("::Acreditado:", FCobro.SaldoPorAcreditar.ToString("#,#0.00"));
                vsnodo = vsnodo.Replace("::Descuento:", "0.00");
                vsb2.AppendLine(vsnodo);
            }

            //Llenando el detalle
            return AHtml.Replace("::Detalle:", vsb2.ToString());
        }

    }
}
