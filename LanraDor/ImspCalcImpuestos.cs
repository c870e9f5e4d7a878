using System.Collections;
using ObdeBex;
using DorreRel;

namespace LanraDor
{
    /// <summary>
    /// CalcularImpuestos takes the line, the substituted and substitute taxes and the client, and
    /// stores its results in the three properties. ListaImpuestosArticulo is a non-generic
    /// SortedList, so its entries must be cast when read.
    /// </summary>
    public interface ImspCalcImpuestos
    {
        #region Propiedades

        /// <summary>
        /// Propiedad que me devuelve la lista de impuestos del articulo
        /// </summary>
        SortedList ListaImpuestosArticulo { get; set; }

        /// <summary>
        /// Propiedad que me devuelve el total de impuestos que aplican a la partida
        /// </summary>
        decimal TotalImpuestosPartida { get; set; }

        /// <summary>
        /// Propiedad que me devuelve el total de retenciones que se aplicaron a la partida
        /// </summary>
        decimal TotalRetencionesPartida { get; set; }
        #endregion

        #region Metodos

        /// <summary>
        /// Método que se encarga de calcular los impuestos que aplican a la partida
        /// </summary>
        void CalcularImpuestos(ImspPartidaVe APartida,  TmspBoImpuesto AImpuestoSustituido,
                                        TmspBoImpuesto AImpuestoSustituto, TmspBoCliente ACliente);
        #endregion
    }
}
