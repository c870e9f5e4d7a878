/*
 * Runs GET_PRECIO_ARTCLI_MON for the price calculator it belongs to, passing the client, article,
 * sale date, target currency and branch. It writes the unit price and price name back onto that
 * calculator. The call is wrapped in a serializable transaction on the "Empresa" session and
 * committed after both outputs are read.
 */
using System.Text;
using BrilalinComun;

namespace LanraDor
{
    public class TmspPersistorCalcPrecioArtCliSp
    {
        readonly TmspSesionBD FSesionBD;
        private readonly TmspCalcPrecioArtCliSp FCalcPrecioArtCliSp;

        public TmspPersistorCalcPrecioArtCliSp(TmspCalcPrecioArtCliSp ACalcPrecioArtCliSp)
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FCalcPrecioArtCliSp = ACalcPrecioArtCliSp;
        }

        public void ObtenerPrecio(int AArticuloId)
        {
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.SERIALIZABLE, false);
            FSesionBD.StartTransaction(this);

            var lQryGetPrecio = new StringBuilder();
            lQryGetPrecio.AppendLine("EXECUTE PROCEDURE GET_PRECIO_ARTCLI_MON(@CLIENTE_ID, @ARTICULO_ID, " +
                                     "@FECHA_VENTA, @MONEDA_DEST_ID, @SUCURSAL_ID) "); 
            FSesionBD.SetQuery(lQryGetPrecio.ToString());

            // CalcPrecio has already rejected a null Cliente, so Cliente.Id can be read here when
            // called through it.
            FSesionBD.SetQueryParamAsId("CLIENTE_ID", FCalcPrecioArtCliSp.Cliente.Id);
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", AArticuloId);
            FSesionBD.SetQueryParam("FECHA_VENTA", FCalcPrecioArtCliSp.Fecha);
            // This is the local currency unless the calculator's MonedaDestino was replaced before
            // CalcPrecio.
            FSesionBD.SetQueryParamAsId("MONEDA_DEST_ID", FCalcPrecioArtCliSp.MonedaDestino.Id);
            FSesionBD.SetQueryParamAsId("SUCURSAL_ID", FCalcPrecioArtCliSp.IdDeSucursal);
            FSesionBD.SetQueryParamReturn("PRECIO_UNITARIO");
            FSesionBD.SetQueryParamReturn("NOMBRE_PRECIO");

            FSesionBD.EjecutarQueryProcedure();

            // The price text is converted with OpcStrToDecimal, while the price name is kept as
            // returned.
            FCalcPrecioArtCliSp.PrecioUnitario = TmspOpcion.OpcStrToDecimal(FSesionBD.GetQueryParamReturn("PRECIO_UNITARIO").ToString());
            FCalcPrecioArtCliSp.NombrePrecio = FSesionBD.GetQueryParamReturn("NOMBRE_PRECIO").ToString();
            FSesionBD.CommitTransaction(this);
        }       
    }
}
