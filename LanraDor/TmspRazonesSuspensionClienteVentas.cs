/*
 * Lists the reasons a client is suspended or limited to cash sales. Each check runs only when the
 * client's credit-policy strategy enables it: situation, overdue balances and credit limit. The
 * "ventas sólo de contado" wording is used when the matching action on the TmspBoPreferenciasVe
 * strategy, trimmed, is "C".
 */
namespace LanraDor
{
    using System.Collections.Generic;

    using BrilalinComun;
    using ObdeBex;

    public class TmspRazonesSuspensionClienteVentas
    {
        public List<string> RazonesSuspensionCliente(TmspBoCliente ABoCliente)
        {
            List<string> vLstRazonesSuspension = new List<string>();
            // The cast runs before the new-client return. StrategyPoliticasCredito must therefore
            // be a TmspBoPreferenciasVe, or null, even for new clients.
            TmspBoPreferenciasVe strategy = (TmspBoPreferenciasVe)ABoCliente.StrategyPoliticasCredito;
            if (ABoCliente.EsClienteNuevo)
            {
                // A new client gets a list with one empty string, not an empty list, and skips the
                // SaldoCargos check below.
                vLstRazonesSuspension.Add(string.Empty);
                return vLstRazonesSuspension;
            }

            // SaldoCargos is needed for the overdue check and is null when the client was loaded
            // lazily, so this throws instead of giving a partial answer.
            if (ABoCliente.SaldoCargos == null)
            {
                throw new TmspException(
                    "No se pueden determinar las razones de suspensión de ventas. Recupere el cliente con LazyMode = false",
                    0, "TmspBoCliente");
            }

            // Si la estrategia actual de ventas del cliente es de sólo si no incurre con las políticas
            // de crédito y el cliente está suspendido
            if (ABoCliente.StrategyPoliticasCredito.VerificaSituacionCliente)
            {
                // Only situations "C" and "V" add a message; any other value adds nothing.
                if (ABoCliente.SituacionCliente == "C")
                {
                    vLstRazonesSuspension.Add("Cliente suspendido de crédito.");
                }
                 
                if (ABoCliente.SituacionCliente == "V")
                {
                    vLstRazonesSuspension.Add("Cliente suspendido de ventas.");
                }
            }

            // Saldos vencidos
            if (ABoCliente.StrategyPoliticasCredito.VerificaSaldosVencidos)
            {
                // Any overdue charge (NumCargos > 0) gives one message. Example: 1 day gives
                // "Atraso mayor de 1 día." and 1500 days gives "Atraso mayor de 1,500 días." The
                // group separator follows the current culture.
                if (ABoCliente.SaldoCargos.NumCargos > 0 && strategy.VerificaSaldosVencidosAccion.Trim() == "C")
                {
                    string vAddRazon = "Atraso mayor de "
                                      + ABoCliente.StrategyPoliticasCredito.DiasDeAtrasoSaldosVencidos.ToString("###,##0");
                    vAddRazon += ABoCliente.StrategyPoliticasCredito.DiasDeAtrasoSaldosVencidos == 1
                                     ? " día (ventas sólo de contado)."
                                     : " días (ventas sólo de contado).";

                    vLstRazonesSuspension.Add(vAddRazon);
                }
                else if (ABoCliente.SaldoCargos.NumCargos > 0)
                {
                    string vAddRazon = "Atraso mayor de "
                                       + ABoCliente.StrategyPoliticasCredito.DiasDeAtrasoSaldosVencidos.ToString("###,##0");
                    vAddRazon += ABoCliente.StrategyPoliticasCredito.DiasDeAtrasoSaldosVencidos == 1
                                     ? " día."
                                     : " días.";

                    vLstRazonesSuspension.Add(vAddRazon);
                }
            }

            if (ABoCliente.StrategyPoliticasCredito.VerificarLimiteCredito)
            {
                // A limit of 0 never triggers this check. Available credit of exactly 0 counts as
                // exceeded.
                if (ABoCliente.LimiteCredito != 0 && ABoCliente.CreditoDisponible <= 0 && strategy.VerificaLimiteCreditoAccion.Trim() == "C")
                {
                    vLstRazonesSuspension.Add("Límite de crédito excedido (ventas sólo de contado).");
                }
                else if (ABoCliente.LimiteCredito != 0 && ABoCliente.CreditoDisponible <= 0)
                {
                    vLstRazonesSuspension.Add("Límite de crédito excedido.");
                }
            }

            return vLstRazonesSuspension;
        }
    }
}
