/*
 * Contract for computing the totals of an ImspDoctoVe, given an ASoloLectura flag.
 */
namespace LanraDor
{
    public interface ImspCalcTotalesDoctoVe
    {
        void CalculaTotales(ImspDoctoVe ADoctoVe, bool ASoloLectura);
    }
}
