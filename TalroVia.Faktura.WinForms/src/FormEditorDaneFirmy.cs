/*
 * Defines WinForms editor windows: one for company data and four document editors, each of which
 * differs only in the editor object its constructor assigns. The company data form widens itself,
 * anchors its last tab control to all four sides, adds a 48x48 picture and moves focus to the NIP
 * field once shown.
 */
using System;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;

namespace TalroVia.Faktura.WinForms
{
    public class FormEditorDaneFirmy : FormEditor
    {
        public FormEditorDaneFirmy()
            : base()
        {
            Editor = new EditorDaneFirmy();

            MarginTop = Schemas.Scale(16);
            Space = Schemas.Scale(25);

            ShowInTaskbar = true;
        }

        protected override void CreateForm()
        {
            base.CreateForm();

            LastTabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // Runs after the anchor is set, so the tab control stretches along with the form; the
            // picture's x offset then subtracts the same scaled 65.
            Width += Schemas.Scale(65);

            AddPictureBox(LastTabControl.Width - Schemas.Scale(65), (int)(MarginTop * 1.5), "danefirmy.png", 48, 48);
        }

        protected override void FormShown(object sender, EventArgs e)
        {
            base.FormShown(sender, e);

            // Runs after base.FormShown, once the form is visible, so the focus call can take
            // effect.
            GetControl("DaneFirmy.NIP", null).Focus();
        }
    }

    public class FormEditorDokumentKoryguj : FormEditorDokument
    {
        public FormEditorDokumentKoryguj()
            : base()
        {
            Editor = new EditorDokumentKoryguj();
        }
    }

    public class FormEditorDokumentRealizuj : FormEditorDokument
    {
        public FormEditorDokumentRealizuj()
            : base()
        {
            Editor = new EditorDokumentRealizuj();
        }
    }

    public class FormEditorDokumentKontrahent : FormEditorDokument
    {
        public FormEditorDokumentKontrahent()
            : base()
        {
            Editor = new EditorDokumentKontrahent();
        }
    }

    public class FormEditorDokumentKartoteka : FormEditorDokument
    {
        public FormEditorDokumentKartoteka()
            : base()
        {
            Editor = new EditorDokumentKartoteka();
        }
    }
}
