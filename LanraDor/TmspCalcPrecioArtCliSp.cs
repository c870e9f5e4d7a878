/*
 * Computes the unit price and price name of an article for a client by running a stored procedure
 * through a persistor, which writes the results back onto this object. The constructor loads the
 * local currency as the default target currency. CalcPrecio requires both Cliente and the article
 * and throws a TmspException before any database call when either is null.
 */
using System;
using BrilalinComun;
using ObdeBex;
using DorreRel;

namespace LanraDor
{
    public interface ImspCalcPrecio
    {
        decimal PrecioUnitario { get; set; }
        string NombrePrecio { get; set; }
        void CalcPrecio(TmspBoArticulo AArticulo);
        DateTime Fecha { get; set; }
        TmspBoCliente Cliente { get; set; }
        TmspBoMoneda MonedaDestino { get; set; }
        int IdDeSucursal { get; set; }
    }

    /// <summary>
    /// Calcula el precio para un artículo y cliente específicos mediante un stored procedure
    /// </summary>
    public class TmspCalcPrecioArtCliSp : ImspCalcPrecio
    {
        readonly TmspPersistorMisc FPersistor;
        readonly TmspPersistorCalcPrecioArtCliSp FPersistorCalcPrecioArtCliSp;

        public decimal PrecioUnitario { get; set; }
        public string NombrePrecio { get; set; }        
        public DateTime Fecha { get; set; }
        public TmspBoCliente Cliente { get; set; }
        public TmspBoMoneda MonedaDestino { get; set; }
        public int IdDeSucursal { get; set; }

        public TmspCalcPrecioArtCliSp()
        {
            FPersistor = new TmspPersistorMisc();
            FPersistorCalcPrecioArtCliSp = new TmspPersistorCalcPrecioArtCliSp(this);

            // MonedaDestino starts as the local currency: its Id is fetched first and the full
            // record is then loaded with Recuperar. Callers may replace it before calling
            // CalcPrecio.
            MonedaDestino = new TmspBoMoneda { Id = FPersistor.GetMonedaLocalId() };
            MonedaDestino.Recuperar(false);
        }

        public void CalcPrecio(TmspBoArticulo AArticulo)
        {
            if (Cliente == null)
                throw new TmspException("No se indicó el cliente.", 0, " CalcPrecio ");

            if (AArticulo == null)
                throw new TmspException("No se indicó el artículo.", 0, " CalcPrecio ");

            // The result comes back as PrecioUnitario and NombrePrecio on this object rather than
            // as a return value.
            FPersistorCalcPrecioArtCliSp.ObtenerPrecio(AArticulo.Id);
        }
    }
}
