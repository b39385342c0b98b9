/*
 * Collects KSeF access authorization by one of two methods read from settings. Method 0 lets the
 * user pick a certificate. Method 2 lets the user save data to sign and load the signed result.
 */
using Galnevex;
using Galnevex.Library;
using TalroVia.Ksiega;

namespace TalroVia.Faktura
  {
	public class EditorKSeFAutoryzacja : Editor
	{
	/// <summary>
	/// Must be set through DaneDoPodpisu before Create, because Create copies it into the
	/// save-to-file field.
	/// </summary>
	private string daneDoPodpisu;

	public EditorKSeFAutoryzacja()
		{
		ImageFileName = "certyfikat.png";
		Title = "Autoryzacja";
		}

	public override void Create()
		{
		Title = "Autoryzuj dostęp";
		// Any method other than 0 or 2 adds no section or field.
		switch (Settings.ReadInt("KSeF", "AuthorizationMethod", 0))
			{
			case 0:
				{
				ButtonText = "&Wybierz";
				AddSection("Lista certyfikatów");
				// Preselects the certificate last stored under KSeF/Certyfikat, or an empty value
				// if none is stored.
				AddDataField("Certyfikat", "CERTYFIKAT", new ListaCertyfikatow(), true, Settings.ReadString("KSeF", "Certyfikat", ""), false);
				break;
				}
			case 2:
				{
				ButtonText = "&Zapisz";
				AddSection("Dane autoryzacyjne");
				AddDataField("Pobierz dane do podpisu", "DANE_DO_PODPISU", EditorFieldType.SaveToFile, true, 0, "", daneDoPodpisu);
				AddDataField("Wczytaj podpisane dane", "DANE_PODPISANE", EditorFieldType.LoadFromFile, true);
				break;
				}
			}
		}

	/// <summary>
	/// Both file hooks ignore columnName and always act on their one fixed field.
	/// </summary>
	public override void SaveToFile(string columnName, string fileName)
		{
		this["DANE_DO_PODPISU"].SaveToFile(fileName);
		}

  	public override void LoadFromFile(string columnName, string fileName)
		{
		this["DANE_PODPISANE"].LoadFromFile(fileName);
		}

	public string DaneDoPodpisu
		{
		set
			{
			daneDoPodpisu = value;
			}
		}

	/// <summary>
	/// Read after the dialog closes to get the contents loaded from the signed file.
	/// </summary>
	public string DanePodpisane
		{
		get
			{
			return this["DANE_PODPISANE"].AsString;
			}
		}
}
}
