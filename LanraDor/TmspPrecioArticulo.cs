/*
 * Gives the price lists of one article, each a TmspBoPrecio built from a company price id that the
 * persistor supplies. ObtenerPrecios loads every company price once and caches the list in
 * FListaPrecios. ObtenerListasDePreciosDeSucursal rebuilds its list on each call, keeping only the
 * prices a branch may use. Inicializar clears the cache and creates the persistor, passing it this
 * instance; the constructor calls it before Articulo is assigned.
 */
namespace LanraDor
{
    using System;
    using System.Collections.Generic;

    using BrilalinComun;
    using DorreRel;

    public class TmspPrecioArticulo
    {
        /// <summary>Gets or sets the articulo.</summary>
        /// <value>The articulo.</value>
        public TmspBoArticulo Articulo { get; set; }

        private List<TmspBoPrecio> FListaPrecios;
        private TmspPersPrecioArticulo FPersistor;

        /// <summary>Initializes a new instance of the <see cref="TmspPrecioArticulo"/> class.</summary>
        /// <param name="AArticulo">A articulo.</param>
        public TmspPrecioArticulo(TmspBoArticulo AArticulo)
        {
            Inicializar();
            this.Articulo = AArticulo;
        }

        /// <summary>Gets the precios.</summary>
        /// <returns>List.</returns>
        public List<TmspBoPrecio> ObtenerPrecios()
        {
            // Once FListaPrecios is not null, it is returned as is, with no reload.
            if (FListaPrecios != null)
            {
                return FListaPrecios;
            }

            // The cache is assigned before the try. If a TmspException stops the loop partway, the
            // prices built so far are returned and stay cached, so later calls return that shorter
            // list.
            FListaPrecios = new List<TmspBoPrecio>();

            try
            {
                List<int> vListaPrecio = FPersistor.GetPreciosEmpresa();

                // vIdxPrecio moves in step with the foreach, so vListaPrecio[vIdxPrecio] is always
                // the current vPrecio.
                int vIdxPrecio = 0;
                foreach (int vPrecio in vListaPrecio)
                {
                    TmspBoPrecio vBo = new TmspBoPrecio();
                    vBo.Articulo = Articulo;
                    
                    TmspBoPrecioEmp vBoPrecio = new TmspBoPrecioEmp();
                    vBoPrecio.Recuperar(vListaPrecio[vIdxPrecio], false);
                    vBo.PrecioEmpresa = vBoPrecio;
                    vBo.Recuperar(false);
                    FListaPrecios.Add(vBo);
                    vIdxPrecio++;
                }

                return FListaPrecios;
            }
            catch (TmspException)
            {
                return FListaPrecios;
            }
        }
        
        /// <summary>Gets the lista de precios de sucursal.</summary>
        /// <param name="AIdDeSucursal">Id de la Sucursal.</param>
        /// <returns>List.</returns>
        public List<TmspBoPrecio> ObtenerListasDePreciosDeSucursal(int AIdDeSucursal)
        {
            List<TmspBoPrecio> vListaPreciosSucursal = new List<TmspBoPrecio>();

            try
            {
                List<int> vListaPrecio = FPersistor.GetPreciosEmpresa();

                TmspPersistorSucursal vWorker = new TmspPersistorSucursal("Empresa");
                System.Data.DataTable vTable = vWorker.RecuperarElementosDeUnCatalogoALosQueTieneAccesoUnaSucursal(AIdDeSucursal, "PRECIOS_EMPRESA");
                int vIdxPrecio = 0;

                foreach (int vPrecio in vListaPrecio)
                {
                    // A price id is kept when it equals a row's ELEM_CAT_ID. Example: ids [1, 2,
                    // 3] and rows with ELEM_CAT_ID 3 and 1 give prices 1 then 3, in the order of
                    // the company list. A row repeated in the table would add the price twice.
                    foreach (System.Data.DataRow vRenglon in vTable.Rows)
                    {
                        if (vListaPrecio[vIdxPrecio] == Convert.ToInt32(vRenglon["ELEM_CAT_ID"]))
                        {
                            TmspBoPrecio vBo = new TmspBoPrecio();
                            vBo.Articulo = Articulo;

                            TmspBoPrecioEmp vBoPrecio = new TmspBoPrecioEmp();
                            vBoPrecio.Recuperar(vListaPrecio[vIdxPrecio], false);
                            vBo.PrecioEmpresa = vBoPrecio;
                            vBo.Recuperar(false);
                            vListaPreciosSucursal.Add(vBo);
                        }
                    }
                    vIdxPrecio++;
                }

                return vListaPreciosSucursal;
            }
            catch (TmspException)
            {
                // On a TmspException, the prices matched so far are returned. Nothing is cached,
                // so the next call starts over.
                return vListaPreciosSucursal;
            }
        }

        /// <summary>Gets the price with impuestos.</summary>
        /// <param name="APrecio">Precio.</param>
        /// <param name="AFecha">Fecha.</param>
        /// <returns>The price with impuestos.</returns>
        public decimal GetPrecioConImpuestos(decimal APrecio, DateTime AFecha)
        {
            // An article with Id 0 returns 0 without calling the persistor. A TmspException also
            // returns 0, so a result of 0 does not tell these cases apart from a real zero price.
            if (Articulo.Id == 0)
            {
                return 0;
            }

            try
            {
                return FPersistor.GetPrecioConImpuestos(APrecio, AFecha);
            }
            catch (TmspException)
            {
                return 0;
            }
        }

        public void Inicializar()
        {
            FListaPrecios = null;
            FPersistor = new TmspPersPrecioArticulo(this);
        }
    }
}
