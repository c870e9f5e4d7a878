using System;
using System.Collections.Generic;
using ObdeBex;
using DorreRel;
using BrilalinComun;

namespace LanraDor
{
    /// <summary>
    /// Implementations work out the discount for one article and quantity in CalcDscto. Cliente,
    /// Fecha and Hora are the inputs. Descuento, FueTopado and DescuentoTipos carry the result and
    /// are read back after the call.
    /// </summary>
    public interface ImspCalcDscto
    {
        #region Propiedades

        /// <summary>
        /// Propiedad que retorna el descuento total que se le fue aplicado a la partida
        /// </summary>
        decimal Descuento { get; set; }

        /// <summary>
        /// Informa si el total de descuentos fue topado
        /// </summary>
        bool FueTopado { get; set; }

        /// <summary>
        /// Parte del detalle de la aplicacion del descuento
        /// </summary>
        List<TmspTipoDscto> DescuentoTipos { get; set; }

        /// <summary>
        /// Cliente para el cual se calculará el descuento
        /// </summary>
        TmspBoCliente Cliente { get; set; }

        /// <summary>
        /// Propiedad que retorna la fecha de la partida
        /// </summary>
        DateTime Fecha { get; set; }

        /// <summary>
        /// Propiedad que retorna la hora a la que se creo la partida
        /// </summary>
        DateTime Hora { get; set; }

        #endregion

        #region Metodos

        /// <summary>
        /// Método que se encarga de calcular los descuentos que se aplicarán a la cantidad de artículos en la partida
        /// </summary>
        /// <param name="AArticulo">Articulo del que se calculará los descuentos</param>
        /// <param name="AUnidades">Unidades del que se estan cotizando</param>
        void CalcDscto(TmspBoArticulo AArticulo, decimal AUnidades);
        #endregion
    }
}
