/*
 * Carries one bank account's data on top of TmspObjetoDeNegocio: the bank, the account type and
 * the currency as integer ids, plus branch, account number and CLABE, cheque numbering,
 * reconciliation settings, ledger account, and creation and last-change audit fields.
 */
using System;

using BrilalinComun;
using BrilalinComun.Bd;

namespace ObdeBex
{
    public class TmspBoCuentaBancaria : TmspObjetoDeNegocio
    {
        public string Nombre { get; set; }
        /// <summary>
        /// Related records are held by id only; nothing here loads the bank, the account type or
        /// the currency.
        /// </summary>
        public int BancoId { get; set; }
        public string Sucursal { get; set; }
        public string NumCuenta { get; set; }
        public string Clabe { get; set; }
        public bool ChequeAutom { get; set; }
        public string SigCheque { get; set; }
        public int TipoCtaBanId { get; set; }
        public int MonedaId { get; set; }
        public bool Conciliar { get; set; }
        public int DigitosConci { get; set; }
        public DateTime FechaIniConci { get; set; }
        public DateTime FechaUltConci { get; set; }
        public string CuentaContable { get; set; }
        public bool EsPredet { get; set; }
        public string UsuarioCreador { get; set; }
        public DateTime FechaHoraCreacion { get; set; }
        public string UsuarioAutCreacion { get; set; }
        public string UsuarioUltModif { get; set; }
        public DateTime FechaHoraUltModif { get; set; }
        public string UsuarioAutModif { get; set; }

    }
}
