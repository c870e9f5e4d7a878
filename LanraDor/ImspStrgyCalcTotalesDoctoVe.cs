/*
 * Contract for computing the totals of a TmspBoDoctoVe, given an ASoloLectura flag.
 */
namespace LanraDor
{
    public interface ImspStrgyCalcTotalesDoctoVe
    {
        void CalculaTotales(TmspBoDoctoVe ADoctoVe, bool ASoloLectura);
    }
}
