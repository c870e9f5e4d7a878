using System;
using System.Collections.Generic;
using ObdeBex;
using BrilalinComun;

namespace LanraDor
{
    #region ImspDoctoVe

    /// <summary>
    /// Interface que deben implementar las clases que representan
    /// a los Documentos de Venta.
    /// </summary>
    public interface ImspDoctoVe
    {
        #region Propiedades

        /// <summary>
        /// Colección de partidas del documento.
        /// </summary>
        List<ImspPartidaVe> ListaPartidas { get; set; }

        /// <summary>
        /// Impuesto que sustituye
        /// </summary>
        TmspBoImpuesto ImpuestoSustituido { get; set; }

        /// <summary>
        /// Impuesto que se ocupará de manera general en
        /// el documento de venta
        /// </summary>
        TmspBoImpuesto ImpuestoSustituto { get; set; }

        /// <summary>
        /// Almacena el cliente del documento
        /// </summary>
        TmspBoCliente Cliente { get; set; }

        /// <summary>
        /// Almacena la moneda a ocupar
        /// </summary>
        TmspBoMoneda Moneda { get; set; }

        /// <summary>
        /// Propiedad con la cual se podrá mantener la fecha a la cual será calculado
        /// el documento para la correcta extracción de descuentos
        /// </summary>
        DateTime Fecha { get; set; }

        /// <summary>
        /// Descripción del documento
        /// </summary>
        string Descripcion { get; set; }

        /// <summary>
        /// Tipo de cambio
        /// </summary>
        decimal TipoCambio { get; set; }

        /// <summary>
        /// Almacena el tipo de descuento que se calculará
        /// </summary>
        string TipoDscto { get; set; }

        /// <summary>
        /// Almacena el porciento de descuento que se calculará
        /// </summary>
        decimal DsctoPctje { get; set; }

        /// <summary>
        /// Almacena el importe de descuento que se calculará
        /// </summary>
        decimal DsctoImporte { get; set; }

        /// <summary>
        /// Importe de impuestos total del documento.
        /// </summary>
        decimal TotalImpuestos { get; set; }

        /// <summary>
        /// Importe de retenciones total del documento.
        /// </summary>
        decimal TotalRetenciones { get; set; }

        /// <summary>
        /// Gran total del documento que contiene 
        /// los impuestos y demás importes calculados dentro del objeto
        /// </summary>
        decimal SubTotal { get; set; }

        /// <summary>
        /// Importe total del documento sin la suma de los impuestos ni
        /// la resta de retenciones
        /// </summary>
        decimal ImporteNeto { get; set; }

        /// <summary>
        /// Almacena el total de descuentos que se calcularon al nivel artículos
        /// </summary>
        decimal TotalDescuentoArt { get; set; }

        /// <summary>
        /// Almacena el estatus del Docto
        /// </summary>
        string Estatus { get; set; }

        /// <summary>
        /// Folio unico generado de forma automatica para el documento
        /// </summary>
        string Folio { get; set; }

        /// <summary>
        /// Propiedad que maneja si el documento fue cargado desde base de datos
        /// o si fue modificado manualmente
        /// </summary>
        bool EsModificado { get; set; }

        /// <summary>
        /// Manejo de una bandera que indica si se realizó el re-calculo de los impuestos
        /// </summary>
        bool TotalesCalculados { get; set; }

        #endregion
    }

    #endregion
}
