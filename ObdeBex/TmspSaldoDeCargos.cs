/*
 * Sums the balances of a customer's installments whose due date falls between FechaInicio and
 * FechaFin, and counts the distinct charges behind them. The constructors set the range from a
 * fixed early date up to the server's current date. SaldoCargos and NumCargos only report the last
 * CalculaSaldoCargos run, so it must be called again after the range changes.
 */
using System;
using System.Collections.Generic;
using BrilalinComun;

namespace ObdeBex
{
    public class TmspSaldoDeCargos
    {

        private readonly TmspBoCliente FBoCliente;

        //Esta opción se usa para consultar los saldos de cargos vencidos a una fecha
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }   

        //Saldo de los cargos 
        private Decimal FSaldoCargos;

        public Decimal SaldoCargos
        {
            get { return FSaldoCargos; }
        }

        //Ids de los cargos para visualizar sus documentos
        private List<int> FIdCargos;

        public int NumCargos
        {
            get { return this.FIdCargos.Count; }
        }

        public TmspSaldoDeCargos(TmspBoCliente ABoCliente)
        {
            FIdCargos = new List<int>();

            this.FechaInicio = new DateTime(1900, 1, 1);
            // Server date without time, so installments due today fall inside the range.
            this.FechaFin = TmspInfoServerBd.GetFechaHoraServer().Date;

            FBoCliente = ABoCliente;

        }

        public TmspSaldoDeCargos(TmspBoCliente ABoCliente, string ASesion)
        {
            FIdCargos = new List<int>();

            this.FechaInicio = new DateTime(1900, 1, 1);
            this.FechaFin = TmspInfoServerBd.GetFechaHoraServerSesion(ASesion).Date;

            FBoCliente = ABoCliente;

        }

        public void CalculaSaldoCargos()
        {
            // Checked before the reset, so an invalid range keeps the previous results.
            if (this.FechaInicio > this.FechaFin)
            {
                throw new TmspException("La fecha inicial no puede ser mayor a la fecha final.", 0, "TmspSaldoDeCargosVencidos");
            }

            FSaldoCargos = 0;

            FIdCargos = new List<int>();

            // With no installment list, the result is a zero balance and no charges.
            if (this.FBoCliente.ListaPlazos == null)
            {
                return;
            }

            foreach (TmspPlazoSaldo plazoSaldo in this.FBoCliente.ListaPlazos.Values)
            {
                // Both ends are inclusive, so a due date equal to FechaFin counts.
                if (plazoSaldo.FechaVencimiento >= this.FechaInicio && plazoSaldo.FechaVencimiento <= this.FechaFin)
                {
                FSaldoCargos += plazoSaldo.Saldo;

                // A charge with several installments in range adds each balance but is counted
                // once in NumCargos.
                if (this.FIdCargos.IndexOf(plazoSaldo.CargoId) == -1)
                {
                    this.FIdCargos.Add(plazoSaldo.CargoId);
                }
                }
            }
        }
    }
}
