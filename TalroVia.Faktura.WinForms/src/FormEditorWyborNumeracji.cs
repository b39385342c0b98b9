using System.Windows.Forms;
using Galnevex;
using Galnevex.WinForms;
using Galnevex.Library;

namespace TalroVia.Faktura.WinForms
{
	/// <summary>
	///   Formularz wyboru numeracji.
	/// </summary>
	public class FormEditorWyborNumeracji : FormEditor
	{
		#region Zmienne
		/// <summary>
		///   Obiekt lokalny typu System.Windows.Forms.ComboBox używany na konkretnym formularzu.
		/// </summary>
		private ComboBox numeracja;
		/// <summary>
		///   Obiekt lokalny typu System.Windows.Forms.TextBox używany na konkretnym formularzu.
		/// </summary>
		private TextBox numer;
		/// <summary>
		///   Obiekt lokalny typu System.Windows.Forms.ComboBox używany na konkretnym formularzu.
		/// </summary>
		private ComboBox wyliczanie;
		#endregion
		#region Konstruktor
		/// <summary>
		///   Konstruktor formularza z predefiniowaną klasą EDYTORA.
		/// </summary>
		public FormEditorWyborNumeracji()
		{
			Editor = new EditorWyborNumeracji();
		}
		#endregion
		#region CreateForm
		/// <summary>
		///   Metoda tworząca/uzupełniająca formularz przed jego wyświetleniem.
		/// </summary>
		protected override void CreateForm()
		{
			base.CreateForm();
			numeracja  = GetControl("NUMERACJA", null) as  ComboBox;
			numer      = GetControl("NUMER", null)     as  TextBox;
			wyliczanie = GetControl("WYLICZANIE", null) as ComboBox;
			// Each field is narrowed by the picture width (32) plus two margins, which is the
			// space the image takes at the right. For example, MarginTop 8 gives 48 px. NUMERACJA
			// and NUMER must exist, and WYLICZANIE is optional.
			numeracja.Width -= (2 * MarginTop + 32);
			numer.Width     -= (2 * MarginTop + 32);
			if (wyliczanie != null)
			{
				wyliczanie.Width -= (2 * MarginTop + 32);
			}
			// The image is placed 32 px plus two margins in from the tab's right edge, at the top
			// margin.
			AddPictureBox(LastTabControl.Width - 32 - 2 * this.MarginTop, this.MarginTop, "numeracja.png", 32, 32);
		}
		#endregion
	}
}
