/*
 * Works out the totals of a sales document after checking that it has a document, a client with a
 * non-zero Id and a date. One pass over the lines always recomputes SubTotal and the per-line
 * discount total. When ASoloLectura is false, it also derives the extra discount (percentage from
 * amount or the reverse), computes ImporteNeto and spreads the discount across the lines. It then
 * asks the shared CalcImpuestos for each line's taxes and withholdings and adds them up. In
 * read-only mode, TotalImpuestos, TotalRetenciones, the discount fields and the lines keep their
 * earlier values.
 */
namespace LanraDor
{
    using BrilalinComun;

    public class TmspStrgyCalcTotalesDoctoVe : ImspStrgyCalcTotalesDoctoVe
    {
        public TmspCalcImpuestosPartida CalcImpuestos { get; set; }

        /// <summary>
        /// With no argument, the tax calculator uses the session named "Empresa".
        /// </summary>
        public TmspStrgyCalcTotalesDoctoVe()
            : base()
        {
            InicializarConstructor("Empresa");
        }

        public TmspStrgyCalcTotalesDoctoVe(string ANombreSesion)
            : base()
        {
            InicializarConstructor(ANombreSesion);
        }

        public TmspStrgyCalcTotalesDoctoVe(TmspSesionBD ASesion)
            : base()
        {
            InicializarConstructor(ASesion);
        }

        private void InicializarConstructor(string ANombreSesion)
        {
            CalcImpuestos = new TmspCalcImpuestosPartida(ANombreSesion);
        }

        private void InicializarConstructor(TmspSesionBD ASesion)
        {
            CalcImpuestos = new TmspCalcImpuestosPartida(ASesion);
        }

        public void CalculaTotales(TmspBoDoctoVe ADoctoVe, bool ASoloLectura)
        {
            decimal vPctjeDscto;
            int vPosPartidaUltimaConImporte = 0;

            if (ADoctoVe == null)
            {
               throw new TmspException("No se indicó el documento.", 0, " CalculaTotales ");
            }

            if (ADoctoVe.Cliente == null)
            {
                throw new TmspException("No se indicó el cliente.", 0, " CalculaTotales ");
            }

            if (ADoctoVe.Cliente.Id == 0)
            {
                throw new TmspException("No se indicó el cliente.", 0, " CalculaTotales ");
            }

            if (string.IsNullOrEmpty(ADoctoVe.Fecha.ToString(System.Globalization.CultureInfo.CurrentCulture)))
            {
                throw new TmspException("No se indicó la fecha.", 0, " CalculaTotales ");
            }

            ADoctoVe.SubTotal = 0;
            ADoctoVe.TotalDescuentoArt = 0;

            if (!ASoloLectura)
            {
                vPosPartidaUltimaConImporte = 0;
                ADoctoVe.TotalImpuestos = 0;
                ADoctoVe.TotalRetenciones = 0;
            }

            for (int vIdx = 0; vIdx < ADoctoVe.ListaPartidas.Count; vIdx++)
            {
                // Example: 2 units at 50.00 give an amount of 100.00; PctjeDscto 10 becomes 0.10
                // and gives a discount of 10.00.
                decimal vImporte = TmspNumFuncs.RoundMin(ADoctoVe.ListaPartidas[vIdx].Unidades * ADoctoVe.ListaPartidas[vIdx].PrecioUnitario, 0.01M);
                ADoctoVe.SubTotal += vImporte;

                vPctjeDscto = ADoctoVe.ListaPartidas[vIdx].PctjeDscto / 100;
                decimal vImporteDescuento = TmspNumFuncs.RoundMin(vImporte * vPctjeDscto, 0.01M);
                ADoctoVe.TotalDescuentoArt += vImporteDescuento;

                // When the loop ends, this holds the index of the last line whose amount after its
                // own discount is positive, or 0 if there is none. That line later absorbs the
                // rounding remainder of the extra discount.
                if (vImporte - vImporteDescuento > 0)
                {
                    vPosPartidaUltimaConImporte = vIdx;
                }
            }

            if (!ASoloLectura)
            {
                decimal vSaldoConDescuentoArt = TmspNumFuncs.RoundMin(ADoctoVe.SubTotal - ADoctoVe.TotalDescuentoArt, 0.01M);

                // Type "P" derives the amount from the percentage: on a base of 200.00, 5% gives
                // 10.00. Otherwise the amount gives the percentage: 10.00 on 200.00 gives 5. When
                // the base is not positive or the amount exceeds it, the percentage becomes 0 and
                // the amount is kept.
                if (ADoctoVe.TipoDscto == "P")
                {
                    vPctjeDscto = ADoctoVe.DsctoPctje / 100;
                    ADoctoVe.DsctoImporte = TmspNumFuncs.RoundMin(vSaldoConDescuentoArt * vPctjeDscto, 0.01M);
                }
                else if (vSaldoConDescuentoArt > 0 && ADoctoVe.DsctoImporte <= vSaldoConDescuentoArt)
                {
                    ADoctoVe.DsctoPctje = TmspNumFuncs.RoundMin((ADoctoVe.DsctoImporte / vSaldoConDescuentoArt) * 100,
                                                                0.000001M);
                }
                else
                {
                    ADoctoVe.DsctoPctje = 0;
                }

                ADoctoVe.ImporteNeto = ADoctoVe.SubTotal - ADoctoVe.TotalDescuentoArt - ADoctoVe.DsctoImporte;

                // Calcula los descuentos totales de todas las partidas
                decimal vSaldoDscto = ADoctoVe.DsctoImporte;

                for (int i = 0; i < ADoctoVe.ListaPartidas.Count; i++)
                {
                    // Each line's share is figured on its own ImporteNeto, which this method reads
                    // but never sets.
                    decimal vImporteNeto = ADoctoVe.ListaPartidas[i].ImporteNeto;
                    decimal vDsctoPartida;

                    if (ADoctoVe.DsctoImporte > 0)
                    {
                        // Example: an extra discount of 10.00 at 10% on lines of 33.33, 33.33 and
                        // 33.34 gives 3.33 and 3.33. The last line with an amount then takes the
                        // remaining 3.34, so the shares add up to DsctoImporte exactly.
                        if (i == vPosPartidaUltimaConImporte && vSaldoConDescuentoArt >= vSaldoDscto)
                        {
                            vDsctoPartida = vSaldoDscto;
                        }
                        else
                        {
                            vPctjeDscto = ADoctoVe.DsctoPctje / 100;
                            vDsctoPartida = TmspNumFuncs.RoundMin(vPctjeDscto * vImporteNeto, 0.01M);
                        }
                        vSaldoDscto = vSaldoDscto - vDsctoPartida;
                    }
                    else
                    {
                        vDsctoPartida = 0;
                    }

                    ADoctoVe.ListaPartidas[i].DsctoExtra = vDsctoPartida;
                    ADoctoVe.ListaPartidas[i].PrecioTotalNeto = TmspNumFuncs.RoundMin(vImporteNeto - vDsctoPartida, 0.01M);
                    
                }

                // Calcula los impuestos de cada partida
                foreach (ImspPartidaVe vPartida in ADoctoVe.ListaPartidas)
                {
                    // CalcImpuestos is one shared calculator, so each line's TotalImpuestosPartida
                    // and TotalRetencionesPartida are added right after its call, before the next
                    // line overwrites them.
                    CalcImpuestos.CalcularImpuestos(vPartida, ADoctoVe.ImpuestoSustituido, ADoctoVe.ImpuestoSustituto, ADoctoVe.Cliente);
                    ADoctoVe.TotalImpuestos += CalcImpuestos.TotalImpuestosPartida;
                    ADoctoVe.TotalRetenciones += CalcImpuestos.TotalRetencionesPartida;
                }

                // Redondea impuestos totales
                ADoctoVe.TotalImpuestos = TmspNumFuncs.RoundMin(ADoctoVe.TotalImpuestos, 0.01M);
                // Per-line values are added unrounded, and the sums are rounded once here.
                ADoctoVe.TotalRetenciones = TmspNumFuncs.RoundMin(ADoctoVe.TotalRetenciones, 0.01M);
            }
        }
    }

}
