using System.Web.UI.WebControls;

namespace JalreVo
{
   public partial class TmspUCSpinBox
   {
      protected TextBox txtbxSpinControl;
   }
}
