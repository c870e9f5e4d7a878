using System;
using BrilalinComun;
using System.Data.Common;
using BrilalinComun.TmspCommon;

namespace ObdeBex
{
    /// <summary>
    /// Clase que representa los conceptos de cuentas por cobrar
    /// </summary>
    public class TmspBoConceptoCc : TmspObjetoDeNegocio
    {
        private String FNombre = "";
        private String FNombreAbrev = "";
        private String FNaturaleza = "";
        private String FIdInterno = "";
        private bool FAplicaImpuestos = false;
        private bool FAplicaDsctoxPPago = false;
        private bool FRetieneIva = false;
        private bool FRetieneImpuestos = false;
        /// <summary>
        /// FTipo starts as null and Inicializar does not reset it, so Tipo keeps its value across
        /// Inicializar calls.
        /// </summary>
        private string FTipo;

        /// <summary>
        /// Nombre del concepto
        /// </summary>
        public String Nombre
        {
            get { return FNombre; }
            set
            {
                FNombre = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("Nombre");
            }
        }
        
        /// <summary>
        /// Nombre se desea abreviado para el concepto
        /// </summary>
        public String NombreAbrev
        {
            get { return FNombreAbrev; }
            set 
            { 
                FNombreAbrev = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("NombreAbrev");
            }
        }
       
        /// <summary>
        /// Naturaleza de la cuenta por cobrar a la que corresponde el concepto (C - cargo, A - Abono)
        /// </summary>
        public String Naturaleza
        {
            get { return FNaturaleza; }
            set
            {
                FNaturaleza = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("Naturaleza");
            }
        }
        
        /// <summary>
        /// Contiene un identificador interno para el concepto y evitar que este sea confundido con el de otro, 
        /// por ejemplo, cuando se de de alta el concepto de CXC interno para cuando se capture la información 
        /// fiscal del cliente, se le asignará un valor interno para poder recuperar el concepto de manera fácil 
        /// y debido a que su mascara en CSP no puede ser de 4 caracteres aunque en CXC si lo es
        /// </summary>
        public String IdInterno
        {
            get { return FIdInterno; }
            set
            {
                // This setter marks the object as modified but raises no change notification. The
                // AplicaImpuestos setter behaves the same way.
                FIdInterno = value;
                base.EsModificado = true;
            }
        }

        /// <summary>
        /// Indica si al concepto se le aplican impuestos
        /// </summary>
        public bool AplicaImpuestos
        {
            get { return FAplicaImpuestos; }
            set
            {
                FAplicaImpuestos = value;
                base.EsModificado = true;
            }
        }

        /// <summary>
        /// Indica si el concepto admite descuento por pronto pago
        /// </summary>
        public bool AplicaDsctoxPPago
        {
            get { return FAplicaDsctoxPPago; }
            set
            {
                FAplicaDsctoxPPago = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("AplicaDsctoxPPago");
            }
        }

        /// <summary>
        /// Propiedad que indica si se le deben de retener retener impuestos IVA a la o las partidas del cargo
        /// </summary>
        public bool RetieneIva
        {
            get { return FRetieneIva; }
            set
            {
                FRetieneIva = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("RetieneIva");
            }
        }

        /// <summary>
        /// Propiedad que indica si se le deben de retener retener impuestos a la o las partidas del cargo
        /// </summary>
        public bool RetieneImpuestos
        {
            get { return FRetieneImpuestos; }
            set
            {
                FRetieneImpuestos = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("RetieneImpuestos");
            }
        }

        /// <summary>
        /// Campo que especifica el tipo del concepto.
        /// </summary>
        public string Tipo
        {
            get { return FTipo; }
            set
            {
                FTipo = value;
                base.EsModificado = true;
                this.FirePropertyChangedNotification("Tipo");
            }
        }

        /// <summary>
        /// Método constructor de la clase
        /// </summary>
        public TmspBoConceptoCc()
            : base()
        {
            // The persistor is created before Inicializar and receives this instance, so it reads
            // and writes this object's fields.
            this.Persistor = new TmspPersistorConceptoCc(this);
            this.FDescripcionSingular = "concepto";
            this.FDescripcionPlural = "conceptos";
            this.Inicializar();
        }

        /// <summary>
        /// Método constructor de la clase
        /// </summary>
        public TmspBoConceptoCc(string ASesion)
            : base()
        {
            // Same as the default constructor, except the persistor is bound to the named session.
            this.Persistor = new TmspPersistorConceptoCc(this, ASesion);
            this.FDescripcionSingular = "concepto";
            this.FDescripcionPlural = "conceptos";
            this.Inicializar();
        }

        /// <summary>
        /// Inicializa los valores del concepto
        /// </summary>
        public override void Inicializar()
        {
            // Writes the backing fields directly, so no notifications are raised while the object
            // is reset.
            base.Inicializar();
            FNombre = "";
            FNombreAbrev = "";
            FNaturaleza = "";
            FIdInterno = "";
            FAplicaImpuestos = false;
            FAplicaDsctoxPPago = false;
            FRetieneIva = false;
            FRetieneImpuestos = false;
        }

        /// <summary>
        /// Lee los datos de un concepto por su identificador interno
        /// </summary>
        /// <param name="AIdInterno">Identificador interno del concepto</param>
        /// <param name="ALazyMode">Indica si además del objeto principal se actualizarán sus elementos asociados</param>
        public void Recuperar(string AIdInterno, bool ALazyMode)
        {
            // A null or empty id does nothing. No exception is thrown and the current values stay.
            // ALazyMode is not consulted here.
            if (!string.IsNullOrEmpty(AIdInterno))
            {
                ((TmspPersistorConceptoCc)Persistor).Recuperar(AIdInterno);
            }
        }

        /// <summary>
        /// Guarda los datos del concepto
        /// </summary>
        public override void Guardar()
        {
            // Always throws. Concepts are not saved through this object.
            throw new TmspException("No hay implementacion del Guardar para los conceptos.", 0, "BoConceptoCC");
        }
    }
}
