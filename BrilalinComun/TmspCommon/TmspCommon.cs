namespace BrilalinComun.TmspCommon
{
    /// <summary>
    /// Enumeraciones comunes del marco. Los archivos las usan como TmspCommon.X o con
    /// "using BrilalinComun.TmspCommon;". Varios nombres de un mismo valor son sinónimos.
    /// </summary>
    public enum TmspApplicationExceptionTypes
    {
        aetGeneral = 0,
        aetPersistorData = 1
    }

    public enum TmspCardinalityType
    {
        General = 0,
        /// <summary>
        /// Aliases share values, so a switch cannot list two of them as separate cases.
        /// </summary>
        Comun = 0,
        Unaria = 1,
        Monovaluado = 1,
        Multivaluado = 2,
        NOT_NULL = 3,
        POSITIVE = 4,
        cardTexto = 5
    }

    public enum TmspErrorType
    {
        Error = 0,
        Questionable = 1,
        Forbidden = 2
    }

    /// <summary>
    /// Naturaleza de un tipo de impuesto: trasladado (se cobra al cliente) o retenido.
    /// </summary>
    public enum TmspNaturalezaImpuestoType
    {
        /// <summary>
        /// The default value 0 is a transferred tax; only tninRetenido is retained.
        /// </summary>
        Impuesto = 0,
        tpntnImpuesto = 0,
        tninOtros = 0,
        tninRetenido = 1
    }

    /// <summary>
    /// Género gramatical de un objeto de negocio, o naturaleza del valor de un TextBox.
    /// </summary>
    public enum TmspNaturalezaType
    {
        /// <summary>
        /// Gender uses 0 and 1 and value kinds start at 10, so the two ranges never collide.
        /// </summary>
        Masculino = 0,
        masculino = 0,
        EsMasculino = 0,
        ntMasculino = 0,
        tntMasc = 0,
        Femenino = 1,
        femenino = 1,
        Femenina = 1,
        EsFemenino = 1,
        tmspFemenino = 1,
        mtrFemenino = 1,
        ntFemenino = 1,
        ntrlzFEMENINO = 1,
        tntFem = 1,
        tntFemenino = 1,
        General = 10,
        Comun = 10,
        STRING = 10,
        naturalezaRequerida = 11,
        Numero = 12,
        Positiva = 13,
        INT = 14,
        IsInt = 14,
        Fecha = 15
    }

    public enum TmspSessionType
    {
        Hkcu = 0,
        Hklm = 1
    }

    public enum TmspTipoArticuloType
    {
        MasculinoS = 0,
        FemeninoS = 1
    }

    /// <summary>
    /// Tipo de la transacción de TmspSesionBD. Los sinónimos de lectura abren una
    /// transacción de sólo lectura; los demás, una de lectura y escritura.
    /// </summary>
    public enum TmspTransactionType
    {
        /// <summary>
        /// tpAutomatic and its aliases are 0, which is the value of an unset field.
        /// </summary>
        tpAutomatic = 0,
        DtNothing = 0,
        DtForward = 0,
        ttLocal = 0,
        ttpTransaccionLocal = 0,
        ttpTransaccionUnica = 0,
        ttWithCommit = 0,
        ttOperacionAislada = 0,
        tttWrite = 1,
        ttWriter = 1,
        ttUpdate = 1,
        ReadWrite = 1,
        tttShared = 1,
        SERIALIZABLE = 1,
        Serializable = 1,
        /// <summary>
        /// Alias names do not choose the transaction; only the value does. For example,
        /// Serializable is 1, a read-write transaction.
        /// </summary>
        ttRead = 2,
        tsRead = 2,
        Read = 2,
        ReadOnly = 2,
        TRREADONLY = 2,
        ttReader = 2,
        Vista = 2,
        ReadOnlySnapshot = 2,
        ttFirebirdSnapShotTable = 2,
        ReadUncommitted = 2,
        tmspReadUncommitted = 2
    }
}
