using System.Collections.Generic;
using BrilalinComun;
using ObdeBex;

namespace ElteVel
{
    /// <summary>
    /// Clase que permite recuperar la lista de razones por las que un cliente se encuentra suspendido.
    /// </summary>

    public class TmspRazonesSuspensionClienteMer
    {
        /// <summary>Recupera la lista de las razones por las que un cliente está suspendido y no se le pueden vender productos.</summary>
        /// <returns>
        /// <list type="bullet">
        /// <item>Si el cliente no está suspendido y no viola ninguna reglas de crédito, se regresa una lista con un elemento vacío.</item>
        /// <item>De lo contrario, la lista contendrá un elemento para cada restricción violada con la descripción de la restricción.</item>
        /// </list>
        /// </returns>
        /// <exception cref="TmspException">
        /// Se levanta la excepción <i>TmspException</i> en caso de que el cliente se haya recuperado con LazyLoad = true.
        /// </exception>
        public List<string> RazonesSuspensionCliente(TmspBoCliente ABoCliente)
        {
            var lLista = new List<string>();
            // A new client gets a one-element list holding an empty string before any credit rule
            // is checked.
            if (ABoCliente.EsClienteNuevo)
            {
                lLista.Add(string.Empty);
                return lLista;
            }
            // A null SaldoCargos is taken to mean the client was loaded lazily. It is checked
            // before any rule reads it.
            if (ABoCliente.SaldoCargos == null)
            {
                throw new TmspException("No se pueden determinar las razones de suspensión de ventas. Recupere el cliente con LazyMode = false", 0, "TmspBoCliente");
            }

            if (ABoCliente.StrategyPoliticasCredito.VerificaSituacionCliente)
            {
                //La propiedad Situación del cliente representa las opciones (N)Normal, (C)Suspendido de crédito, (V)Suspendido de ventas
                if (ABoCliente.SituacionCliente == "C")
                {
                    lLista.Add("Cliente suspendido de crédito.");
                }
                if (ABoCliente.SituacionCliente == "V")
                {
                    lLista.Add("Cliente suspendido de ventas.");
                }
            }
            if (ABoCliente.StrategyPoliticasCredito.VerificaSaldosVencidos && ABoCliente.SaldoCargos.NumCargos > 0)
            {
                // The text reports the configured threshold. For example, 1 gives "Atraso mayor de
                // 1 día." and 1500 gives "Atraso mayor de 1,500 días." under comma grouping.
                string lAux = "Atraso mayor de " + ABoCliente.StrategyPoliticasCredito.DiasDeAtrasoSaldosVencidos.ToString("###,##0");
                lAux += ABoCliente.StrategyPoliticasCredito.DiasDeAtrasoSaldosVencidos == 1 ? " día." : " días.";
                lLista.Add(lAux);
            }
            // A limit of 0 skips this check. For example, a limit of 1000 with 0 available adds
            // the reason.
            if (ABoCliente.StrategyPoliticasCredito.VerificarLimiteCredito &&
                ABoCliente.LimiteCredito != 0 &&
                ABoCliente.CreditoDisponible <= 0)
            {
                lLista.Add("Límite de crédito excedido.");
            }
            return lLista;
        }
    }
}
