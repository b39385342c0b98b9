using System;

namespace Galnevex.Library
{
    public class GridGridPreferencesColumnEditor : Editor
    {
        /// <summary>
        /// Builds the whole field layout in the constructor; the mode argument only decides whether
        /// the width field is added.
        /// </summary>
        public GridGridPreferencesColumnEditor(EditorGridPreferencesMode editorGridSettingsMode)
        {
            TableName = "_VIEW_COLUMN";
            DescriptionColumnName = "CAPTION";

            AddSection("Dane podstawowe");

            AddDataField("Widoczność", "VISIBLE", EditorFieldType.Boolean, false);

            // In Details mode the width field is skipped, so the section holds only the visibility
            // field.
            if (editorGridSettingsMode != EditorGridPreferencesMode.Details)
            {
                AddDataField("Szerokość", "WIDTH", EditorFieldType.Float, true);
            }
        }
    }
}
