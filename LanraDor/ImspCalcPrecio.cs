using System;
using ObdeBex;
using BrilalinComun;
using DorreRel;

namespace LanraDor
{
    #region ImspCalcPrecio

    /// <summary>
    /// Interface de calculo de precios del sistema
    /// </summary>
    public interface ImspCalcPrecio
    {
        #region Propiedades

        /// <summary>
        /// Propiedad que devulve el precio calculado para un articulo
        /// </summary>
        decimal PrecioUnitario { get; set; }

        /// <summary>
        /// Precio utilizado para el calulo
        /// </summary>
        string NombrePrecio { get; set; }

        /// <summary>
        /// Fecha utilizada para realizar el calculo
        /// </summary>
        DateTime Fecha { get; set; }

        /// <summary>
        /// Cliente existente para el calculo
        /// </summary>
        TmspBoCliente Cliente { get; set; }

        /// <summary>
        /// Moneda en la que se deben calcular los numeros
        /// </summary>
        TmspBoMoneda MonedaDestino { get; set; }

        #endregion

        #region Metodos

        /// <summary>
        /// Método para calcular el precio del articulo
        /// </summary>
        /// <param name="AArticulo">Objeto punto de venta para el que se requiere el calculo de precio</param>
        void CalcPrecio(TmspBoArticulo AArticulo);

        #endregion
    }

    #endregion
}
