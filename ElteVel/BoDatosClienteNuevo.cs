/*
 * Holds the contact and address data captured for a new client during a visit, keyed by the visit
 * id. Each string setter stores a changed value, marks the object modified and raises a
 * property-change notification, while Inicializar resets every field directly.
 * DatosClienteNuevoStr and ToString turn the fields into text. ValidarDatos throws a business-rule
 * exception for the first missing required field, and RedactarError later turns that exception's
 * rule code into a Spanish message. Retrieval, deletion and saving are empty overrides here, so
 * loading by id only stores the id.
 */
using System.Text;
using BrilalinComun;

namespace ElteVel
{
    /// <summary>
    /// Datos del cliente nuevo.
    /// </summary>
    public class TmspBoDatosClienteNuevo : TmspObjetoDeNegocio
    {
        #region Atributos
        private int FVisitaId;
        private string FNombre;
        private string FContacto;
        private string FCalle;
        private string FCiudad;
        private string FReferencia;
        private string FCodigoPostal;
        private string FTelefono;
        private string FRfcCurp;
        private string FEmail;
        #endregion

        #region Propiedades
        /// <summary>
        /// Pk y Fk de la visita.
        /// </summary>
        public int VisitaId
        {
            get
            {
                return FVisitaId;
            }

            // Unlike the string setters, this one has no equality check and leaves EsModificado
            // unchanged, so it notifies on every assignment, including the one made by
            // Recuperar(int, bool).
            set
            {
                FVisitaId = value;
                FirePropertyChangedNotification("VisitaId");
            }
        }

        public string Nombre
        {
            get
            {
                return FNombre;
            }

            set
            {
                // String != compares contents, so assigning an equal value neither marks the
                // object modified nor raises a notification; null is accepted and stored.
                if (value != FNombre)
                {
                    FNombre = value;
                    EsModificado = true;

                    FirePropertyChangedNotification("Nombre");
                }
            }
        }

        public string Contacto
        {
            get
            {
                return FContacto;
            }

            set
            {
                if (value != FContacto)
                {
                    FContacto = value;
                    EsModificado = true;

                    FirePropertyChangedNotification("Contacto");
                }
            }
        }

        public string Calle
        {
            get
            {
                return FCalle;
            }

            set
            {
                if (value != FCalle)
                {
                    FCalle = value;

                    EsModificado = true;
                    FirePropertyChangedNotification("Calle");
                }
            }
        }

        public string Ciudad
        {
            get
            {
                return FCiudad;
            }

            set
            {
                if (value != FCiudad)
                {
                    FCiudad = value;

                    EsModificado = true;
                    FirePropertyChangedNotification("Ciudad");
                }
            }
        }

        public string Referencia
        {
            get
            {
                return FReferencia;
            }

            set
            {
                if (value != FReferencia)
                {
                    FReferencia = value;

                    EsModificado = true;
                    FirePropertyChangedNotification("Referencia");
                }
            }
        }

        public string CodigoPostal
        {
            get
            {
                return FCodigoPostal;
            }

            set
            {
                if (value != FCodigoPostal)
                {
                    FCodigoPostal = value;

                    EsModificado = true;
                    FirePropertyChangedNotification("CodigoPostal");
                }
            }
        }

        public string Telefono
        {
            get
            {
                return FTelefono;
            }

            set
            {
                if (value != FTelefono)
                {
                    FTelefono = value;

                    EsModificado = true;
                    FirePropertyChangedNotification("Telefono");
                }
            }
        }

        public string RfcCurp
        {
            get
            {
                return FRfcCurp;
            }

            set
            {
                if (value != FRfcCurp)
                {
                    FRfcCurp = value;

                    EsModificado = true;
                    FirePropertyChangedNotification("RfcCurp");
                }
            }
        }

        public string Email
        {
            get
            {
                return FEmail;
            }

            set
            {
                if (value != FEmail)
                {
                    FEmail = value;

                    EsModificado = true;
                    FirePropertyChangedNotification("Email");
                }
            }
        }

        public string DatosClienteNuevoStr
        {
            get
            {
                string vNombre, vTelefono, vEmail, vRfcCurp, vContacto, vCalle, vReferencia,
                    vCiudad, vCodigoPostal;

                // Working copy that starts as nine empty strings and receives each field, possibly
                // shortened, as the loop below reaches it; it is passed to TamanoArregloCadenas on
                // every step, so its contents at that step feed the limit.
                string[] vStr =
                {
                    string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                    string.Empty, string.Empty, string.Empty
                };

                // Fill order, which decides which fields are placed into vStr first: Nombre,
                // Telefono, Email, RfcCurp, Contacto, Calle, Referencia, Ciudad, CodigoPostal. It
                // differs from the output order below.
                string[] vStrings = new string[9];
                vStrings[0] = Nombre;
                vStrings[1] = Telefono;
                vStrings[2] = Email;
                vStrings[3] = RfcCurp;
                vStrings[4] = Contacto;
                vStrings[5] = Calle;
                vStrings[6] = Referencia;
                vStrings[7] = Ciudad;
                vStrings[8] = CodigoPostal;

                // Each field is copied whole when its length is at most 184 minus what
                // TmspStrings.TamanoArregloCadenas returns for vStr at that step, and otherwise
                // cut to that many characters. For example, if the call returns 30, the limit is
                // 154: a 40-character field is kept whole and a 160-character field keeps its
                // first 154 characters. Every property is read through Length, so none may be null
                // here.
                for (int vJ = 0; vJ < vStrings.Length; vJ++)
                {
                    if (vStrings[vJ].Length <= 184 - TmspStrings.TamanoArregloCadenas(ref vStr))
                        vStr[vJ] = vStrings[vJ];
                    else
                        vStr[vJ] = vStrings[vJ].Substring(0, 184 - TmspStrings.TamanoArregloCadenas(ref vStr));
                }

                vNombre = vStr[0];
                vTelefono = vStr[1];
                vEmail = vStr[2];
                vRfcCurp = vStr[3];
                vContacto = vStr[4];
                vCalle = vStr[5];
                vReferencia = vStr[6];
                vCiudad = vStr[7];
                vCodigoPostal = vStr[8];

                // Nine lines joined by CR LF in the order Nombre, Contacto, RfcCurp, Calle,
                // Referencia, Ciudad, CodigoPostal, Telefono, Email; an empty field still leaves
                // its empty line, so the line count stays fixed.
                return vNombre + "\r\n" + vContacto +
                    "\r\n" + vRfcCurp + "\r\n" + vCalle + "\r\n" + vReferencia + "\r\n" +
                    vCiudad + "\r\n" + vCodigoPostal + "\r\n" + vTelefono + "\r\n" + vEmail;
            }
        }
        #endregion

        /// <summary>
        /// Assigns the persistor, descriptions and gender before calling Inicializar, so the
        /// overridden Inicializar runs with these already set.
        /// </summary>
        public TmspBoDatosClienteNuevo() : base()
        {
            Persistor = new TmspPersistorDatosClienteNuevo(this);
            FDescripcionSingular = "dato del cliente nuevo";
            FDescripcionPlural = "datos del cliente nuevo";

            FGenero = TmspCommon.TmspNaturalezaType.masculino;

            Inicializar();
        }

        /// <summary>
        /// Writes the fields directly instead of through the setters, so resetting raises no
        /// notifications from this class and sets every string to empty rather than null, which
        /// DatosClienteNuevoStr relies on when it reads Length.
        /// </summary>
        public override void Inicializar()
        {
            base.Inicializar();

            FVisitaId = 0;
            FNombre = "";
            FContacto = "";
            FCalle = "";
            FCiudad = "";
            FReferencia = "";
            FTelefono = "";
            FRfcCurp = "";
            FCodigoPostal = "";
            FEmail = "";
        }

        /// <summary>
        /// Empty body, so the lazy-mode flag has no effect and no data is read.
        /// </summary>
        public override void Recuperar(bool ALazyMode)
        {
            //Implementación para parecerse a otros objetos de negocio
        }

        /// <summary>
        /// Stores the id through the VisitaId setter, which notifies listeners, then calls the
        /// empty overload, so no field other than the visit id is loaded here.
        /// </summary>
        public override void Recuperar(int AId, bool ALazyMode)
        {
            VisitaId = AId;
            Recuperar(ALazyMode);
        }

        /// <summary>
        /// Implementación del método Eliminar no existe.
        /// </summary>
        public override void Eliminar()
        {
            //Implementación para parecerse a otros objetos de negocio
        }

        /// <summary>
        /// Checks run in the order Nombre, RfcCurp, Calle, Ciudad, Telefono and stop at the first
        /// null or empty one, so a single call reports one missing field; Contacto, Referencia,
        /// CodigoPostal and Email are not checked. Each exception carries the rule code as an int
        /// plus a field tag.
        /// </summary>
        public override void ValidarDatos()
        {
            if (string.IsNullOrEmpty(FNombre))
                throw new TmspExceptionReglaNegocio((int)ReglaDatosClienteNuevo.NombreRequerido,
                    "ClienteNuevo.Nombre");

            if (string.IsNullOrEmpty(FRfcCurp))
                throw new TmspExceptionReglaNegocio((int)ReglaDatosClienteNuevo.RFCRequerido,
                    "ClienteNuevo.RFC");

            if (string.IsNullOrEmpty(FCalle))
                throw new TmspExceptionReglaNegocio((int)ReglaDatosClienteNuevo.CalleRequerida,
                    "ClienteNuevo.Calle");

            if (string.IsNullOrEmpty(FCiudad))
                throw new TmspExceptionReglaNegocio((int)ReglaDatosClienteNuevo.CiudadRequerida,
                    "ClienteNuevo.Ciudad");

            if (string.IsNullOrEmpty(FTelefono))
                throw new TmspExceptionReglaNegocio((int)ReglaDatosClienteNuevo.TelefonoRequerido,
                    "ClienteNuevo.Telefono");
        }

        /// <summary>
        /// Anexa al mensaje de la excepción un fragmento específico en el idioma del usuario
        /// indicando la causa de la misma.
        /// </summary>
        /// <param name="AException">
        /// TmspException.
        /// </param>
        /// <param name="AAccion">
        /// Cadena a insertar en el mensaje de la excepción indicando la acción que se intenta
        /// realizar.
        /// </param>
        protected override void RedactarError(TmspException AException, string AAccion)
        {
            // Type tests are exact, so a subclass of these exception types matches none of the
            // branches, and at most one branch applies to a given exception.
            if (AException.GetType() == typeof(TmspExceptionBaseDatos))
            {
                // Database errors are worded by TmspExceptionBaseDatosDescripcion, which receives
                // this object and the action.
                TmspExceptionBaseDatosDescripcion.AsignarMensajeDeExcepcion(AException as TmspExceptionBaseDatos,
                    this, AAccion);
            }

            // Example: with AAccion "guardar" the message becomes "No es posible guardar los datos
            // del cliente nuevo.", a line break, then the original message.
            if (AException.GetType() == typeof(TmspException))
            {
                StringBuilder vMensaje = new StringBuilder();
                vMensaje.Append("No es posible ");
                vMensaje.Append(AAccion);
                vMensaje.Append(" los datos del cliente nuevo.");
                vMensaje.AppendLine();
                vMensaje.Append(AException.Message);
                AException.MessageMsp = vMensaje.ToString();
            }

            if (AException.GetType() == typeof(TmspExceptionReglaNegocio))
            {
                // CodigoError is cast back to the enum used by ValidarDatos; a code outside the
                // five cases leaves MessageMsp as it was.
                switch ((ReglaDatosClienteNuevo)AException.CodigoError)
                {
                    // Each case builds the whole text and assigns it, replacing MessageMsp rather
                    // than extending it.
                    case ReglaDatosClienteNuevo.NombreRequerido:
                    {
                        StringBuilder vMensaje = new StringBuilder();
                        vMensaje.Append("El nombre del cliente nuevo no ha sido indicado.");
                        AException.MessageMsp = vMensaje.ToString();
                        break;
                    }

                    case ReglaDatosClienteNuevo.CalleRequerida:
                    {
                        StringBuilder vMensaje = new StringBuilder();
                        vMensaje.Append("La calle de la dirección del cliente nuevo no ha sido indicada.");
                        AException.MessageMsp = vMensaje.ToString();
                        break;
                    }

                    case ReglaDatosClienteNuevo.CiudadRequerida:
                    {
                        StringBuilder vMensaje = new StringBuilder();
                        vMensaje.Append("La ciudad de la dirección del cliente nuevo no ha sido indicada.");
                        AException.MessageMsp = vMensaje.ToString();
                        break;
                    }

                    case ReglaDatosClienteNuevo.TelefonoRequerido:
                    {
                        StringBuilder vMensaje = new StringBuilder();
                        vMensaje.Append("El teléfono del cliente nuevo no ha sido indicado.");
                        AException.MessageMsp = vMensaje.ToString();
                        break;
                    }

                    case ReglaDatosClienteNuevo.RFCRequerido:
                    {
                        StringBuilder vMensaje = new StringBuilder();
                        vMensaje.Append("El R.F.C. del cliente nuevo no ha sido indicado.");
                        AException.MessageMsp = vMensaje.ToString();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Name, contact and address lines always appear; the address is written as "Dirección: A,
        /// B." for Calle A and Ciudad B. Referencia, postal code, phone, RfcCurp and email get a
        /// line only when non-empty, unlike DatosClienteNuevoStr, which keeps every line.
        /// </summary>
        public override string ToString()
        {
            StringBuilder vStr = new StringBuilder();

            vStr.AppendLine("Datos del cliente.");

            vStr.Append("Nombre: ");
            vStr.AppendLine(FNombre);

            vStr.Append("Contacto: ");
            vStr.AppendLine(FContacto);

            vStr.Append("Dirección: ");
            vStr.Append(FCalle);
            vStr.Append(", ");
            vStr.Append(FCiudad);
            vStr.AppendLine(".");

            if (!string.IsNullOrEmpty(FReferencia))
            {
                vStr.Append("Referencia: ");
                vStr.AppendLine(FReferencia);
            }

            if (!string.IsNullOrEmpty(FCodigoPostal))
            {
                vStr.Append("C.P: ");
                vStr.AppendLine(FCodigoPostal);
            }

            if (!string.IsNullOrEmpty(FTelefono))
            {
                vStr.Append("Tel: ");
                vStr.AppendLine(FTelefono);
            }

            if (!string.IsNullOrEmpty(FRfcCurp))
            {
                vStr.Append("RfcCurp: ");
                vStr.AppendLine(FRfcCurp);
            }

            if (!string.IsNullOrEmpty(FEmail))
            {
                vStr.Append("Email: ");
                vStr.AppendLine(FEmail);
            }

            return vStr.ToString();
        }

        /// <summary>
        /// Empty body: saving through this method writes nothing.
        /// </summary>
        public override void Guardar()
        {
        }
    }
}
