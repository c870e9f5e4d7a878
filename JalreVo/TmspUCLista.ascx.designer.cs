using System.Web.UI.WebControls;

namespace JalreVo
{
   public partial class TmspUCLista
   {
      protected Label lblDescItem;
      protected TextBox txtbxItem;
      protected Button btnAdicionar;
      protected Button btnRemover;
      protected ListBox lstbxItems;
   }
}
