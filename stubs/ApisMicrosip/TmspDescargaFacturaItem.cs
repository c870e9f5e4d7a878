/*
 * Stand-in del Api Microsip: datos de una factura para descargar su CFDI (id, folio y, del
 * repositorio de CFDI, el archivo, la fecha y el importe).
 */
using System;

namespace ApisMicrosip
{
    public class TmspDescargaFacturaItem
    {
        public int DoctoVeId { get; set; }
        public string FolioJustificado { get; set; }
        public string Folio { get { return FolioJustificado; } }
        public string NombreArchivo { get; set; }
        public DateTime Fecha { get; set; }
        public decimal Importe { get; set; }
    }
}
