using DorreRel;

namespace LanraDor
{
    /// <summary>
    /// Interface que deben implementar las clases que representan
    /// a los Renglones que conforman a los Documentos de Venta.
    /// </summary>
    public interface ImspPartidaVe
    {
        #region Propiedades

        /// <summary>
        /// Artículo en venta.
        /// </summary>
        TmspBoArticulo Articulo { get; set; }

        /// <summary>
        /// Clave del artículo en venta.
        /// </summary>
        string ClaveArticulo { get; set; }

        /// <summary>
        /// Precio unitario neto del artículo en venta.
        /// </summary>
        decimal PrecioUnitario { get; set; }

        /// <summary>
        /// Cantidad de unidades del artículo en venta.
        /// </summary>
        decimal Unidades { get; set; }

        /// <summary>
        /// Surtido de las unidades de artículo en venta
        /// </summary>
        decimal UnidadesSurtidas { get; set; }

        /// <summary>
        /// Porcentaje de descuento para cierto renglón
        /// </summary>
        decimal PctjeDscto { get; set; }

        /// <summary>
        /// Porcentaje de descuento del cliente que se le aplica
        /// a un articulo en venta.
        /// En el caso que el documento de venta falte de este dato, el sistema toma el descricto del articulo
        /// </summary>
        decimal PctjeDsctoCli { get; set; }

        /// <summary>
        /// Porcentaje de descuento por volumen que se le aplica
        /// a un articulo en venta.
        /// </summary>
        decimal PctjeDsctoVol { get; set; }

        /// <summary>
        /// Porcentaje de descuento de políticas de promoción que se le aplica
        /// a un articulo en venta.
        /// </summary>
        decimal PctjeDsctoPromo { get; set; }

        /// <summary>
        /// Importe total de la linea o renglon
        /// </summary>
        decimal ImporteNeto { get; }

        /// <summary>
        /// Descuento extra para este articulo en el documento
        /// </summary>
        decimal DsctoExtra { get; set; }

        /// <summary>
        /// Precio total de un artículo en venta, o sea, el resultado
        /// de multiplicar cantidad de artículos por precio unitario
        /// del artículo en venta.
        /// </summary>
        decimal PrecioTotalNeto { get; set; }

        /// <summary>
        /// Notas del v de la partida
        /// </summary>
        string Notas { get; set; }

        /// <summary>
        /// Posicion en el documento
        /// </summary>
        int Posicion { get; set; }

        /// <summary>
        /// Propiedad que me indica si el articulo se vende por Unidad o por Cajas
        /// </summary>
        string UVenta { get; set; }

        /// <summary>
        /// Almacena el nombre del articulo
        /// </summary>
        string NombreArticulo { get; set; }

        /// <summary>
        /// Propiedad read only que retorna las unidades en el formato del sistema
        /// </summary>
        string UnidadesStr { get; }

        #endregion

        #region Métodos

        /// <summary>
        /// Método que realiza una validación de las propiedades
        /// mínimas que se deben llenar para proceder con el grabado del registro
        /// </summary>
        void ValidarDatos();

        #endregion
    }
}
