using System;
using System.Data;
using System.IO;
using System.Xml.Serialization;
using BrilalinComun.TmspCommon;

namespace BrilalinComun
{
    /// <summary>
    /// Consulta (reporte) que se ejecuta y se puede guardar como favorita.
    /// </summary>
    public interface ImspConsulta
    {
        Guid Id { get; set; }
        string NombreConsultaFavorita { get; set; }
        DataTable TblTotales { get; set; }
        DataTable TblDesglose { get; set; }
        void Inicializar();
    }

    /// <summary>
    /// Objeto de negocio que no deriva de TmspObjetoDeNegocio.
    /// </summary>
    public interface ImspObjetoDeNegocio
    {
        int Id { get; set; }
        bool EsNuevo { get; set; }
        bool EsModificado { get; set; }
        string DescripcionSingular { get; set; }
        string DescripcionPlural { get; set; }
        TmspNaturalezaType Genero { get; set; }
        void ValidarDatos();
    }

    /// <summary>
    /// Valor serializado (XML) de un usuario, guardado como opción de la empresa bajo LlaveRegistry.
    /// </summary>
    public class TmspPersValorSerializado
    {
        /// <summary>
        /// Must be set before Guardar or Recuperar. Together with NombreValor it forms the key of
        /// the option.
        /// </summary>
        public string LlaveRegistry { get; set; }
        public string NombreValor { get; set; }

        public TmspPersValorSerializado()
        {
            // Holds one value per key unless the caller sets another name.
            NombreValor = "default";
        }

        private TmspOpcion Opcion()
        {
            return new TmspOpcion(LlaveRegistry, NombreValor);
        }

        public void Guardar<T>(T AValor)
        {
            StringWriter lTexto = new StringWriter();
            // XmlSerializer needs a public T with a parameterless constructor.
            new XmlSerializer(typeof(T)).Serialize(lTexto, AValor);
            TmspOpcion lOpcion = Opcion();
            lOpcion.ValorBlobString = lTexto.ToString();
            // TmspPersistorOpcion.Guardar upserts in its own transaction, so saving again replaces
            // the value.
            new TmspPersistorOpcion(TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa")).Guardar(lOpcion);
        }

        public T Recuperar<T>()
        {
            TmspOpcion lOpcion = Opcion();
            new TmspPersistorOpcion(TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa")).Recuperar(lOpcion);
            // When no stored text is read, it returns default(T), which is null for reference
            // types.
            if (string.IsNullOrEmpty(lOpcion.ValorBlobString))
                return default(T);
            // Must be read with the same T used to save the value, or deserialization fails.
            return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(lOpcion.ValorBlobString));
        }
    }

    /// <summary>
    /// Persistor base de las consultas: ObtenerDatos las ejecuta sobre la sesión de la empresa y
    /// GuardarSerializado/Recuperar guardan la consulta favorita.
    /// </summary>
    public abstract class TmspPersConsulta
    {
        protected TmspSesionBD FSesionBD;
        protected TmspPersValorSerializado FPersValorSerializado;

        protected TmspPersConsulta()
        {
            FSesionBD = TmspStrgyVarGlobales.GetInstancia().GetSesion("Empresa");
            FPersValorSerializado = new TmspPersValorSerializado();
        }

        protected abstract ImspConsulta Recuperar();

        protected abstract string GetNombreValorRegistry();

        protected abstract void GuardarSerializado(ImspConsulta AConsulta);

        public abstract string GetLlaveRegistry();

        public abstract void ObtenerDatos(ImspConsulta AConsulta);

        protected virtual void RedactarError(TmspException AException, string AOperacion)
        {
            // AOperacion is used as a verb: "guardar" gives "No fue posible guardar la consulta. "
            // followed by the original message.
            AException.MessageBrilalin = "No fue posible " + AOperacion + " la consulta. " + AException.Message;
        }
    }
}
