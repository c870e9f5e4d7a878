/*
 * Loads the company's credit policies and its sales and collection preferences from options stored
 * under the \PreferenciasEmpresa key. Each stored string is converted to a bool, int or decimal.
 * ImspPoliticasCredito exposes only the four credit checks, read-only, so code that evaluates a
 * client can take the preferences without the other settings. SetConceptoCobro and SetSeriePedidos
 * replace two company values with those of the logged-in user's agent. They must run after
 * Recuperar, which would overwrite them.
 */
using System;

namespace BrilalinComun
{
    /// <summary>
    /// Políticas de crédito con que se evalúa a un cliente.
    /// </summary>
    public interface ImspPoliticasCredito
    {
        int DiasDeAtrasoSaldosVencidos { get; }
        bool VerificaSaldosVencidos { get; }
        bool VerificaSituacionCliente { get; }
        bool VerificarLimiteCredito { get; }
    }

    /// <summary>
    /// Preferencias de la empresa: opciones con llave \PreferenciasEmpresa.
    /// </summary>
    [Serializable]
    public class TmspBoPreferenciasEmpresa : TmspObjetoDeNegocio, ImspPoliticasCredito
    {
        public int DiasDeAtrasoSaldosVencidos { get; set; }
        public bool VerificaSaldosVencidos { get; set; }
        public bool VerificaSituacionCliente { get; set; }
        public bool VerificarLimiteCredito { get; set; }
        public int ConceptoCobroId { get; set; }
        public string CarpetaCobros { get; set; }
        public int ClienteNuevoId { get; set; }
        public bool PermitirCapturarPedidos { get; set; }
        public bool PermitirCapturarCobros { get; set; }
        public bool PermitirVenderAClientesNuevos { get; set; }
        public string SeriePedidos { get; set; }
        public bool ComprometerUnidadesEnPedidos { get; set; }
        public bool AceptarPedidosParciales { get; set; }
        public bool AceptarPartidasParciales { get; set; }
        public bool IntegVeConIn { get; set; }
        public decimal IvaTrasladadoCxc { get; set; }

        public TmspBoPreferenciasEmpresa() : this("Empresa")
        {
        }

        /// <summary>
        /// The session name is resolved through the global singleton at construction, so that
        /// session must already be registered there.
        /// </summary>
        public TmspBoPreferenciasEmpresa(string ANombreSesion)
        {
            FDescripcionSingular = "preferencias de la empresa";
            FDescripcionPlural = "preferencias de la empresa";
            FGenero = TmspCommon.TmspNaturalezaType.Femenino;
            Persistor = new TmspPersistorPreferenciasEmpresa(this, TmspStrgyVarGlobales.GetInstancia().GetSesion(ANombreSesion));
        }

        public TmspBoPreferenciasEmpresa(TmspSesionBD ASesion)
        {
            Persistor = new TmspPersistorPreferenciasEmpresa(this, ASesion);
        }

        /// <summary>
        /// Builds and loads a fresh agent on each call, so calling both setters queries the agent
        /// twice.
        /// </summary>
        private TmspBoAgente AgenteConectado()
        {
            TmspBoAgente lAgente = new TmspBoAgente();
            // The lookup uses the name of the user held by the global singleton.
            lAgente.RecuperarPorUsuarioBrilalin(TmspStrgyVarGlobales.GetInstancia().Usuario.Nombre, false);
            return lAgente;
        }

        //El concepto de cobros es el del agente conectado, si tiene uno
        public void SetConceptoCobro()
        {
            TmspBoAgente lAgente = AgenteConectado();
            // Zero means the agent has no concept of its own. For example, ConceptoId 0 keeps the
            // company's CONCEPTO_COBRO_ID, while 5 replaces it with 5.
            if (lAgente.ConceptoId > 0)
                ConceptoCobroId = lAgente.ConceptoId;
        }

        //La serie de pedidos es la del agente conectado, si tiene una
        public void SetSeriePedidos()
        {
            TmspBoAgente lAgente = AgenteConectado();
            // A null or empty agent series keeps the company series read by Recuperar.
            if (!string.IsNullOrEmpty(lAgente.SeriePedidos))
                SeriePedidos = lAgente.SeriePedidos;
        }
    }

    /// <summary>
    /// Persistor de las preferencias de la empresa.
    /// </summary>
    public class TmspPersistorPreferenciasEmpresa : TmspPersistor
    {
        /// <summary>
        /// Every preference is read under this one key; only the value name changes.
        /// </summary>
        private const string LLAVE = "\\PreferenciasEmpresa";
        private readonly TmspBoPreferenciasEmpresa FBoPreferencias;

        public TmspPersistorPreferenciasEmpresa(TmspBoPreferenciasEmpresa APreferencias, TmspSesionBD ASesion)
        {
            FBoPreferencias = APreferencias;
            FSesionBD = ASesion;
        }

        /// <summary>
        /// Creates a new option and a new option persistor for each value, so a full Recuperar
        /// issues sixteen separate option reads on FSesionBD.
        /// </summary>
        private string Leer(string ANombre)
        {
            TmspOpcion lOpcion = new TmspOpcion(LLAVE, ANombre);
            new TmspPersistorOpcion(FSesionBD).Recuperar(lOpcion);
            return lOpcion.ValorString;
        }

        public override void Recuperar()
        {
            FBoPreferencias.VerificaSituacionCliente = TmspOpcion.OpcStrToBool(Leer("VERIF_SIT_CLIENTE"));
            FBoPreferencias.VerificaSaldosVencidos = TmspOpcion.OpcStrToBool(Leer("VERIF_SALDOS_VEN"));
            FBoPreferencias.DiasDeAtrasoSaldosVencidos = TmspOpcion.OpcStrToInt(Leer("DIAS_ATRASO_VERIF"));
            FBoPreferencias.VerificarLimiteCredito = TmspOpcion.OpcStrToBool(Leer("VERIF_LIM_CREDITO"));
            FBoPreferencias.ConceptoCobroId = TmspOpcion.OpcStrToInt(Leer("CONCEPTO_COBRO_ID"));
            // CARPETA_COBROS and SERIE_PEDIDOS are kept as read, with no conversion.
            FBoPreferencias.CarpetaCobros = Leer("CARPETA_COBROS");
            FBoPreferencias.ClienteNuevoId = TmspOpcion.OpcStrToInt(Leer("CLIENTE_NUEVO_ID"));
            FBoPreferencias.PermitirCapturarPedidos = TmspOpcion.OpcStrToBool(Leer("PERMITIR_CAPTURAR_PEDIDOS"));
            FBoPreferencias.PermitirCapturarCobros = TmspOpcion.OpcStrToBool(Leer("PERMITIR_CAPTURAR_COBROS"));
            FBoPreferencias.PermitirVenderAClientesNuevos = TmspOpcion.OpcStrToBool(Leer("PERMITIR_VENDER_CLIENTES_NUEVOS"));
            FBoPreferencias.SeriePedidos = Leer("SERIE_PEDIDOS");
            FBoPreferencias.ComprometerUnidadesEnPedidos = TmspOpcion.OpcStrToBool(Leer("COMPROMETER_UNIDADES_PEDIDOS"));
            FBoPreferencias.AceptarPedidosParciales = TmspOpcion.OpcStrToBool(Leer("ACEPTAR_PEDIDOS_PARCIALES"));
            FBoPreferencias.AceptarPartidasParciales = TmspOpcion.OpcStrToBool(Leer("ACEPTAR_PARTIDAS_PARCIALES"));
            FBoPreferencias.IntegVeConIn = TmspOpcion.OpcStrToBool(Leer("INTEG_VE_CON_IN"));
            FBoPreferencias.IvaTrasladadoCxc = TmspOpcion.OpcStrToDecimal(Leer("PCTJE_IVA_CXC"));
            // Clears both flags so the values just read count as saved, not as pending edits.
            FBoPreferencias.EsNuevo = false;
            FBoPreferencias.EsModificado = false;
        }
    }
}
