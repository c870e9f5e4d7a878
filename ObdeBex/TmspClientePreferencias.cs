namespace ObdeBex
{
    public class TmspClientePreferencias
    {
        /// <summary>
        /// Identificador del cliente del que se desean las preferencias
        /// </summary>
        public int IdCliente { get; set; }
        /// <summary>
        /// Identificador de la Forma de cobro (Clave de concepto) de la cuál se desea recuperar la información.
        /// </summary>
        public int IdFormaCobroAConsultar { get; set; }
        /// <summary>
        /// Identificador de la forma de cobro, correspondiente a la preferencia del cliente
        /// </summary>
        public int IdFormaCobroPreferencia { get; set; }
        public string NumCuentaPago { get; set; }
        public int BancoOrigId { get; set; }


        public TmspClientePreferencias()
        {
            Inicializar();
        }

        /// <summary>
        /// Does nothing, so every id stays 0 and NumCuentaPago stays null until assigned.
        /// </summary>
        public void Inicializar()
        {
        }

    }
}
