/*
 * Lays out the Inwentaryzacja editor form as three stacked tab controls: header fields at the top,
 * a "Pozycje" tab that stretches in the middle, and a "Podsumowanie" totals tab pinned to the
 * bottom. CreateForm builds on the base layout, moves those two pages out of the first tab control
 * into new ones, then sets anchors and hooks resizing. The resize handler keeps the bottom tab
 * above the save button, lets the middle tab fill the gap, and re-places the totals and the two
 * field columns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
namespace TalroVia.Faktura.WinForms
{
	public class FormEditorInwentaryzacja : FormEditor
	{
		private TabControl tabControlInwentaryzacja,tabControlPozycje,tabControlPodsumowanie;

		public FormEditorInwentaryzacja()
		{
			this.Editor = new EditorInwentaryzacja();
			this.MarginTop = Schemas.Scale(10);
			this.MarginBottom = Schemas.Scale(10);
			// Space is the row pitch, a text box height plus a scaled 5-pixel gap, and sizes the
			// top and bottom tabs in CreateForm.
			this.Space = this.TextBoxHeight + Schemas.Scale(5);
            // i rozciągnięcia formatki
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
            this.MaximizeBox = true;
		}

		private void FormEditorInwentaryzacjaResize(object sender,EventArgs e)
		{
			// doostosowuje zakładki do nowej wielkości formatki
			this.tabControlPodsumowanie.Top = this.ClientSize.Height
				- 8 - this.buttonSave.Height - 8 - this.tabControlPodsumowanie.Height;
			// Summary sits 8 px above the save button, and the middle tab fills down to 8 px above
			// it. For example, height 600, button 23 and summary 140 put the summary at 421, so a
			// middle tab at 200 becomes 213 high.
			this.tabControlPozycje.Height = this.tabControlPodsumowanie.Top
				- this.tabControlPozycje.Top - 8;
			// i elementy
			this.WyrownajSume("WARTOSC_KSIEGOWA");
			this.WyrownajSume("WARTOSC_SPISANA");
			this.WyrownajSume("ROZNICA");
			// For example, a top tab 800 wide with MarginTop 10 gives 200-10-30 = 160.
			int widthColumn = this.tabControlInwentaryzacja.Width/4-10-(3*this.MarginTop);
			// DATA, RODZAJ and SPOSOB go in the left column at a quarter of the form width, and
			// PRZEDMIOT and OSOBA in the right column at three quarters.
			this.MoveControl("DATA",this.Width/4,widthColumn);
			this.MoveControl("RODZAJ",this.Width/4,widthColumn);
			this.MoveControl("SPOSOB",this.Width/4,widthColumn);
			this.MoveControl("PRZEDMIOT",this.Width*3/4,widthColumn);
			this.MoveControl("OSOBA",this.Width*3/4,widthColumn);
		}
	
		protected override void CreateForm()
		{
			base.CreateForm();
			// dostosowuje jakiś elementów
			int heightLines = 40; // wysokość wszystkich wierszy
			// PRZEDMIOT and OSOBA share rows with DATA and RODZAJ, which forms the second column.
			this.GetControl("PRZEDMIOT").Top = this.GetControl("DATA").Top;
			this.GetControl("OSOBA").Top = this.GetControl("RODZAJ").Top;
			this.GetControl("Label_PRZEDMIOT").Top = this.GetControl("Label_DATA").Top;
			this.GetControl("Label_OSOBA").Top = this.GetControl("Label_RODZAJ").Top;
			// uzupełnia zakładki
			this.tabControlInwentaryzacja = this.LastTabControl;
			this.tabControlInwentaryzacja.Anchor = AnchorStyles.None; // trzeba bo inaczej wyłapuje mi resize gdy prze
			this.tabControlInwentaryzacja.Top = 8;
			// Margins, three rows and heightLines; the bottom tab uses the same formula.
			this.tabControlInwentaryzacja.Height = this.MarginTop
				+ this.MarginBottom + 3*this.Space + heightLines;
			// The 100 px height is overwritten below; LastTabControl then refers to this new
			// control.
			this.AddTabControl(8,this.tabControlInwentaryzacja.Top
				+ this.tabControlInwentaryzacja.Height + 8,
				this.tabControlInwentaryzacja.Width,100);
			this.tabControlPozycje = this.LastTabControl;
			this.tabControlPozycje.Anchor = AnchorStyles.None; // trzeba bo inaczej wyłapuje mi resize gdy prze
			this.tabControlPozycje.Top = this.tabControlInwentaryzacja.Top
				+ this.tabControlInwentaryzacja.Height + 8;
			this.tabControlPozycje.Height = 250;
			// Adding the page to another TabControl removes it from its former parent, so it
			// leaves the top control.
			this.tabControlPozycje.TabPages.Add(this.tabControlInwentaryzacja.TabPages["Pozycje"]);
			this.AddTabControl(8,this.tabControlPozycje.Top
				+ this.tabControlPozycje.Height + 8,
				this.tabControlInwentaryzacja.Width,100);
			this.tabControlPodsumowanie = this.LastTabControl;
			this.tabControlPodsumowanie.Anchor = AnchorStyles.None; // trzeba bo inaczej wyłapuje mi resize gdy prze
			this.tabControlPodsumowanie.Top = this.tabControlPozycje.Top
				+ this.tabControlPozycje.Height + 8;
			this.tabControlPodsumowanie.Height = this.MarginTop
				+ this.MarginBottom + 3*this.Space + heightLines;
			this.tabControlPodsumowanie.TabPages.Add(this.tabControlInwentaryzacja.TabPages["Podsumowanie"]);
			// i rozciągnięcia
			this.tabControlInwentaryzacja.Anchor = AnchorStyles.Top
				| AnchorStyles.Left | AnchorStyles.Right;
			this.tabControlPozycje.Anchor = AnchorStyles.Top
				| AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControlPodsumowanie.Anchor = AnchorStyles.Bottom
				| AnchorStyles.Left | AnchorStyles.Right;
			// rozciągnięcie elementów zakładki ostatniej
			this.Resize += new EventHandler(FormEditorInwentaryzacjaResize);
			// Both events call the handler, which sets absolute positions, so running it twice
			// gives the same layout.
			this.ClientSizeChanged += new EventHandler(FormEditorInwentaryzacjaResize);
		}

		private void WyrownajSume(string kolumna)
		{
			// Searching all children reaches boxes inside tab pages; a missing name is skipped.
			Control[] controls = this.Controls.Find(kolumna,true);
			if (controls.Length > 0)
			{
				TextBox textBox = controls[0] as TextBox;
				// Right-aligns the box to the summary page's inner edge.
				textBox.Left = this.tabControlPodsumowanie.TabPages[0].Width-this.MarginTop-textBox.Width;
				textBox.TextAlign = HorizontalAlignment.Right;
				textBox.BorderStyle = BorderStyle.None;
				// No border, the form colour and read-only make the total look like plain text.
				textBox.BackColor = this.BackColor;
				textBox.ReadOnly = true;
				textBox.Font = new System.Drawing.Font(this.Font.FontFamily,
					this.Font.Size,FontStyle.Bold); // w pogrubieniu
			}
			controls = this.Controls.Find("Label_"+kolumna,true);
			if (controls.Length > 0)
			{
				Label label = controls[0] as Label;
				label.Left = this.MarginTop;
				label.TextAlign = ContentAlignment.MiddleLeft;
				label.AutoSize = true;
			}
		}
	}
}
