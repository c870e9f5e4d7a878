using System;

namespace BrilalinComun
{
    /// <summary>
    /// Convierte importes entre monedas con el tipo de cambio a la fecha.
    /// </summary>
    public static class TmspConversionCantidadMoneda
    {
        public static decimal ConvierteImporte(decimal AImporte, TmspBoMoneda AMonedaOrigen, DateTime AFecha, TmspBoMoneda AMonedaDestino)
        {
            // Uses the origin's rate at AFecha, which is 1 when the origin is the local currency.
            return ConvierteImporte(AImporte, AMonedaOrigen, AFecha, AMonedaDestino, AMonedaOrigen.GetTipoCambio(AFecha));
        }

        //ATipoCambio es el de la moneda origen; el importe pasa a moneda local y de ahí a la destino
        public static decimal ConvierteImporte(decimal AImporte, TmspBoMoneda AMonedaOrigen, DateTime AFecha, TmspBoMoneda AMonedaDestino, decimal ATipoCambio)
        {
            if (AMonedaOrigen.Id == AMonedaDestino.Id)
                return AImporte;
            // 100 at an origin rate of 20 to a destination rate of 19.5 gives 102.56. Math.Round
            // on decimal rounds half to even, so 0.125 becomes 0.12.
            return Math.Round(AImporte * ATipoCambio / AMonedaDestino.GetTipoCambio(AFecha), 2);
        }
    }
}
