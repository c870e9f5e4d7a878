/*
 * Returns the order e-mail builder only when AObj is exactly a TmspBoPedido; any other type,
 * subclasses included, raises a TmspException.
 */
using BrilalinComun;


namespace LanraDor
{
    public class TmspFactoryCorreoVe : ImspFactoryCorreoObj
    {

        #region ImspFactoryCorreoObj Members

        public ImspCorreoObj GetInstancia(object AObj)
        {
            if (AObj.GetType() == typeof(TmspBoPedido))
            {
                return new TmspCorreoPedido(AObj as TmspBoPedido);
            }
            else
            {
                throw new TmspException("El tipo del documento no es válido.", 0, "FactoryCorreoVe");
            }
        }

        #endregion
    }
}
