/*
 * Builds the settlement editor form on top of EditorRozrachunki. After the base layout exists, it
 * adds two small flat buttons on the first tab, aligned under the currency button. One sits on the
 * row of whichever amount field the form has, PRZYCHOD or else ROZCHOD, and asks the editor to
 * settle documents. The other sits on the contractor tax-number row and picks a contractor from
 * the dictionary. The field beside each button is set to the currency field's width, so both rows
 * line up.
 */
using System;
using System.Windows.Forms;
using Galnevex;
using Galnevex.WinForms;
using Galnevex.Library;
using TalroVia.Classes;

namespace TalroVia.Faktura.WinForms
{
	/// <summary>
	///   Formularz edycji rozrachunków.
	/// </summary>
	public class FormEditorRozrachunki : FormEditor
	{
		#region Konstruktor
		/// <summary>
		///   Konstruktor formularza z predefiniowaną klasą EDYTORA.
		/// </summary>
		public FormEditorRozrachunki()
		{
			// KwotaClick casts Editor back to EditorRozrachunki, so the editor assigned here must
			// keep that type.
			Editor = new EditorRozrachunki();
		}
		#endregion
		#region CreateForm
		/// <summary>
		///   Metoda tworząca/uzupełniająca formularz przed jego wyświetleniem.
		/// </summary>
		protected override void CreateForm()
		{
			// The lookups below find controls by name in the first tab page, so they need the
			// layout the base method builds.
			base.CreateForm();
			LastParentControl = (Control)LastTabControl.TabPages[0];
			// Kwota
			if (LastParentControl.Controls["PRZYCHOD"] != null)
			{
				// The button takes the left position and size of Button_WALUTA_IDENTYFIKATOR and
				// the top of the amount field. If PRZYCHOD is missing, ROZCHOD must exist or the
				// lookup in the else branch fails.
				AddSpeedButton(LastParentControl.Controls["Button_WALUTA_IDENTYFIKATOR"].Left, LastParentControl.Controls["PRZYCHOD"].Top, LastParentControl.Controls["Button_WALUTA_IDENTYFIKATOR"].Width, LastParentControl.Controls["Button_WALUTA_IDENTYFIKATOR"].Height, "", "", new EventHandler(KwotaClick));
				LastParentControl.Controls["PRZYCHOD"].Width = LastParentControl.Controls["WALUTA_IDENTYFIKATOR"].Width;
			}
			else
			{
				AddSpeedButton(LastParentControl.Controls["Button_WALUTA_IDENTYFIKATOR"].Left, LastParentControl.Controls["ROZCHOD"].Top, LastParentControl.Controls["Button_WALUTA_IDENTYFIKATOR"].Width, LastParentControl.Controls["Button_WALUTA_IDENTYFIKATOR"].Height, "", "", new EventHandler(KwotaClick));
				LastParentControl.Controls["ROZCHOD"].Width = LastParentControl.Controls["WALUTA_IDENTYFIKATOR"].Width;
			}
			// LastButton is the button just added, so these settings must directly follow the
			// AddSpeedButton call.
			LastButton.Name      = "Button_KWOTA";
			LastButton.Image     = Schemas.Image("refresh.png", 16, 16);
			LastButton.FlatStyle = FlatStyle.Flat;
			// Kontrahenci
			AddSpeedButton(LastParentControl.Controls["Button_WALUTA_IDENTYFIKATOR"].Left, LastParentControl.Controls["KONTRAHENT_NIP"].Top, LastParentControl.Controls["Button_WALUTA_IDENTYFIKATOR"].Width, LastParentControl.Controls["Button_WALUTA_IDENTYFIKATOR"].Height, "", "", new EventHandler(KontrahentClick));
			LastParentControl.Controls["KONTRAHENT_NIP"].Width = LastParentControl.Controls["WALUTA_IDENTYFIKATOR"].Width;
			LastButton.Name      = "Button_ID_KONTRAHENT";
			LastButton.Image     = Schemas.Image("kontrahenci.png", 16, 16);
			LastButton.FlatStyle = FlatStyle.Flat;
		}
		#endregion
		#region KontrahentClick
		/// <summary>
		///   Event Click przycisku.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">Argumenty zdarzenia</param>
		private void KontrahentClick(object sender, EventArgs e)
		{
			FormBrowser form = FormController.ShowDictionary(typeof(BrowserKontrahenci)) as FormBrowser;
			// The chosen contractor is used only when the dictionary closed with OK and a row was
			// selected; otherwise the editor is left unchanged.
			if ((form.DialogResult == DialogResult.OK) && (form.Browser.Row != null))
			{
				// The old value is cleared before the new id is set. RefreshFields(true) then
				// updates the dependent fields, and focus moves to the save button.
				Editor["ID_KONTRAHENT"].Clear();
				Editor["ID_KONTRAHENT"].Value = form.Browser.Row["ID_KONTRAHENT"];
				RefreshFields(true);
				buttonSave.Focus();
			}
		}
		#endregion
		#region KwotaClick
		/// <summary>
		///   Event Click przycisku.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">Argumenty zdarzenia</param>
		private void KwotaClick(object sender, EventArgs e)
		{
			(Editor as EditorRozrachunki).RozliczDokumenty();
		}
		#endregion
	}
}
