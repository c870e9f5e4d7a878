/*
 * Runs the GET_DSCTO_ART stored procedure for the calculator this persistor was created with,
 * passing the client, article, sale date and time, units and branch. It copies the procedure's
 * outputs back onto that calculator inside a serializable transaction on the "Empresa" session,
 * which is committed after all results are read. Besides the total discount and the cap flag, it
 * records the unit price, the price name and the volume flag. It also appends three per-type
 * discount entries tagged C, V and P.
 */
using System.Text;
using BrilalinComun;
using DorreRel;

namespace LanraDor
{
    /// <summary>
    /// Persistor para calcular el descuento para un artículo, cliente y unidades específicos mediante un stored procedure
    /// </summary>
    public class TmspPersistorCalcDsctoArtSp
    {      
        readonly TmspSesionBD FSesionBD;
        readonly TmspCalcDsctoArtSp FCalcDsctoArtSp;

        public TmspPersistorCalcDsctoArtSp(TmspCalcDsctoArtSp ACalcDsctoArtSp)
        {
            // The session is obtained by name from the global instance rather than created here.
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FCalcDsctoArtSp = ACalcDsctoArtSp;        
        }
        
        public void ObtenerDsctos(int AArticuloId, decimal AUnidades)
        {
            // The isolation level has to be set before StartTransaction to apply to this
            // transaction.
            FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.SERIALIZABLE, false);
            FSesionBD.StartTransaction(this);

            var lQryGetPoliticaVigente = new StringBuilder();
            lQryGetPoliticaVigente.AppendLine("EXECUTE PROCEDURE GET_DSCTO_ART (@CLIENTE_ID, @ARTICULO_ID, @FECHA_VENTA, @HORA_VENTA, " +
                                              "@UNIDADES, @SUCURSAL_ID) ");
            FSesionBD.SetQuery(lQryGetPoliticaVigente.ToString());

            // Cliente must be set on the calculator beforehand, because a null Cliente throws
            // here.
            FSesionBD.SetQueryParamAsId("CLIENTE_ID", FCalcDsctoArtSp.Cliente.Id);
            FSesionBD.SetQueryParamAsId("ARTICULO_ID", AArticuloId);
            FSesionBD.SetQueryParam("FECHA_VENTA", FCalcDsctoArtSp.Fecha);
            FSesionBD.SetQueryParam("HORA_VENTA", FCalcDsctoArtSp.Hora);
            FSesionBD.SetQueryParam("UNIDADES", AUnidades);
            FSesionBD.SetQueryParam("SUCURSAL_ID", FCalcDsctoArtSp.IdDeSucursal);
            // Each output registered here is read back by the same name after
            // EjecutarQueryProcedure runs.
            FSesionBD.SetQueryParamReturn("PRECIO_UNITARIO");
            FSesionBD.SetQueryParamReturn("NOMBRE_PRECIO");
            FSesionBD.SetQueryParamReturn("DESCUENTO");
            FSesionBD.SetQueryParamReturn("FUE_TOPADO");
            FSesionBD.SetQueryParamReturn("DESCUENTO_CLI");
            FSesionBD.SetQueryParamReturn("DESCUENTO_VOL");
            FSesionBD.SetQueryParamReturn("DESCUENTO_PROMO");
            FSesionBD.SetQueryParamReturn("DSCTO_VOL_APL");

            FSesionBD.EjecutarQueryProcedure();

            FCalcDsctoArtSp.Descuento = TmspOpcion.OpcStrToDecimal(FSesionBD.GetQueryParamReturn("DESCUENTO").ToString());
            FCalcDsctoArtSp.FueTopado = TmspOpcion.OpcStrToBool(FSesionBD.GetQueryParamReturn("FUE_TOPADO").ToString());
            FCalcDsctoArtSp.PrecioUnitario = TmspOpcion.OpcStrToDecimal(FSesionBD.GetQueryParamReturn("PRECIO_UNITARIO").ToString());
            FCalcDsctoArtSp.NombrePrecio = FSesionBD.GetQueryParamReturn("NOMBRE_PRECIO").ToString();
            // DSCTO_VOL_APL is compared with the exact text "True", so any other text, such as
            // "true" or "1", gives false.
            FCalcDsctoArtSp.AplicaDsctoVol = FSesionBD.GetQueryParamReturn("DSCTO_VOL_APL").ToString() == "True"? true : false;

            // Entries are appended in the order client, volume, promotion. Since CalcDscto clears
            // the list first, a successful call leaves exactly three entries.
            AgregaDescto("C", FSesionBD.GetQueryParamReturn("DESCUENTO_CLI"));
            AgregaDescto("V", FSesionBD.GetQueryParamReturn("DESCUENTO_VOL"));
            AgregaDescto("P", FSesionBD.GetQueryParamReturn("DESCUENTO_PROMO"));
            
            FSesionBD.CommitTransaction(this);
        }

        void AgregaDescto(string ATipoDescto, object ADescuento)
        {
            // ToString is called on the output value directly, so that value must not be null, and
            // the text is then converted through OpcStrToDecimal.
            var lDescuento = new TmspTipoDscto { Tipo = ATipoDescto, Descuento = TmspOpcion.OpcStrToDecimal(ADescuento.ToString()) };
            FCalcDsctoArtSp.DescuentoTipos.Add(lDescuento);
        }
    }
}
