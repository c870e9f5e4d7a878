using System;
using System.Collections.Generic;
using BrilalinComun;
using System.Data.Common;
using BrilalinComun.TmspCommon;

namespace ObdeBex
{
    /// <summary>
    /// Clase que representa el resumen de actividades de un cliente
    /// </summary>
    public abstract class TmspBoResumenDeActividades : TmspObjetoDeNegocio
    {
        private Int32 FCobros = 0;
        private decimal FMontoCobros = 0;
        private bool FEsResumenDeClienteNuevo = false;

        /// <summary>
        /// Número total de cobros
        /// </summary>
        public Int32 Cobros
        {
            get { return FCobros; }
            set
            {
                FCobros = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("Cobros");
            }
        }

        /// <summary>
        /// Monto total de los cobros
        /// </summary>
        public Decimal MontoCobros
        {
            get { return FMontoCobros; }
            set
            {
                FMontoCobros = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("MontoCobros");
            }
        }

        /// <summary>
        /// Indica si el cliente es nuevo, por lo que
        /// el resumen no debe ser recuperado de la base de datos
        /// </summary>
        public Boolean EsResumenDeClienteNuevo
        {
            get { return FEsResumenDeClienteNuevo; }
            set
            {
                FEsResumenDeClienteNuevo = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("EsResumenDeClienteNuevo");
            }
        }

        /// <summary>
        /// Saldo de las cuentas por cobrar del cliente
        /// </summary>
        public Decimal ClienteSaldo
        {
            // For a new client this returns 0 without reading FSaldoCliente, which is not loaded
            // in that case.
            get { return (FEsResumenDeClienteNuevo ? 0 : FSaldoCliente.Monto); }
        }

        /// <summary>
        /// Propiedad que indica el crédito disponible que tiene el cliente calculado en base al límite de crédito, 
        /// el saldo de las cuentas por cobrar y los pedidos y remisiones generadas y por surtir
        /// </summary>
        public Decimal ClienteCreditoDisponible
        {
            // A negative available credit is reported as zero. Example: limit 1000 with balance
            // 1200 gives Monto -200, reported as 0.
            get { return FEsResumenDeClienteNuevo ? 0 : (FCreditoDisponible.Monto <= 0 ? 0 : FCreditoDisponible.Monto); }
        }
        
        /// <summary>
        /// Clase que calcula el saldo del cliente
        /// </summary>
        protected TmspClienteSaldo FSaldoCliente;

        /// <summary>
        /// Clase que calcula el crédito disponible de un cliente
        /// </summary>
        protected TmspClienteCreditoDisponible FCreditoDisponible;

        /// <summary>
        /// Lista de resumenes de montos de pedidos generados
        /// </summary>
        public List<TmspResumenDePedidosPorMoneda> ListaResumenPedidosGenerados { get; set; }

        /// <summary>
        /// Lista de resumenes de montos de pedidos por surtir
        /// </summary>
        public List<TmspResumenDePedidosPorMoneda> ListaResumenPedidosXSurtir { get; set; }

        /// <summary>
        /// Inicializa el objeto
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();
            this.FCobros = 0;
            this.FMontoCobros = 0;
            this.FEsResumenDeClienteNuevo = false;
            // Clears the lists, so CrearObjetosEmbebidos or CrearObjetosEspecSesion must run first
            // or this throws NullReferenceException.
            this.ListaResumenPedidosGenerados.Clear();
            this.ListaResumenPedidosXSurtir.Clear();
        }

        /// <summary>
        /// Crea el objeto
        /// </summary>
        public override void CrearObjetosEmbebidos()
        {
            // These objects are bound to the default "Empresa" session. Use
            // CrearObjetosEspecSesion to bind them to another session.
            FSaldoCliente = new TmspClienteSaldo();
            FCreditoDisponible = new TmspClienteCreditoDisponible();
            ListaResumenPedidosGenerados = new List<TmspResumenDePedidosPorMoneda>();
            ListaResumenPedidosXSurtir = new List<TmspResumenDePedidosPorMoneda>();
        }

        /// <summary>
        /// Crea los objetos embebidos de una sesion específica
        /// </summary>
        public void CrearObjetosEspecSesion(string ASesion)
        {
            // Binds the balance and credit objects to the named session so they query the same
            // database as the persistor.
            FSaldoCliente = new TmspClienteSaldo(ASesion);
            FCreditoDisponible = new TmspClienteCreditoDisponible(ASesion);
            ListaResumenPedidosGenerados = new List<TmspResumenDePedidosPorMoneda>();
            ListaResumenPedidosXSurtir = new List<TmspResumenDePedidosPorMoneda>();
        }

        /// <summary>
        /// Crea los objetos embebidos de una sesion específica
        /// </summary>
        public void CrearObjetosEspecSesion(TmspSesionBD ASesion)
        {
            FSaldoCliente = new TmspClienteSaldo(ASesion);
            FCreditoDisponible = new TmspClienteCreditoDisponible(ASesion);
            ListaResumenPedidosGenerados = new List<TmspResumenDePedidosPorMoneda>();
            ListaResumenPedidosXSurtir = new List<TmspResumenDePedidosPorMoneda>();
        }

        /// <summary>
        /// Recupera los objetos embebidos
        /// </summary>
        public override void RecuperarObjetosEmbebidos()
        {
            //Recuperar el saldo del cliente
            FSaldoCliente.ClienteId = this.Id;
            // ClienteId must be copied from Id before ObtenerDatos runs.
            FSaldoCliente.ObtenerDatos();

            //Recuperar el crédito disponible
            FCreditoDisponible.ClienteId = this.Id;
            // FCreditoDisponible recalculates the balance with its own TmspClienteSaldo, so the
            // balance is queried twice.
            FCreditoDisponible.ObtenerDatos();
        }

        /// <summary>
        /// Recuperación del objeto
        /// </summary>
        /// <param name="ALazyMode"></param>
        public override void Recuperar(bool ALazyMode)
        {
            try
            {
                Persistor.Recuperar();
                // The embedded objects are loaded only when not in lazy mode and the client is not
                // new. A new client's totals read as 0 anyway.
                if (!ALazyMode & !this.EsResumenDeClienteNuevo)
                {
                    RecuperarObjetosEmbebidos();
                }
                // The flags are cleared after every successful read, including lazy reads.
                EsNuevo = false;
                EsModificado = false;
            }
            catch (TmspException exc)
            {
                // The error message is written first, then the exception is rethrown unchanged.
                RedactarError(exc, "leer");
                throw;
            }
        }

        /// <summary>
        /// Guarda el resumen de actividades
        /// </summary>
        public override void Guardar()
        {
            // Always throws. The activity summary is read-only.
            throw new TmspException("No hay implementacion del Guardar para el resumen de actividades.", 0, "BoResumenDeActividades");
        }

        /// <summary>
        /// Actualiza un objeto del negocio con los datos de la base de datos
        /// </summary>
        /// <param name="AId"></param>
        /// <param name="ALazyMode"></param>
        public override void Recuperar(int AId, bool ALazyMode)
        {
            // Always throws. Use Recuperar(bool) with Id set instead.
            throw new TmspException("No hay implementacion del Recuperar por id para el resumen de actividades.", 0, "BoResumenDeActividades");
        }
    }
}
