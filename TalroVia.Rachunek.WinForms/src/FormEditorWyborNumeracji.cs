/*
 * Editor for picking a numbering scheme and a number. CreateForm narrows both fields to make room
 * for a 32-pixel picture on the right. FormLoad then clears them, which relies on CreateForm
 * having found both controls.
 */
using Galnevex.Library;
using Galnevex.WinForms;
using System;
using System.Windows.Forms;

namespace TalroVia.Rachunek.WinForms
{
  public class FormEditorWyborNumeracji : FormEditor
  {
    ComboBox numeracja;
    TextBox numer;

    public FormEditorWyborNumeracji() : base()
    {
      this.Editor = new EditorWyborNumeracji();
    }


    protected override void CreateForm()
    {
      base.CreateForm();

      numeracja = this.GetControl("Dokumenty.Numeracja", null) as ComboBox;
      numer = this.GetControl("Dokumenty.Numer", null) as TextBox;

      // Example: a width of 300 with MarginTop 8 becomes 300 - 16 - 32 = 252.
      numeracja.Width = numeracja.Width - 2 * MarginTop - 32;
      numer.Width = numer.Width - 2 * MarginTop - 32;

      this.AddPictureBox(LastTabControl.Width - 32 - 2 * MarginTop, MarginTop, "numeracja.png", 32, 32);
    }

    protected override void FormLoad(object sender, EventArgs e)
    {
      base.FormLoad(sender, e);

      numeracja.Text = "";
      // SelectedIndex -1 removes the selection as well as the text.
      numeracja.SelectedIndex = -1;
      numer.Text = "";
    }
  }
}
