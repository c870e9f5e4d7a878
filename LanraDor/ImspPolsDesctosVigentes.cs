using System;
using System.Collections.Generic;
using ObdeBex;
using DorreRel;

namespace LanraDor
{
    /// <summary>
    /// Interface con la cual se realiza la extracción de las políticas de
    /// descuentos vigentes
    /// </summary>
    public interface ImspPolsDesctosVigentes
    {
        #region Métodos

        /// <summary>
        /// Método que se encarga de devolver una lista con todas
        /// las políticas vigentes dependiendo de los valores llenados
        /// en las propiedades
        /// </summary>
        List<TmspPoliticaVig> PoliticasVigentes { get; }

        /// <summary>
        /// Método que se encarga de devolver una lista con todas
        /// las políticas vigentes dependiendo de los valores llenados
        /// en las propiedades
        /// </summary>
        List<TmspPoliticaVig> PoliticasVigentesVol { get; }

        /// <summary>
        /// Obtiene el artículo del cual se deben obtener los descuentos por volumen correspondientes
        /// </summary>
        TmspBoArticulo Articulo { get; set; }

        /// <summary>
        /// Fecha de dentro de la cual se calcularán las promociones por volumen
        /// </summary>
        DateTime Fecha { get; set; }

        /// <summary>
        /// Propiedad que utiliza el objeto para calcular si los politcas de volumen
        /// son para politicas XChicago o para politicas tipo Caja
        /// </summary>
        TmspBoCliente Cliente { get; set; }

        /// <summary>
        /// Método que se encarga de obtener de base de datos la politica de volumen
        /// </summary>
        /// <param name="APoliticaId">Id de la politica de volumen relacionada</param>
        /// <returns>Lista de políticas relacionadas al volumen</returns>
        List<TmspPoliticaVigDet> ObtenerDetallePoliticaVolumen(int APoliticaId);


        #endregion
    }
}
