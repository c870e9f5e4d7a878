/*
 * Validates the trimmed text of a TextBox as an integer, a decimal, a bounded decimal, a date, a
 * date with time, a time, or a string of limited length. Each check except the length check first
 * rejects empty text, then parses. On failure, Error writes the message to the label and throws
 * TmspException, so the first failing rule stops the caller. The setters let one validator be
 * reused across fields by swapping the TextBox, caption, nature or cardinality, while the label
 * stays fixed from construction.
 */
using System;
using System.Globalization;
using System.Web.UI.WebControls;
using BrilalinComun.TmspCommon;

namespace BrilalinComun
{
    /// <summary>
    /// Valida el texto de un TextBox; si no es válido levanta TmspException con el mensaje, que
    /// también queda en la etiqueta.
    /// </summary>
    public class TmspValidaTextBox
    {
        private TextBox FTextBox;
        private readonly Label FLabel;
        private string FEtiqueta;
        private TmspNaturalezaType FNaturaleza;
        private TmspCardinalityType FCardinalidad;

        /// <summary>
        /// Defaults the cardinality to NOT_NULL, so empty text is rejected.
        /// </summary>
        public TmspValidaTextBox(TextBox ATextBox, Label ALabel, string AEtiqueta, TmspNaturalezaType ANaturaleza)
            : this(ATextBox, ALabel, AEtiqueta, ANaturaleza, TmspCardinalityType.NOT_NULL)
        {
        }

        public TmspValidaTextBox(TextBox ATextBox, Label ALabel, string AEtiqueta, TmspNaturalezaType ANaturaleza, TmspCardinalityType ACardinalidad)
        {
            FTextBox = ATextBox;
            FLabel = ALabel;
            FEtiqueta = AEtiqueta;
            FNaturaleza = ANaturaleza;
            FCardinalidad = ACardinalidad;
        }

        public void SetTextBox(TextBox ATextBox)
        {
            FTextBox = ATextBox;
        }

        public void SetEtiqueta(string AEtiqueta)
        {
            FEtiqueta = AEtiqueta;
        }

        public void SetNaturaleza(TmspNaturalezaType ANaturaleza)
        {
            FNaturaleza = ANaturaleza;
        }

        public void SetNumero(TmspCardinalityType ACardinalidad)
        {
            FCardinalidad = ACardinalidad;
        }

        private string Texto
        {
            // Trimmed on every read, so leading and trailing spaces never count toward emptiness
            // or length.
            get { return FTextBox.Text.Trim(); }
        }

        private void Error(string AMensaje)
        {
            // The label is set before the throw; nothing after an Error call in the same method
            // runs.
            TmspMensajesWeb.Error(FLabel, AMensaje);
            throw new TmspException(AMensaje, 0, "TmspValidaTextBox");
        }

        //Vacío: los números y fechas se leen después de validarlos, así que deben indicarse
        private void ValidarVacio()
        {
            if (Texto.Length == 0)
                Error("El campo " + FEtiqueta + " no ha sido indicado.");
        }

        private bool EsPositivo
        {
            // Either flag requires a non-negative value; zero passes because only values below
            // zero are rejected.
            get { return FCardinalidad == TmspCardinalityType.POSITIVE || FNaturaleza == TmspNaturalezaType.Positiva; }
        }

        public void ValidaInt()
        {
            int lValor;
            ValidarVacio();
            // Parsing uses the server's current culture; "-5" parses but then fails the positive
            // rule when EsPositivo holds.
            if (!int.TryParse(Texto, NumberStyles.Integer, CultureInfo.CurrentCulture, out lValor))
                Error("El campo " + FEtiqueta + " debe ser un número entero.");
            if (EsPositivo && lValor < 0)
                Error("El campo " + FEtiqueta + " debe ser positivo.");
        }

        public void ValidaDouble()
        {
            decimal lValor;
            ValidarVacio();
            // Parses as decimal; NumberStyles.Number accepts a sign, thousands separators and a
            // decimal point.
            if (!decimal.TryParse(Texto, NumberStyles.Number, CultureInfo.CurrentCulture, out lValor))
                Error("El campo " + FEtiqueta + " debe ser un número.");
            if (EsPositivo && lValor < 0)
                Error("El campo " + FEtiqueta + " debe ser positivo.");
        }

        public void ValidaRango(decimal AMin, decimal AMax)
        {
            decimal lValor;
            ValidarVacio();
            // Both bounds are inclusive, and a parse failure gets the same message as an
            // out-of-range value; with AMin 0 and AMax 100, "100" passes and "-1" fails.
            if (!decimal.TryParse(Texto, NumberStyles.Number, CultureInfo.CurrentCulture, out lValor) || lValor < AMin || lValor > AMax)
                Error("El campo " + FEtiqueta + " debe estar entre " + AMin + " y " + AMax + ".");
        }

        public void ValidaFecha()
        {
            DateTime lValor;
            ValidarVacio();
            // The exact pattern is parsed with the invariant culture, so the separator must be "/"
            // whatever the server culture is.
            if (!DateTime.TryParseExact(Texto, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out lValor))
                Error("El campo " + FEtiqueta + " no es una fecha válida (dd/mm/aaaa).");
        }

        public void ValidaCadenaLongitud(int ALongitudMax)
        {
            // Other cardinalities accept empty text, which then always passes the length check.
            if (FCardinalidad == TmspCardinalityType.NOT_NULL || FCardinalidad == TmspCardinalityType.POSITIVE)
                ValidarVacio();
            if (Texto.Length > ALongitudMax)
                Error("El campo " + FEtiqueta + " no debe tener más de " + ALongitudMax + " caracteres.");
        }

        public void ValidaFechaHora()
        {
            DateTime lValor;
            ValidarVacio();
            if (!DateTime.TryParseExact(Texto, "dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out lValor))
                Error("El campo " + FEtiqueta + " no es una fecha y hora válida (dd/mm/aaaa hh:mm).");
        }

        public void ValidaHora()
        {
            DateTime lValor;
            ValidarVacio();
            // HH is the 24-hour clock: "23:59" passes and "24:00" fails.
            if (!DateTime.TryParseExact(Texto, "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out lValor))
                Error("El campo " + FEtiqueta + " no es una hora válida (hh:mm).");
        }
    }
}
