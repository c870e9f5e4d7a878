/*
 * Turns a TmspException into a user-facing Spanish message, stores it in MessageMsp and returns
 * it. Business-rule exceptions are mapped by CodigoError to fixed texts. API exceptions pass their
 * own Message through. Anything else is prefixed with "Error desconocido: ".
 */
namespace LanraDor
{
    using System.Linq;
    using System.Text;

    using BrilalinComun;

    public class TmspStrgyRedaccionErroresFactura : ImspStrgyDoctoRedaccionErrores
    {
        public string RedactarError(TmspException AException)
        {
            StringBuilder vMsgEx = new StringBuilder();
            // The exact type is compared, so a class derived from TmspExceptionReglaNegocio or
            // TmspExceptionApiMsp does not match and takes the final else branch.
            if (AException.GetType() == typeof(TmspExceptionReglaNegocio))
            {
                switch (AException.CodigoError)
                {
                    // Code 11 leaves MessageMsp unchanged and returns an empty string, because
                    // vMsgEx is still the empty builder.
                    case 11:
                        break;
                    case 0:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("La fecha de la factura no ha sido indicada.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 1:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("El cliente de la factura no ha sido indicado.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 2:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("El impuesto a reemplazar de la factura no ha sido indicado.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 3:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("El impuesto nuevo de la factura no ha sido indicado.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 4:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("La tasa de impuesto reemplazada de la factura no debe ser una retención.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 5:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("La tasa de impuesto de la factura no debe ser una retención.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 6:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("La tasa de impuesto reemplazada de la factura debe ser diferente a la tasa nueva.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 7:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("La moneda de la factura no ha sido indicada.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 8:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("No fue posible localizar el tipo de cambio.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 9:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("Las partidas de la factura no han sido indicadas.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 10:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("El descuento extra es mayor que el subtotal de la factura.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 12:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("La fecha de la factura no es del período de trabajo del sistema de Ventas Zennerex.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    case 1000:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("Las facturas enviadas no pueden ser eliminadas.");
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                    // Any code not listed, such as 13, becomes "Error desconocido: " followed by
                    // the exception's Message.
                    default:
                        vMsgEx = new StringBuilder();
                        vMsgEx.Append("Error desconocido: " + AException.Message);
                        AException.MessageMsp = vMsgEx.ToString();
                        break;
                }
            }
            else if (AException.GetType() == typeof(TmspExceptionApiMsp))
            {
                // The API message is copied unchanged into MessageMsp.
                vMsgEx = new StringBuilder();
                vMsgEx.Append(AException.Message);
                AException.MessageMsp = vMsgEx.ToString();
            }
            else
            {
                vMsgEx = new StringBuilder();
                vMsgEx.Append("Error desconocido: " + AException.Message);
                AException.MessageMsp = vMsgEx.ToString();
            }

            // Apart from code 11, the returned text is always the same one just written to
            // MessageMsp.
            return vMsgEx.ToString();
        }
    }
}
