/*
 * Tests FormController's lookup of a form class for an editor, its fallback to a plain FormEditor,
 * and its question and file dialogs. The probe types are laid out so that EditorProbe has a
 * FormEditorProbe in the nested WinForms namespace and EditorWithoutForm has none.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Galnevex.Library;
using Galnevex.WinForms;
using Tests.WinFormsProbe;
using Xunit;

namespace Tests.WinFormsProbe
{
    public class EditorProbe : Editor { }

    public class EditorWithoutForm : Editor { }
}

namespace Tests.WinFormsProbe.WinForms
{
    public class FormEditorProbe : FormEditor
    {
        public FormEditorProbe() { Editor = new EditorProbe(); }
    }
}

namespace Tests
{
    public class FormControllerTests
    {
        [Fact]
        public void FindsTheProgramsFormByName()
        {
            Assert.Equal(typeof(Tests.WinFormsProbe.WinForms.FormEditorProbe), FormController.FindFormType(typeof(EditorProbe), typeof(FormEditor)));
            Assert.Null(FormController.FindFormType(typeof(EditorWithoutForm), typeof(FormEditor)));
        }

        [Fact]
        public void EditorFormHoldsTheGivenEditor()
        {
            EditorProbe editor = new EditorProbe();
            // Even though FormEditorProbe's constructor makes its own EditorProbe, the created
            // form holds the editor passed in.
            using (FormEditor form = FormController.CreateEditorForm(editor))
            {
                Assert.IsType<Tests.WinFormsProbe.WinForms.FormEditorProbe>(form);
                Assert.Same(editor, form.Editor);
            }
            EditorWithoutForm other = new EditorWithoutForm();
            // With no matching form class, a plain FormEditor is built around the editor.
            using (FormEditor form = FormController.CreateEditorForm(other))
            {
                Assert.Equal(typeof(FormEditor), form.GetType());
                Assert.Same(other, form.Editor);
            }
        }

        [Fact]
        public void QuestionYesNoGivesTheAnswer()
        {
            // Controller.QuestionYesNo goes through Controller.IController, so it is set first.
            Controller.IController = new FormController();
            bool yes = false, no = true;
            Dialogs.Answer(DialogResult.Yes, () => yes = Controller.QuestionYesNo("Tak?"));
            Dialogs.Answer(DialogResult.No, () => no = Controller.QuestionYesNo("Nie?"));
            Assert.True(yes);
            Assert.False(no);
            Result cancel = Result.Ok;
            Dialogs.Answer(DialogResult.Cancel, () => cancel = Controller.QuestionYesNoCancel("Anuluj?"));
            Assert.Equal(Result.Cancel, cancel);
        }

        [Fact]
        public void CancelledFileBoxGivesEmptyText()
        {
            FormController controller = new FormController();
            // The timer sets Cancel on every open form every 200 ms while the modal file boxes
            // run; it is stopped and disposed afterwards so it cannot fire during later tests.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.DialogResult = DialogResult.Cancel;
            };
            timer.Start();
            try
            {
                Assert.Equal("", controller.SaveFileBox("Zapisz", "Wszystkie pliki (*.*)|*.*", "txt", "a.txt"));
                Assert.Equal("", controller.OpenFileBox("Otwórz", "Wszystkie pliki (*.*)|*.*", "txt"));
            }
            finally { timer.Stop(); timer.Dispose(); }
        }
    }
}
