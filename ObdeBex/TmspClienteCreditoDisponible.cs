using System;
using System.Text;
using BrilalinComun;
using System.Data.Common;

namespace ObdeBex
{
    /// <summary>
    /// Clase que calcula e informa el crédito disponible de un cliente
    /// </summary>
    public class TmspClienteCreditoDisponible
    {
        #region "[ atributos ]"
        //Varios
        protected TmspSesionBD FSesionBD;
        private readonly TmspClienteSaldo FSaldoCliente;
        private decimal FMonto;
        private decimal FLimiteCredito;
        private bool FTieneCredito;
        #endregion

        #region "[ propiedades ]"
        /// <summary>
        /// Clave del cliente del cual se calculara el crédito disponible
        /// </summary>
        public int ClienteId { get; set; }

        /// <summary>
        /// Monto del crédito disponible
        /// </summary>
        public Decimal Monto
        {
            get { return this.FMonto; }
        }

        /// <summary>
        /// Monto del límite de crédito
        /// </summary>
        public Decimal LimiteCredito
        {
            get { return this.FLimiteCredito; }
        }

        /// <summary>
        /// Indica si el cliente tiene disponible credito
        /// </summary>
        public bool TieneCredito
        {
            get { return this.FTieneCredito; }
        }
        #endregion

        #region "[ métodos ]"
        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TmspClienteCreditoDisponible()
            : base()
        {
            // The default constructor always uses the "Empresa" session.
            this.FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            this.FSaldoCliente = new TmspClienteSaldo();
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TmspClienteCreditoDisponible(TmspSesionBD ASesion)
            : base()
        {
            this.FSesionBD = ASesion;
            this.FSaldoCliente = new TmspClienteSaldo(ASesion);
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TmspClienteCreditoDisponible(string ASesion)
            : base()
        {
            this.FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion(ASesion);
            this.FSaldoCliente = new TmspClienteSaldo(ASesion);
        }

        /// <summary>
        /// Obtiene los datos del objeto
        /// </summary>
        public virtual void ObtenerDatos()
        {
            try
            {
                // The balance is read first, in its own transaction, before the credit-limit
                // transaction starts.
                this.FSaldoCliente.ClienteId = this.ClienteId;
                this.FSaldoCliente.ObtenerDatos();

                //Obtener del límite de crédito
                FSesionBD.SetTransactionType(TmspCommon.TmspTransactionType.tmspReadUncommitted, false);
                this.FSesionBD.StartTransaction(this);

                StringBuilder strSql = new StringBuilder();
                strSql.Append("SELECT LIMITE_CREDITO ");
                strSql.Append("FROM CLIENTES ");
                strSql.Append("WHERE CLIENTE_ID = @CLIENTE_ID ");

                FSesionBD.SetQuery(strSql.ToString());
                FSesionBD.SetQueryParamAsId("CLIENTE_ID", this.ClienteId);
                DbDataReader drQueryR = FSesionBD.EjecutarQuery();

                if (drQueryR.Read())
                {
                    // If the client row is missing, FLimiteCredito keeps its previous value, which
                    // is 0 on the first call.
                    this.FLimiteCredito = TmspOpcion.OpcStrToDecimal(drQueryR["LIMITE_CREDITO"].ToString());
                }
                drQueryR.Close();

                // Calcular el crédito disponible
                this.FMonto = FLimiteCredito - FSaldoCliente.Monto;
                this.FTieneCredito = this.FMonto > 0;

                this.FSesionBD.CommitTransaction(this);
            }
            catch (System.ApplicationException)
            {
                // Only ApplicationException and its subclasses trigger the rollback. The exception
                // is then rethrown.
                this.FSesionBD.RollbackTransaction(this);
                throw;
            }
        }
        #endregion
    }
}
