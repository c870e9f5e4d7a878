/*
 * Lets the user build a list of strings: text typed into the box is checked and, if accepted,
 * appended to the list box, and the selected entry can be removed. Its settings live in ViewState,
 * so they survive postbacks, and each getter falls back to a default when nothing usable is
 * stored. Adding first clears the page's error label, then rejects text that contains a forbidden
 * substring, then runs the validator chosen by TipoElemento; any exception stops the add. Error
 * output goes to the label supplied by the host page, which must implement ImspErrorNotifierPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BrilalinComun;
using CyteMex;
namespace JalreVo
{
  public partial class TmspUCLista : System.Web.UI.UserControl
  {
     /// <summary>
     /// Picks which validator AddSelected runs; TipoElemento returns lmntypString when none is
     /// stored.
     /// </summary>
     public enum TmspUCListaElementType
     {
        lmnttypInteger, lmnttypDouble, lmntypString, lmnttypDate,
        lmntypTime, lmntypDateTime
     };

    public string EtiquetaElemento
    {
       get { return lblDescItem.Text; }
       // This setter only ever turns visibility off, when the text is null or empty; nothing in
       // this control shows the label again.
       set
       {
          this.lblDescItem.Text = value;
          if (string.IsNullOrEmpty(value))
             this.lblDescItem.Visible = false;
       }
    }

    public TmspUCListaElementType TipoElemento
    {
       get
       {
          // When nothing is stored, unboxing null throws, and the catch turns that, or any other
          // stored type, into the lmntypString default.
          try
          {
             return (TmspUCListaElementType)ViewState[UniqueID + "TipoElemento"];
          }
          catch (Exception)
          {
             return TmspUCListaElementType.lmntypString;
          }
       }
       set
       {
          ViewState[UniqueID + "TipoElemento"] = value;
       }
    }

    public String Elemento
    {
       get { return txtbxItem.Text; }
       set { txtbxItem.Text = value; }
    }

    /// <summary>
    /// Builds a new list from each item's text on every get, so changing the returned list does not
    /// change the list box.
    /// </summary>
    public List<String> Elementos
    {
       get
       {
          List<String> items = new List<String>();
          foreach (Object item in this.lstbxItems.Items)
             items.Add(item.ToString());
          return items;
       }
       // Replaces all entries. A null list throws only after the box has already been cleared.
       set
       {
          this.lstbxItems.Items.Clear();
          foreach (String item in value)
             this.lstbxItems.Items.Add(item);
       }
    }

    public string MensajeErrorCaracteresNoValidos
    {
       // A missing entry makes ToString throw, and the catch returns an empty string, which
       // AddSelected replaces with its built-in message.
       get
       {
          try
          {
             return ViewState[UniqueID + "MensajeErrorCaracteresNoValidos"].ToString();
          }
          catch (Exception)
          {
             return string.Empty;
          }
       }
       set
       {
          ViewState[UniqueID + "MensajeErrorCaracteresNoValidos"] = value;
       }
    }

    public string NombreElemento
    {
       get
       {
          try
          {
             return ViewState[UniqueID + "NombreElemento"].ToString();
          }
          catch (Exception)
          {
             return string.Empty;
          }
       }
       set
       {
          ViewState[UniqueID + "NombreElemento"] = value;
       }
    }

    public TmspCommon.TmspNaturalezaType NaturalezaElemento
    {
       get
       {
          try
          {
             return (TmspCommon.TmspNaturalezaType)ViewState[UniqueID + "NaturalezaElemento"];
          }
          catch (Exception)
          {
             return TmspCommon.TmspNaturalezaType.naturalezaRequerida;
          }
       }
       set
       {
          ViewState[UniqueID + "NaturalezaElemento"] = value;
       }
    }

    public int TamanoMaxCadena
    {
       // The ViewState key spells the name with ñ; both accessors use the same key, so they stay
       // in step. A missing value gives 100.
       get
       {
          try
          {
             return Int32.Parse(ViewState[UniqueID + "TamañoMaxCadena"].ToString());
          }
          catch (Exception)
          {
             return 100;
          }
       }
       set
       {
          ViewState[UniqueID + "TamañoMaxCadena"] = value;
       }
    }

    public bool Enabled
    {
       // Reflects only the text box, while the setter also switches the list box and both buttons.
       get
       {
          return txtbxItem.Enabled;
       }
       set
       {
          txtbxItem.Enabled = value;
          lstbxItems.Enabled = value;
          btnAdicionar.Enabled = value;
          btnRemover.Enabled = value;
       }
    }

    public List<String> CaracteresNoValidos
    {
       get
       {
          // A missing entry falls through the ?? and a wrong type throws InvalidCastException.
          // Either way a fresh empty list is returned that is not stored, so adding to it has no
          // lasting effect; assign the property instead.
          try
          {
             return (List<String>)ViewState[UniqueID + "CaracteresNoValidos"] ?? new List<String>();
          }
          catch (Exception)
          {
             return new List<String>();
          }
       }
       set
       {
          ViewState[UniqueID + "CaracteresNoValidos"] = value;
       }
    }

    protected void btnAdicionar_Click(object sender, EventArgs e)
    {
      AddSelected();
    }

    private void AddSelected()
    {
      // Clears any earlier error first, so even an empty entry, which returns below, removes the
      // old message.
      BorrarMensajeError();
      string s = txtbxItem.Text;
      string mensaje;
      if (string.IsNullOrEmpty(MensajeErrorCaracteresNoValidos))
         mensaje = "El elemento de la lista contiene un carácter inválido.";
      else
         mensaje = MensajeErrorCaracteresNoValidos;

      if (string.IsNullOrEmpty(s))
         return;
      // Matching is by substring: with CaracteresNoValidos set to [";"], the text "a;b" shows the
      // message and is not added.
      foreach (String cadena in CaracteresNoValidos)
         if (s.Contains(cadena))
         {
            TmspMensajesWeb.Error(((ImspErrorNotifierPage)Page).GetLabelError(), mensaje);
            return;
         }
      // The catch swallows every exception, so a failed check leaves the list unchanged and the
      // reporting is left to the validator. Duplicate entries are not checked.
      try
      {
         switch (TipoElemento)
         {
            case TmspUCListaElementType.lmnttypDate:
               ValidaDate(txtbxItem);
               break;
            case TmspUCListaElementType.lmnttypDouble:
               ValidaDouble(txtbxItem);
               break;
            case TmspUCListaElementType.lmnttypInteger:
               ValidaInt(txtbxItem);
               break;
            case TmspUCListaElementType.lmntypDateTime:
               ValidaDateTime(txtbxItem);
               break;
            case TmspUCListaElementType.lmntypString:
               ValidaString(txtbxItem);
               break;
            case TmspUCListaElementType.lmntypTime:
               ValidaTime(txtbxItem);
               break;
         }
      }
      catch
      {
         return;
      }

      // Adds the text read before validation; the text box is not cleared afterwards.
      lstbxItems.Items.Add(s);
    }

    protected void btnRemover_Click(object sender, EventArgs e)
    {
      RemoveSelected();
    }

    private void RemoveSelected()
    {
      BorrarMensajeError();
      // With nothing selected, SelectedIndex is -1 and RemoveAt throws; the empty catch makes that
      // a no-op. Only the lowest selected index is removed.
      try
      {
         int i = lstbxItems.SelectedIndex;
         lstbxItems.Items.RemoveAt(i);
      }
      catch { }
    }

    /// <summary>
    /// Each Valida* method wraps the text box in a TmspValidaTextBox with the page's error label,
    /// NombreElemento, NaturalezaElemento and cardTexto, then runs one check on it.
    /// </summary>
    private void ValidaDouble(TextBox ATextBox)
    {
       System.Web.UI.WebControls.Label label = ((ImspErrorNotifierPage)Page).GetLabelError();
       new TmspValidaTextBox(ATextBox, label, NombreElemento, NaturalezaElemento, TmspCommon.TmspCardinalityType.cardTexto).ValidaDouble();
    }

    private void ValidaInt(TextBox ATextBox)
    {
       System.Web.UI.WebControls.Label label = ((ImspErrorNotifierPage)Page).GetLabelError();
       new TmspValidaTextBox(ATextBox, label, NombreElemento, NaturalezaElemento, TmspCommon.TmspCardinalityType.cardTexto).ValidaInt();
    }

    private void ValidaString(TextBox ATextBox)
    {
       System.Web.UI.WebControls.Label label = ((ImspErrorNotifierPage)Page).GetLabelError();

       // The length limit comes from TamanoMaxCadena, which defaults to 100.
       new TmspValidaTextBox(ATextBox, label, NombreElemento, NaturalezaElemento, TmspCommon.TmspCardinalityType.cardTexto).ValidaCadenaLongitud(TamanoMaxCadena);

      foreach (String cadena in CaracteresNoValidos)
         if (ATextBox.Text.Contains(cadena))
         {
            TmspMensajesWeb.Error(label, MensajeErrorCaracteresNoValidos);
           throw new TmspException(MensajeErrorCaracteresNoValidos, 0, "TmspValidaTextBox");
         }
    }

    private void ValidaDate(TextBox ATextBox)
    {
       System.Web.UI.WebControls.Label label = ((ImspErrorNotifierPage)Page).GetLabelError();
       new TmspValidaTextBox(ATextBox, label, NombreElemento, NaturalezaElemento, TmspCommon.TmspCardinalityType.cardTexto).ValidaFecha();
    }

    private void ValidaDateTime(TextBox ATextBox)
    {
       System.Web.UI.WebControls.Label label = ((ImspErrorNotifierPage)Page).GetLabelError();
       new TmspValidaTextBox(ATextBox, label, NombreElemento, NaturalezaElemento, TmspCommon.TmspCardinalityType.cardTexto).ValidaFechaHora();
    }

    private void ValidaTime(TextBox ATextBox)
    {
       System.Web.UI.WebControls.Label label = ((ImspErrorNotifierPage)Page).GetLabelError();
       new TmspValidaTextBox(ATextBox, label, NombreElemento, NaturalezaElemento, TmspCommon.TmspCardinalityType.cardTexto).ValidaHora();
    }

    /// <summary>
    /// Throws InvalidCastException if the host page is not an ImspErrorNotifierPage.
    /// </summary>
    private void BorrarMensajeError()
    {
       System.Web.UI.WebControls.Label label = ((ImspErrorNotifierPage)Page).GetLabelError();
       TmspMensajesWeb.Ocultar(label);
    }

    public void SetFocus()
    {
       TmspFocoControl.EstablecerFocoControl(this.txtbxItem, this.Page);
    }
  }
}
