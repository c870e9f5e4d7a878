/*
 * Computes the discount for one article and sale context by handing the work to a persistor, which
 * runs a stored procedure and writes its outputs back onto this same object. Callers set Cliente,
 * Fecha, Hora and IdDeSucursal before calling CalcDscto, because the persistor reads those values
 * from here. CalcDscto first resets the discount, the cap flag and the per-type list. It then lets
 * the persistor fill them, along with PrecioUnitario, NombrePrecio and AplicaDsctoVol.
 */
using System;
using System.Collections.Generic;
using ObdeBex;
using DorreRel;

namespace LanraDor
{
    public interface ImspCalcDscto
    {
        decimal Descuento { get; set; }
        bool FueTopado { get; set; }
        List<TmspTipoDscto> DescuentoTipos { get; set; }
        void CalcDscto(TmspBoArticulo AArticulo, decimal AUnidades);
        TmspBoCliente Cliente { get; set; }
        DateTime Fecha { get; set; }
        DateTime Hora { get; set; }
        decimal PrecioUnitario { get; set; }
        string NombrePrecio { get; set; }
        bool AplicaDsctoVol { get; set; }
        int IdDeSucursal { get; set; }
    }

    /// <summary>
    /// Calcula el descuento para un artículo, cliente y unidades específicos mediante un stored procedure
    /// </summary>
    public class TmspCalcDsctoArtSp : ImspCalcDscto
    {
        readonly TmspPersistorCalcDsctoArtSp FPersistorCalcDsctoArtSp;

        public decimal Descuento { get; set; }
        public bool FueTopado { get; set; }
        public List<TmspTipoDscto> DescuentoTipos { get; set; }
        public TmspBoCliente Cliente { get; set; }
        public DateTime Fecha { get; set; }
        public DateTime Hora { get; set; }
        public decimal PrecioUnitario { get; set; }
        public string NombrePrecio { get; set; }
        public bool AplicaDsctoVol { get; set; }
        public int IdDeSucursal { get; set; }

        public TmspCalcDsctoArtSp()
        {
            // The persistor keeps a reference to this instance, so it reads and writes the
            // properties of this object.
            FPersistorCalcDsctoArtSp = new TmspPersistorCalcDsctoArtSp(this);
            DescuentoTipos = new List<TmspTipoDscto>();
        }

        public void CalcDscto(TmspBoArticulo AArticulo, decimal AUnidades)
        {
            Descuento = 0;
            FueTopado = false;
            // The reset happens before the Id check, so an early return still leaves no values
            // from a previous call in these three members.
            DescuentoTipos.Clear();

            // An article Id of 0 returns with Descuento 0, FueTopado false and an empty
            // DescuentoTipos, while PrecioUnitario, NombrePrecio and AplicaDsctoVol keep whatever
            // they held before.
            if (AArticulo.Id == 0) return;

            FPersistorCalcDsctoArtSp.ObtenerDsctos(AArticulo.Id, AUnidades);  
        }
    }
}
