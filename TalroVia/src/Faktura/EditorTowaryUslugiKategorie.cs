/*
 * Edits a goods-and-services category in KARTOTEKA_KATEGORIA with an optional parent lookup and a
 * required identifier. New categories default to parent 0, and validation on edit rejects a parent
 * that is the category itself or one of its descendants.
 */
using Galnevex.Library;
using System;

namespace TalroVia.Faktura
{
	public class EditorTowaryUslugiKategorie : Editor
	{
        public EditorTowaryUslugiKategorie()
		{
			TableName = "KARTOTEKA_KATEGORIA";
			DescriptionColumnName = "IDENTYFIKATOR";
			ImageFileName = "kartotekikategorie.png";

			AddSection("Dane podstawowe");
			AddDataField("Kategoria nadrzędna", "ID_KARTOTEKA_KATEGORIA_ID", "ID_KARTOTEKA_KATEGORIA", "IDENTYFIKATOR", 
                                               "KARTOTEKA_KATEGORIA", "", "IDENTYFIKATOR");
			AddDataField("Identyfikator", "IDENTYFIKATOR", EditorFieldType.String, true);
		}

        protected override void SetDefault()
        {
			this["ID_KARTOTEKA_KATEGORIA_ID"].Value = 0;
        }

        public override bool AbsoluteValidation(out string message)
        {
			message = "";

			// Only existing records are checked, because only they can already have descendants
			// that would form a cycle.
			if (EditorMode == EditorMode.Edit)
			{
				long idParent;

				// sprawdź czy nie wskazano tej samej kategorii jako nadrzędnej

				idParent = this["ID_KARTOTEKA_KATEGORIA_ID"].AsLong;

				if (idParent == Id)
				{
					message = "Jako kategorię nadrzędną wskazaną tę samą kategorią.";
					return false;
				}
				
				// sprawdź czy nie wskazano do kategorii nadrzędnej podrzędnej dla tej kategorii

				do
				{
					// Walks up from the chosen parent one level per query until it reaches parent
					// 0. For example, when editing category 5 with parent 7, whose own parent is
					// 5, the second step finds 5 and fails.
					idParent = Utils.ToLong(DataBase.SimpleSelect("ID_KARTOTEKA_KATEGORIA_ID", "KARTOTEKA_KATEGORIA",
						string.Format("ID_KARTOTEKA_KATEGORIA = {0}", idParent), "", ""));

					if (idParent == Id)
					{
						message = "Jako kategorię nadrzędną wskazano kategorię podrzędną dla niej.";
						return false;
					}
				} while (idParent != 0);
			}

			return true;
        }
    }
}
