using System;
using System.Text;
using BrilalinComun;
using System.Data.Common;
using BrilalinComun.TmspCommon;

namespace ObdeBex
{
    /// <summary>
    /// Clase que representa las formas de pago de un cobro de cuentas por cobrar
    /// </summary>
    public class TmspBoFormaCobroCC : TmspObjetoDeNegocio
    {
        private String FNombre = "";
        private TmspBoMoneda FMoneda;
        private int FDiasTransito = 0;
        private bool FManejoRefer = false;
        private bool FReferObligatoria = false;
        private bool FEsPredet = false;

        /// <summary>
        /// Auto-property: unlike the other properties, setting it neither marks the object modified
        /// nor raises a change notification.
        /// </summary>
        public bool RegistrarInfoBancaria { get; set; }

        /// <summary>
        /// Nombre de la forma de cobro
        /// </summary>
        public string Nombre
        {
            get { return FNombre; }
            set
            {
                // Every setter marks the object modified and raises the change notification with
                // its own property name, so the string passed must match the property name.
                FNombre = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("Nombre");
            }
        }

        /// <summary>
        /// Identificar la moneda con la que se efectua el cobro
        /// </summary>
        public TmspBoMoneda Moneda
        {
            get { return FMoneda; }
            set
            {
                FMoneda = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("Moneda");
            }
        }

        /// <summary>
        /// Días que tardan los fondos para liquidarse con esta forma de cobro
        /// </summary>
        public int DiasTransito
        {
            get { return FDiasTransito; }
            set
            {
                FDiasTransito = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("DiasTransito");
            }
        }

        /// <summary>
        /// Determina si se llena el campo de referencias
        /// </summary>
        public Boolean ManejoRefer
        {
            get { return FManejoRefer; }
            set
            {
                FManejoRefer = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("ManejoRefer");
            }
        }

        /// <summary>
        /// Determina si las referencias son obligatorias
        /// </summary>
        public Boolean ReferObligatoria
        {
            get { return FReferObligatoria; }
            set
            {
                FReferObligatoria = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("ReferObligatoria");
            }
        }

        /// <summary>
        /// Indica si la forma de pago es predeterminada
        /// </summary>
        public Boolean EsPredet
        {
            get { return FEsPredet; }
            set
            {
                FEsPredet = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("EsPredet");
            }
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TmspBoFormaCobroCC()
        {
            this.Persistor = new TmspPersistorFormaCobroCC(this);
            // Order matters: the embedded currency must exist before Inicializar, which calls
            // FMoneda.Inicializar and would otherwise dereference null.
            this.CrearObjetosEmbebidos();
            this.Inicializar();
            this.FDescripcionSingular = "forma de cobro";
            this.FDescripcionPlural = "formas de cobro";
            this.FGenero = TmspNaturalezaType.tmspFemenino;
        }

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TmspBoFormaCobroCC(string ASesion)
        {
            // The persistor and the embedded currency are both built on the given session.
            this.Persistor = new TmspPersistorFormaCobroCC(this, ASesion);
            this.CrearObjetosEmbebidos(ASesion);
            this.Inicializar();
            this.FDescripcionSingular = "forma de cobro";
            this.FDescripcionPlural = "formas de cobro";
            this.FGenero = TmspNaturalezaType.tmspFemenino;
        }

        /// <summary>
        /// Establece los valores iniciales de la forma de pago
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();
            // Fields are reset directly, bypassing the setters, so resetting neither flags the
            // object as modified nor raises notifications.
            this.FNombre = "";
            this.FDiasTransito = 0;
            this.FReferObligatoria = false;
            this.FManejoRefer = false;
            this.FEsPredet = false;
            // The existing currency object is reset in place, not replaced.
            this.FMoneda.Inicializar();
        }

        /// <summary>
        /// Crea objetos embebidos
        /// </summary>
        public override void CrearObjetosEmbebidos()
        {
            FMoneda = new TmspBoMoneda();
        }

        /// <summary>
        /// Crea los objetos embebidos de una sesion específica
        /// </summary>
        public void CrearObjetosEmbebidos(string ASesion)
        {
            FMoneda = new TmspBoMoneda(ASesion);
        }

        /// <summary>
        /// Recupera los objetos embebidos
        /// </summary>
        public override void RecuperarObjetosEmbebidos()
        {
            this.FMoneda.Recuperar(false);
        }

        /// <summary>
        /// Redacta el mensaje de error de la excepción según el código de la misma
        /// </summary>
        /// <param name="AException"></param>
        protected override void RedactarError(TmspException AException, string AAccion)
        {
            // Types are compared exactly, so a subclass of either exception matches neither branch
            // and keeps its message untouched. At most one branch applies.
            if (AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos, this, AAccion);
            }
            if (AException.GetType() == typeof(TmspException))
            {
                StringBuilder lMsgEx = new StringBuilder();
                // The prefix speaks of reading the payment method whatever action AAccion names.
                lMsgEx.Append("No es posible leer la forma de cobro.");
                lMsgEx.AppendLine();
                lMsgEx.Append(AException.Message);
                AException.MessageBrilalin = lMsgEx.ToString();
            }
        }

        /// <summary>
        /// Recupera la forma de cobro predeterminada de CC
        /// </summary>
        /// <param name="AMonedaId"></param>
        /// <returns></returns>
        public int GetFormaCobroPredet(int AMonedaId)
        {
            // The cast throws InvalidCastException if Persistor is not a
            // TmspPersistorFormaCobroCC.
            return ((TmspPersistorFormaCobroCC)this.Persistor).GetFormaCobroPredet(AMonedaId);
        }

        /// <summary>
        /// Guarda los datos de la forma de cobro
        /// </summary>
        public override void Guardar()
        {
            // Saving is not supported for this object: every call throws.
            throw new TmspException("No hay implementación del Guardar para las formas de cobro.", 0, "BoFormaCobroCC");
        }
    }
}
