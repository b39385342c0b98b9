using Galnevex.Library;
using Xunit;

namespace Tests
{
    public class OptionActionsTests
    {
        [Fact]
        public void MenuCombinationsGiveTheWindowActions()
        {
            // Main windows of Faktura and Rachunek show inside the main window, their dictionaries in
            // a window of their own; Dialog on a browser option links to the selected row.
            Assert.Equal(OptionActions.ShowInternal, OptionActions.Show | OptionActions.Print | OptionActions.CreateReport);
            Assert.Equal(OptionActions.ShowInternal, OptionActions.Configuration | OptionActions.Language);
            Assert.Equal(OptionActions.ShowExternal, OptionActions.Show | OptionActions.Create);
            Assert.Equal(OptionActions.ShowExternal, OptionActions.Configuration | OptionActions.Dialog);
            Assert.Equal(OptionActions.InsertLink, OptionActions.Dialog);
        }
    }
}
