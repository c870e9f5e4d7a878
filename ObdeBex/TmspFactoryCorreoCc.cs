/*
 * Wraps a TmspBoCobro in a TmspCorreoCobro. The type check is exact, so subclasses and any other
 * type raise TmspException, and a null argument fails at GetType.
 */
using System;
using BrilalinComun;
using BrilalinComun.TmspCommon;
using ObdeBex;

namespace ObdeBex
{
    public
        class TmspFactoryCorreoCc : ImspFactoryCorreoObj
    {
        #region ImspFactoryCorreoObj Members
        public
            ImspCorreoObj GetInstancia(Object AObj)
        {
            if (AObj.GetType() == typeof(TmspBoCobro))
                return new TmspCorreoCobro(AObj as TmspBoCobro);
            else
                throw new TmspException("El tipo del documento no es válido.",
                    0, "FactoryCorreoCc");
        }
        #endregion
    }
}
