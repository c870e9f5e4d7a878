/*
 * Holds a customer id and the advance balance computed for it.
 */
namespace ObdeBex
{
    public class TmspTotalAnticiposCliente
    {

        public int IdCliente { get; set; }

        public decimal SaldoAnticipos { get; set; }

    }
}
