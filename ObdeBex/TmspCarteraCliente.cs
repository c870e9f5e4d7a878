using System;
using BrilalinComun;
using System.Data;
using System.Data.Common;

namespace ObdeBex
{
    /// <summary>
    /// Clase que maneja la información de la cartera de un cliente
    /// </summary>
    public class TmspCarteraCliente
    {
        #region "[ atributos ]"
        //Clientes
        private readonly TmspClienteSaldoPorAcreditar FSaldoPorAcreditar;
        /// <summary>
        /// Filled only by CalcularCartera. Until that runs, CobrosXLiberar reflects no client.
        /// </summary>
        private readonly TmspListaCobrosXLiberar FListaCobrosXLiberar;

        //Varios
        private readonly TmspPersistorCarteraCliente FPersistor;
        private TmspTotalAnticiposCliente FTotalAnticiposCliente;

        //Saldos vencidos
        private decimal FSaldoVencido1;
        private decimal FSaldoVencido2;
        private decimal FSaldoVencido3;

        //Saldos x vencer
        private decimal FSaldoxVencer1;
        private decimal FSaldoxVencer2;
        private decimal FSaldoxVencer3;
        #endregion

        #region "[ propiedades ]"
        //Varios
        /// <summary>
        /// Refrencia al cliente al que pertenece la cartera
        /// </summary>
        public TmspBoCliente Cliente { get; set; }

        /// <summary>
        /// Periodos de días para clasificar los saldos por vencer y los vencidos
        /// </summary>
        public int DiasPeriodoxVencer { get; set; }
        /// <summary>
        /// Both periods default to 30 days in the constructor.
        /// </summary>
        public int DiasPeriodoVencido { get; set; }

        //Tablas
        /// <summary>
        /// Información de los cargos vigentes del cliente con sus respectivas partidas
        /// </summary>
        public System.Data.DataTable CargosDelCliente
        {
            // Every read goes back to the persistor, so store the table instead of reading this
            // repeatedly.
            get { return FPersistor.GetCargosDelCliente(this); }
        }

        //Saldos vencidos
        /// <summary>
        /// Saldo del cliente considerando el periodo de vencidos 1
        /// </summary>
        public decimal SaldoVencido1
        {
            get { return FSaldoVencido1; }
        }

        /// <summary>
        /// Saldo del cliente considerando el periodo de vencidos 2
        /// </summary>
        public decimal SaldoVencido2
        {
            get { return FSaldoVencido2; }
        }

        /// <summary>
        /// Saldo del cliente considerando el periodo de vencidos 3
        /// </summary>
        public decimal SaldoVencido3
        {
            get { return FSaldoVencido3; }
        }

        //Saldos por vencer
        /// <summary>
        /// Saldo del cliente considerando el periodo por vencer 1
        /// </summary>
        public decimal SaldoxVencer1
        {
            get { return FSaldoxVencer1; }
        }

        /// <summary>
        /// Saldo del cliente considerando el periodo por vencer 2
        /// </summary>
        public decimal SaldoxVencer2
        {
            get { return FSaldoxVencer2; }
        }

        /// <summary>
        /// Saldo del cliente considerando el periodo por vencer 3
        /// </summary>
        public decimal SaldoxVencer3
        {
            get { return FSaldoxVencer3; }
        }

        //Total por categorias
        /// <summary>
        /// Saldo total de los vencidos del cliente
        /// </summary>
        public Decimal TotalSaldoVencido
        {
            get
            {
                // The sum of the three overdue periods. It stays 0 until CalcularCartera has run.
                return FSaldoVencido1 + FSaldoVencido2 + FSaldoVencido3;
            }
        }

        /// <summary>
        /// Saldo total de los por vencer del cliente
        /// </summary>
        public Decimal TotalSaldoxVencer
        {
            get
            {
                return FSaldoxVencer1 + FSaldoxVencer2 + FSaldoxVencer3;
            }
        }

        //Otros valores para graficar
        /// <summary>
        /// Saldo del cliente de facturas pagadas por anticipado
        /// </summary>
        public Decimal ClienteSaldoPorAcreditar { get { return FSaldoPorAcreditar.Monto; } }

        /// <summary>
        /// Saldo del cliente refernete a anticipos de facturas que no necesariamente estan pagadas por anticipado
        /// </summary>
        public Decimal ClienteTotalAnticipos { get { return FTotalAnticiposCliente.SaldoAnticipos; } }

        /// <summary>
        /// Propiedad que indica el crédito disponible que tiene el cliente calculado en base al límite de crédito, 
        /// el saldo de las cuentas por cobrar y los pedidos y remisiones generadas y por surtir
        /// </summary>
        public Decimal ClienteCreditoDisponible { get { return Cliente.ResumenDeActividades.ClienteCreditoDisponible;} }

        /// <summary>
        /// Saldo de las cuentas por cobrar del cliente
        /// </summary>
        public Decimal ClienteSaldo { get { return Cliente.ResumenDeActividades.ClienteSaldo; } }

        /// <summary>
        /// Tabla con los cobros que estan a la espera de que el acreditado autorice que se libere su o sus correspondientes
        /// Órdenes de compra
        /// </summary>
        public DataTable CobrosXLiberar { get { return FListaCobrosXLiberar.CobrosXLiberar; } }

        #endregion

        #region "[ métodos ]"

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TmspCarteraCliente()
            : base()
        {
            FSaldoPorAcreditar = new TmspClienteSaldoPorAcreditar();
            FTotalAnticiposCliente = new TmspTotalAnticiposCliente();
            FListaCobrosXLiberar = new TmspListaCobrosXLiberar();
            // The default period length for balances not yet due.
            DiasPeriodoxVencer = 30;
            DiasPeriodoVencido = 30;
            FPersistor = new TmspPersistorCarteraCliente();
        }

        /// <summary>
        /// Calcula la información de la cartera del cliente con los datos del cliente previamente recuperado
        /// </summary>
        public void CalcularCartera()
        {
            if (Cliente == null)
            {
                // Cliente must be assigned before calculating. Every step below reads it.
                throw new TmspException("El cliente no ha sido asignado.", 0, "TmspCarteraCliente");
            }

            //Lista de cobros por liberar
            FListaCobrosXLiberar.Cliente = this.Cliente;
            FListaCobrosXLiberar.ObtenerCobrosXLiberar();            

            //Saldo por acreditar
            FSaldoPorAcreditar.ClienteId = Cliente.Id;
            FSaldoPorAcreditar.ObtenerDatos();

            //Recuperar el total de los anticipos del cliente
            TmspPersTotalAnticiposCliente lPersTotalAnt = new TmspPersTotalAnticiposCliente(FTotalAnticiposCliente,
                                                         TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa"));
            // Advances are calculated as of the server date and time, always on the "Empresa"
            // session.
            lPersTotalAnt.Recuperar(Cliente.Id, TmspInfoServerBd.GetFechaHoraServer(), true);

            //Saldos vencidos y por vencer
            decimal[] lSaldos = FPersistor.GetPeriodosSaldos(this);
            // The persistor returns six values: indexes 0 to 2 are the overdue periods and 3 to 5
            // are the not-yet-due periods, in that order.
            FSaldoVencido1 = lSaldos[0];
            FSaldoVencido2 = lSaldos[1];
            FSaldoVencido3 = lSaldos[2];
            FSaldoxVencer1 = lSaldos[3];
            FSaldoxVencer2 = lSaldos[4];
            FSaldoxVencer3 = lSaldos[5];
        }
        #endregion
    }
}
