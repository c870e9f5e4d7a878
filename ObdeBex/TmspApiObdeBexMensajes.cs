/*
 * Turns an error description returned by the receivables API into a message for the user.
 * MapearErrorApi tests the description against a fixed sequence of known API phrases and returns
 * the text tied to the first phrase it finds. Some of those texts embed the row number, and some
 * go through AnadirDatosPartida to append the row's concept, folio and number. The out flag tells
 * the caller whether any phrase matched; when none does, the original description is returned
 * unchanged. Neither method keeps state between calls.
 */
using System;
using System.Linq;
using System.Globalization;

using BrilalinComun;


namespace ObdeBex
{
    /// <summary>
    /// Static and stateless; MapearErrorApi is the only public entry, with AnadirDatosPartida as
    /// its private formatting helper.
    /// </summary>
    public static class TmspApiObdeBexMensajes
    {
        /// <summary>
        /// Each check uses string.Contains, which is ordinal and case-sensitive, so the API text
        /// must carry the phrase with the same accents and capitals, though surrounding words still
        /// match. Checks run top to bottom and the first hit returns, so a new phrase that is a
        /// substring of an existing one must go after it, and a longer phrase that contains an
        /// existing one must go before it. ANumPartida is read only by row-level messages and
        /// APartida only by the AnadirDatosPartida branches. A null ADescripcionErrorApi throws
        /// NullReferenceException at the first Contains.
        /// </summary>
        public static string MapearErrorApi(string ADescripcionErrorApi, int ANumPartida, TmspBoCobroPartida APartida,
                                            out bool AEsErrorMapeado)
        {
            // The flag is set to true up front so that every early return below reports a match
            // without repeating the assignment; only the fall-through at the end clears it.
            AEsErrorMapeado = true;

            // Collection-level errors come first: busy document, concept lookups and type checks,
            // date format, folio sequencing, and client and collector lookups. Their messages are
            // fixed text with no row data.
            if (ADescripcionErrorApi.Contains("Documento en proceso"))
            {
                return "El API de Cuentas por cobrar se encontraba registrando otro cobro.";
            }
            if (ADescripcionErrorApi.Contains("Concepto inexistente"))
            {
                return "El concepto de cobros declarado en el Administrador móvil no está registrado en el sistema de Cuentas por cobrar Zennerex.";
            }                
            if (ADescripcionErrorApi.Contains("El concepto no es un crédito"))
            {
                return "El concepto de cobros declarado en el Administrador móvil debe ser de tipo crédito.";
            }
            if (ADescripcionErrorApi.Contains("Fecha del crédito incorrecta"))
            { 
                return "El formato de la fecha del cobro está incorrecto.";
            }
            if (ADescripcionErrorApi.Contains("No se maneja consecutivo de folio en el concepto"))
            {
                return "El concepto de cobros declarado en el Administrador móvil debe asignar folios automáticos.";
            }
            if (ADescripcionErrorApi.Contains("Cliente inexistente")) 
            {
                return "El cliente del cobro no está registrado en la empresa.";
            }
            if (ADescripcionErrorApi.Contains("Cobrador inexistente"))
            {
                return "El cobrador que corresponde al agente no está registrado en la empresa.";
            }
            if (ADescripcionErrorApi.Contains("Fecha del crédito es menor a la fecha de última eliminación"))
            {
                return "La fecha del cobro está incorrecta. No debe ser anterior a la última eliminación del sistema de Cuentas por cobrar Zennerex.";
            }
            if (ADescripcionErrorApi.Contains("Alguno de los datos foráneos del crédito está siendo modificado por otro usuario"))
            {
                return "Alguno de los datos foráneos del cobro está siendo modificado por otro usuario.";
            }
            if (ADescripcionErrorApi.Contains("Handle de la lista de parámetros inexistente"))
            {
                return "La lista de parámetros del cobro por depositar no ha sido proporcionada.";
            }
            if (ADescripcionErrorApi.Contains("El concepto del cobro por depositar no es de tipo pago"))
            {
                return "El concepto de cobros declarado en el Administrador móvil debe ser de tipo pago.";
            }
            if (ADescripcionErrorApi.Contains("Forma de cobro inexistente"))
            {
                return "La forma de cobro no está registrada en el sistema de Cuentas por cobrar Zennerex.";
            }
            if (ADescripcionErrorApi.Contains("Sólo se pueden asignar formas de cobro con la misma moneda del cliente"))
            {
                return "La moneda de la forma de cobro no coincide con la del cliente.";
            }
            if (ADescripcionErrorApi.Contains("La referencia no ha sido indicada"))
            {
                return "La referencia del cobro no ha sido indicada.";
            }
            if (ADescripcionErrorApi.Contains("Fecha de aplicación incorrecta"))
            {
                return "El formato de la fecha de aplicación del cobro está incorrecto.";
            }
            if (ADescripcionErrorApi.Contains("Sólo se permite acreditar a un solo Anticipo por cobrar en un cobro"))
            {
                return "Sólo se permite acreditar un solo cargo en un cobro de anticipo.";
            }
            // This API phrase is reported to the user as an attempt to credit a charge of a
            // rejected collection.
            if (ADescripcionErrorApi.Contains("No hay crédito en proceso"))
            {
                return "Se trató de acreditar un cargo de un cobro rechazado.";
            }

            if (ADescripcionErrorApi.Contains("El concepto del crédito no acepta saldos por acreditar"))
            {
                return "El saldo por acreditar del cobro no pudo ser registrado. El concepto de cobros declarado en el Administrador móvil no es de tipo pago.";
            }
            if (ADescripcionErrorApi.Contains("Existe más de un saldo por acreditar en el crédito"))
            {
                return "El cobro tiene varios saldos por acreditar. Sólo se permite uno.";
            }

            // From here the API complaints concern a single credited row, so the message embeds
            // ANumPartida formatted with the current culture. For example, ANumPartida 3 gives "El
            // cargo acreditado en el renglón 3 no está indicado.". The caller must pass the row
            // being sent when the error occurred, or the number shown points at the wrong line.
            if (ADescripcionErrorApi.Contains("No se especificó el cargo a acreditar"))
            {
                return string.Format("El cargo acreditado en el renglón {0} no está indicado.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            if (ADescripcionErrorApi.Contains("Cargo no existe en los cargos por acreditar del cliente"))
            {
                return string.Format("El cargo acreditado en el renglón {0} no está registrado al cliente.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            if (ADescripcionErrorApi.Contains("Existen 2 o más cargos del cliente con el folio dado"))
            {
                return string.Format("El folio del cargo acreditado en el renglón {0} corresponde a 2 o más cargos registrados al cliente.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            if (ADescripcionErrorApi.Contains("Se intentó acreditar 2 veces al mismo cargo en el crédito"))
            {
                return string.Format("El cargo acreditado en el renglón {0} está duplicado en el cobro.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            if (ADescripcionErrorApi.Contains("Importe fuera del rango permitido"))
            {
                return string.Format("El importe acreditado en el renglón {0} está incorrecto.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            if (ADescripcionErrorApi.Contains("No se especificó el importe a acreditar"))
            {
                return string.Format("El importe a acreditar en el renglón {0} no esté indicado.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            if (ADescripcionErrorApi.Contains("Impuesto fuera del rango permitido"))
            {
                return string.Format("El impuesto del cargo acreditado en el renglón {0} está incorrecto.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            // The "no procede" tax errors and all IVA and ISR errors refer to the collection as a
            // whole, so they carry no row number. The out-of-range tax check above and the
            // prompt-payment discount checks below do carry one.
            if (ADescripcionErrorApi.Contains("El impuesto no procede para el concepto del crédito"))
            {
                return "El impuesto del saldo por acreditar del cobro no pudo ser registrado. El concepto de cobros declarado en el Administrador móvil no permite aplicar impuestos.";
            }
            if (ADescripcionErrorApi.Contains("El impuesto no procede para el cliente del crédito"))
            {
                return "El impuesto del saldo por acreditar del cobro no pudo ser registrado. El cliente del cobro no permite que se le cobren impuestos.";
            }
            if (ADescripcionErrorApi.Contains("Iva retenido fuera del rango permitido"))
            {
                return "El IVA retenido del cobro está incorrecto.";
            }
            if (ADescripcionErrorApi.Contains("El Iva retenido no procede para el concepto del crédito"))
            {
                return "El IVA retenido del cobro no pudo ser registrado. El concepto de cobros declarado en el Administrador móvil no retiene IVA.";
            }
            if (ADescripcionErrorApi.Contains("El Iva retenido no procede para el cliente del crédito"))
            {
                return "El IVA retenido del cobro no pudo ser registrado. El cliente del cobro no retiene impuestos.";
            }
            if (ADescripcionErrorApi.Contains("Isr retenido fuera del rango permitido"))
            {
                return "El ISR retenido del cobro está incorrecto.";
            }
            if (ADescripcionErrorApi.Contains("El Isr retenido no procede para el concepto del crédito"))
            {
                return "El ISR retenido del cobro no pudo ser registrado. El concepto de cobros declarado en el Administrador móvil no retiene ISR.";
            }
            if (ADescripcionErrorApi.Contains("El Isr retenido no procede para el cliente del crédito"))
            {
                return "El ISR retenido del cobro no pudo ser registrado. El cliente del cobro no retiene impuestos.";
            }
            if (ADescripcionErrorApi.Contains("Descuento por pronto pago fuera del rango permitido"))
            {
                return string.Format("El descuento por pronto pago del renglón {0} está incorrecto.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            if (ADescripcionErrorApi.Contains("El descuento por pronto pago no procede para el concepto del crédito"))
            {
                return string.Format("El descuento por pronto pago del renglón {0} no pudo ser registrado.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }

            // The date-order and over-balance checks also name the row, since each concerns the
            // charge credited on that line.
            if (ADescripcionErrorApi.Contains("La fecha del crédito es anterior a la del cargo acreditado"))
            {
                return string.Format("La fecha del cobro no debe ser anterior a la del cargo acreditado en el renglón {0}",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            if (ADescripcionErrorApi.Contains("El total a acreditar al cargo excede a su saldo"))
            {
                return string.Format("El monto acreditado en el renglón {0} es mayor que el saldo del cargo.",
                                     ANumPartida.ToString(CultureInfo.CurrentCulture));
            }
            // An API complaint that the credit has no rows is reported as an attempt to apply a
            // rejected collection.
            if (ADescripcionErrorApi.Contains("No se han registrado renglones al crédito"))
            {
                return "No es posible aplicar un cobro rechazado.";
            }
            if (ADescripcionErrorApi.Contains("El total acreditado excede al saldo por acreditar del cliente"))
            {
                return "El total acreditado excede al saldo por acreditar del cliente.";
            }
            if (ADescripcionErrorApi.Contains("El Rfc del cliente no ha sido indicado o está incorrecto"))
            { 
                return "El Rfc del cliente no ha sido indicado o está incorrecto. Indíquelo en el catálogo de clientes.";
            }
            if (ADescripcionErrorApi.Contains("Sólo se permite indicar la forma de cobro si el concepto del cobro es tipo pago"))
            { 
                return "Sólo se permite indicar la forma de cobro si el concepto del cobro es tipo pago.";
            }
            if (ADescripcionErrorApi.Contains("El número de cuenta bancaria no ha sido indicado. Indíquelo antes de continuar"))
            {
                return "El número de cuenta bancaria no ha sido indicado.";
            }
            if (ADescripcionErrorApi.Contains("El número de cuenta bancaria está incorrecto. Indique los últimos 4 dígitos"))
            {
                return "El número de cuenta bancaria está incorrecto. Indique los últimos 4 dígitos.";
            }
            // The escaped quotes make the search phrase contain literal double quotes, exactly as
            // the API writes them; the user message uses single quotes instead.
            if (ADescripcionErrorApi.Contains("La forma de cobro debe tener clave fiscal diferente a \"Por definir\""))
            {
                return "Seleccione una forma de cobro con clave fiscal diferente a 'Por definir' (99).";
            }
            if (ADescripcionErrorApi.Contains("No se permite indicar los tipos de importe 'A', 'L' y 'S' en un cobro fiscal"))
            { 
                return "No se permite indicar un saldo por acreditar en un cobro fiscal.";
            }
            // Errors about a specific charge in a fiscal collection go through AnadirDatosPartida,
            // so the message names the row's concept and folio as well as its number. When
            // APartida is null these branches return an empty string while AEsErrorMapeado stays
            // true.
            if (ADescripcionErrorApi.Contains("No se permite acreditar cargos que no son facturas en un cobro fiscal"))
            {
                return AnadirDatosPartida("No se permite acreditar cargos que no son facturas en un cobro fiscal.", APartida, ANumPartida);
            }
            if (ADescripcionErrorApi.Contains("Sólo se permite acreditar a un solo cargo en un cobro fiscal"))
            {
                return "Sólo se permite acreditar a un solo cargo en un cobro fiscal.";
            }
            if (ADescripcionErrorApi.Contains("El cobro debe ser una parcialidad en un cobro fiscal"))
            {
                return AnadirDatosPartida("El cobro debe ser una parcialidad en un cobro fiscal.", APartida, ANumPartida);
            }
            if (ADescripcionErrorApi.Contains("En un cobro, la venta de mostrador debe estar facturada"))
            {
                return AnadirDatosPartida("La venta de mostrador relacionada al cobro debe estar facturada.", APartida, ANumPartida);
            }
            if (ADescripcionErrorApi.Contains("El cargo que está acreditando es un CFDI y aún no está certificado"))
            {
                return AnadirDatosPartida("El cargo que está acreditando es un CFDI y aún no está certificado.", APartida, ANumPartida);
            }
            if (ADescripcionErrorApi.Contains("No fue posible obtener la información del cargo acreditado"))
            { 
                return AnadirDatosPartida("No fue posible obtener la información del cargo acreditado.", APartida, ANumPartida);
            }
            if (ADescripcionErrorApi.Contains("El RFC del Receptor de los comprobantes de los cargos acreditados debe ser el mismo"))
            {
                return "El RFC del Receptor de los comprobantes de los cargos acreditados debe ser el mismo.";
            }
            // This phrase includes the trailing period, so an API text that stops before the
            // period will not match and falls through unmapped.
            if (ADescripcionErrorApi.Contains("El domicilio del cliente no ha sido indicado o está incompleto."))
            {
                return "El domicilio del cliente no ha sido indicado o está incompleto. Indíquelo en el catálogo de clientes.";
            }
            // Reached only when no phrase matched: the flag turns false and the raw API
            // description is returned as is.
            AEsErrorMapeado = false;
            return ADescripcionErrorApi;
        }

        /// <summary>
        /// Builds "&lt;error&gt; &lt;concept&gt; &lt;folio&gt;, partida &lt;n&gt;." from the row.
        /// For example, error "X.", concept "Factura", folio "120" and row 2 give "X. Factura 120,
        /// partida 2.". The row number uses the parameterless ToString, which formats with the
        /// current culture like the row messages in MapearErrorApi.
        /// </summary>
        private static string AnadirDatosPartida(string ADescError, TmspBoCobroPartida APartida, int ANumPartida)
        {
            string vstr = string.Empty;
            // With no row object there is nothing to append, and the empty string is returned
            // rather than the bare error text.
            if (APartida != null)
            {
                vstr = ADescError + " "
                     + APartida.NombreConcepto + " "
                     + APartida.FolioSinFormato + ", partida "
                     + ANumPartida.ToString() + ".";
            }
            return vstr;
        }
    }
}
