/*
 * Carries one dated balance and its charge id, which TmspSaldoDeCargos sums when the due date is
 * in range.
 */
using System;

namespace ObdeBex
{
    public class TmspPlazoSaldo
    {

        public DateTime FechaVencimiento { get; set; }

        public Decimal Saldo { get; set; }

        public int CargoId { get; set; }

        public Boolean Plazos { get; set; }
    }
}
