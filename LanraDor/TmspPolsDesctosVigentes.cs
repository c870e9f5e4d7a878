/*
 * Defines the contract and abstract base for a collection of current discount policies, evaluated
 * for the Articulo, Fecha, Cliente and IdDeSucursal set on it. The two list properties are
 * computed on each read by calling the subclass's ObtenerPoliticasVigentes, with "T" for all types
 * and "V" for volume only, so reading a property twice runs the lookup twice.
 */
using System;
using System.Collections.Generic;
using ObdeBex;
using DorreRel;

namespace LanraDor
{
    public interface ImspPolsDesctosVigentes
    {
        List<TmspPoliticaVigDet> ObtenerDetallePoliticaVolumen(int APoliticaId);
        List<TmspPoliticaVig> PoliticasVigentes { get; }
        List<TmspPoliticaVig> PoliticasVigentesVol { get; }
        TmspBoArticulo Articulo { get; set; }
        DateTime Fecha { get; set; }
        TmspBoCliente Cliente { get; set; }
        int IdDeSucursal { get; set; }
    }

    /// <summary>
    /// Colección de Políticas vigentes de descuento.
    /// </summary>
    public abstract class TmspPolsDesctosVigentes : ImspPolsDesctosVigentes
    {
        public abstract List<TmspPoliticaVigDet> ObtenerDetallePoliticaVolumen(int APoliticaId);
        protected abstract List<TmspPoliticaVig> ObtenerPoliticasVigentes(string ATipo);

        /// <summary>
        /// Each read returns a new list, so changes made to one result do not appear in the next
        /// read.
        /// </summary>
        public List<TmspPoliticaVig> PoliticasVigentes => ObtenerPoliticasVigentes("T");
        public List<TmspPoliticaVig> PoliticasVigentesVol => ObtenerPoliticasVigentes("V");
        public TmspBoArticulo Articulo { get; set; }
        public DateTime Fecha { get; set; }
        public TmspBoCliente Cliente { get; set; }
        public int IdDeSucursal { get; set; }    
    }
}
