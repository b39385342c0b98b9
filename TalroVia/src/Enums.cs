/*
 * Holds the id constants and picker lists used for electronic tax and declaration documents, plus
 * the editor that authorizes and sends one stored document. EditorAutoryzacjaDokumentu reads a row
 * of _JPK_REGISTER and offers authorization methods in CreateChoice. Create builds the fields for
 * the chosen method, InsertLink prefills them from saved settings, AbsoluteValidation checks them,
 * and SaveData sends the document and remembers the entries. The e-mail method instead hands the
 * stored XML to SendMailJPK as an attachment and aborts the editor. Each list class fills itself
 * in its constructor with DataFieldListItem pairs whose values are its own constants, and
 * KodFormularza also maps form codes to names and back.
 */
using Galnevex.Library;
using System.IO;
using System;
using System.Security.Cryptography.X509Certificates;

namespace TalroVia
{
    /// <summary>
    /// Mail editor that attaches one text as a file. SetFile must be called before Open, because
    /// Open reads the three stored values. If SetFile was never called, FILENAME and SUBJECT get
    /// null and the attachment is an empty byte array, since writing a null string to a
    /// StreamWriter writes nothing.
    /// </summary>
    internal class SendMailJPK : SendMail
    {
        private string fileName;
        private string subject;
        private string content;

        public override void Open()
        {
            base.Open();

            // Only FILENAME is added in this method; SUBJECT and ATTACHMENT are written below
            // without being added here.
            AddDataField("Załącznik", "FILENAME", EditorFieldType.Attachment);

            MemoryStream mem = new MemoryStream();
            // A StreamWriter built on a stream without an encoding uses UTF-8 without a byte order
            // mark, so the attachment holds the UTF-8 bytes of content.
            StreamWriter writer = new StreamWriter(mem);
            
            writer.Write(content);
            // Flush moves the writer's buffered characters into mem; without it ToArray could
            // return only part of the text or nothing. The writer is not disposed, so mem stays
            // usable.
            writer.Flush();

            mem.Position = 0;

            this["FILENAME"].Value = fileName;
            this["SUBJECT"].Value = subject;
            // MemoryStream.ToArray copies the whole contents whatever Position is, so the
            // attachment is the complete encoded text.
            this["ATTACHMENT"].Value = mem.ToArray();
        }

        /// <summary>
        /// Only stores the values for a later Open; nothing is checked here.
        /// </summary>
        public void SetFile(string fileName, string subject, string content)
        {
            this.fileName = fileName;
            this.subject = subject;
            this.content = content;
        }
    }

    /// <summary>
    /// Editor over one _JPK_REGISTER row that lets the user pick an authorization method and then
    /// sends the document. The call order matters: CreateChoice sets Choice.Id, Create assigns
    /// wysylkaDokumentu and adds the fields for that choice, and InsertLink and SaveData then read
    /// and write only those fields.
    /// </summary>
    public class EditorAutoryzacjaDokumentu : Editor
    {
        /// <summary>
        /// Sender chosen in Create from DOCUMENT_TYPE. It stays null until Create runs, and both
        /// WczytajZapamietaneParametry and SaveData call it.
        /// </summary>
        private WysylkaDokumentu wysylkaDokumentu;

        public EditorAutoryzacjaDokumentu()
        {
            // CreateChoice also uses TableName to build the where clause for IdLink.
            TableName = "_JPK_REGISTER";
            ImageFileName = "certyfikat.png";
        }

        /// <summary>
        /// Reads the register row for IdLink. When its STATUS converts to 200, the choice is
        /// aborted with the row's MESSAGE and no method is offered. Otherwise three or four options
        /// are added, and the picked id becomes Choice.Id, which every later method switches on and
        /// SaveData stores in AUTHORIZATION2.
        /// </summary>
        public override void CreateChoice()
        {
            var register = DataBase.TopSelect("*", TableName, DataFunctions.WhereIdentity(TableName, IdLink));

            if (Utils.ToInt(register["STATUS"]) == 200)
            {
                Abort(register["MESSAGE"].ToString());
                return;
            }

            SetChoice("Wybierz metodę autoryzacji", "AUTHORIZATION2", "jpkwyslij.png");

            AddChoiceSection("Metody");

            AddChoiceOption(MetodaAutoryzacjiJPK.PodpisKwalifikowany, "Podpis kwalifikowany");
            AddChoiceOption(MetodaAutoryzacjiJPK.ProfilZaufany, "Profil zaufany na e-PUAP");

            // IndexOf returns -1 when the text is missing, and the test is > 0, so OsobaFizyczna
            // must occur after the first character for the income option to be shown.
            if (register["XML"].ToString().IndexOf("OsobaFizyczna") > 0)
            {
                AddChoiceOption(MetodaAutoryzacjiJPK.PrzychodPodatnika, "Podpis przychodem podatnika");
            }

            AddChoiceOption(MetodaAutoryzacjiJPK.WyslijEmailem, "Wyślij plik na e-mail");
        }

        /// <summary>
        /// Loads the record through Update and then overwrites the method's fields with remembered
        /// values. Because those fields are the ones Create added for the same Choice.Id, Create
        /// must have run first.
        /// </summary>
        public override void InsertLink(long identityLink)
        {
            Update(identityLink);
            WczytajZapamietaneParametry();
        }

        public override void Create()
        {
            base.Create();

            this.Title = "Podpisz dokument";
            ButtonText = "&Wyślij";

            // The value 1 equals RodzajDokumentuElektronicznego.JPK. Every other DOCUMENT_TYPE,
            // including eDeklaracje (2) and JPKmicro (3), goes to WysylkaDeklaracje.
            if (this["DOCUMENT_TYPE"].AsInt == 1)
            {
                wysylkaDokumentu = new WysylkaJPK(this);
            }
            else
            {
                wysylkaDokumentu = new WysylkaDeklaracje(this);
            }

            switch (Choice.Id)
            {
                case MetodaAutoryzacjiJPK.PodpisKwalifikowany:
                    AddSection("Lista certyfikatów");
                    // The list values are cert.ToString() texts. SaveData keeps the chosen text in
                    // settings under this editor's Name, so the next run can preselect it.
                    AddDataField("Certyfikat", "CERTYFIKAT", new ListaCertyfikatow(), true);
                    break;

                case MetodaAutoryzacjiJPK.ProfilZaufany:

                    // Runs before the fields exist so that DaneDoPodpisu is ready when
                    // WczytajZapamietaneParametry copies it into DANE_DO_PODPISU.
                    wysylkaDokumentu.UtworzDaneDoPodpisu();

                    AddSection("Dane autoryzacyjne");

                    // Only the labels differ between the branches. The field names stay the same,
                    // so SaveToFile, LoadFromFile and AbsoluteValidation work for both document
                    // types.
                    if (this["DOCUMENT_TYPE"].AsInt == RodzajDokumentuElektronicznego.JPK)
                    {
                        AddDataField("Pobierz żądanie uwierzytelniające do podpisu", "DANE_DO_PODPISU", EditorFieldType.SaveToFile, true);
                        AddDataField("Wczytaj podpisane żądanie uwierzytelniające", "DANE_PODPISANE", EditorFieldType.LoadFromFile, true);
                    }
                    else
                    {
                        AddDataField("Pobierz dane do podpisu", "DANE_DO_PODPISU", EditorFieldType.SaveToFile, true);
                        AddDataField("Wczytaj podpisane dane", "DANE_PODPISANE", EditorFieldType.LoadFromFile, true);
                    }

                    break;

                case MetodaAutoryzacjiJPK.PrzychodPodatnika:

                    AddSection("Dane autoryzacyjne");

                    AddDataField("Nazwisko", "NAZWISKO", EditorFieldType.String, true);
                    AddDataField("Imię", "IMIE", EditorFieldType.String, true);
                    AddDataField("NIP", "NIP", EditorFieldType.NIP, true);
                    AddDataField("Data urodzenia", "DATA_URODZENIA", EditorFieldType.Date, true);
                    // The label year comes from RokPrzychodu, the same value that forms the
                    // settings key when the amount is loaded and saved.
                    AddDataField($"Przychód za {RokPrzychodu} rok", "PRZYCHOD", EditorFieldType.Money, true);

                    break;

                case MetodaAutoryzacjiJPK.WyslijEmailem:
                    
                    AddSection("Dane autoryzacyjne");

                    SendMailJPK sendMail = new SendMailJPK();

                    // Worked example: FORM_CODE 5001 gives the name "JPK_V7M (3)". The file name
                    // is Utils.ToFileName of "JPK_V7M (3)-" plus PERIOD, followed by ".xml", and
                    // the subject is "JPK_V7M (3) za " plus PERIOD. For a code with no name,
                    // NazwaFormularza returns null, so the interpolation leaves that part empty.
                    sendMail.SetFile($"{Utils.ToFileName($"{KodFormularza.NazwaFormularza(Utils.ToInt(OwnerView.Row["FORM_CODE"]))}-{OwnerView.Row["PERIOD"]}")}.xml", $"{KodFormularza.NazwaFormularza(Utils.ToInt(OwnerView.Row["FORM_CODE"]))} za {OwnerView.Row["PERIOD"]}", this["XML"].AsString);

                    Controller.Open(sendMail);

                    // The mail editor's mode is read after Controller.Open returns. Only View mode
                    // is reported as a sent message.
                    if (sendMail.EditorMode == EditorMode.View)
                    {
                        Controller.Information("Wiadomość została wysłana.");
                    }

                    // Abort is reached whether or not the mail was sent, so for this method the
                    // editor never shows its own fields and never reaches SaveData.
                    Abort("");

                    break;

            }
        }

        /// <summary>
        /// columnName is not used. DANE_DO_PODPISU is the only SaveToFile field Create adds, and
        /// File.WriteAllText writes it as UTF-8 without a byte order mark.
        /// </summary>
        public override void SaveToFile(string columnName, string fileName)
        {
            File.WriteAllText(fileName, this["DANE_DO_PODPISU"].AsString);
        }

        /// <summary>
        /// columnName is not used. The whole file text goes into DANE_PODPISANE, which
        /// AbsoluteValidation then checks.
        /// </summary>
        public override void LoadFromFile(string columnName, string fileName)
        {
            this["DANE_PODPISANE"].Value = File.ReadAllText(fileName);
        }

        /// <summary>
        /// Each case writes only the fields Create added for the same choice. The qualified
        /// signature reads from the section named after this editor, while the income data uses the
        /// shared DokumentElektroniczny section. WyslijEmailem has no case because that method
        /// aborts in Create.
        /// </summary>
        private void WczytajZapamietaneParametry()
        {
            switch (Choice.Id)
            {
                case MetodaAutoryzacjiJPK.PodpisKwalifikowany:

                    this["CERTYFIKAT"].Value = Settings.ReadString(this.Name, "CERTYFIKAT", "");

                    break;

                case MetodaAutoryzacjiJPK.ProfilZaufany:

                    this["DANE_DO_PODPISU"].Value = wysylkaDokumentu.DaneDoPodpisu;

                    break;

                case MetodaAutoryzacjiJPK.PrzychodPodatnika:

                    this["NAZWISKO"].Value = Settings.ReadString("DokumentElektroniczny", "Nazwisko", "");
                    this["IMIE"].Value = Settings.ReadString("DokumentElektroniczny", "Imie", "");
                    this["PESEL"].Value = Settings.ReadString("DokumentElektroniczny", "PESEL", "");
                    this["NIP"].Value = Settings.ReadString("DokumentElektroniczny", "NIP", "");
                    this["DATA_URODZENIA"].Value = Settings.ReadDate("DokumentElektroniczny", "DataUrodzenia", new DateTime(1990, 1, 1));
                    // The key carries RokPrzychodu, so each year's income is stored separately,
                    // and it defaults to 0 when nothing has been saved for that year.
                    this["PRZYCHOD"].Value = Settings.ReadFloat("DokumentElektroniczny", "Przychod" + RokPrzychodu, 0);

                    break;
            }

            // Reset after prefilling so that the remembered values do not count as user changes.
            this.Modified = false;
        }

        /// <summary>
        /// Only the trusted-profile method is checked; every other method passes with an empty
        /// message. The IndexOf(string) overload is case- and culture-sensitive, so the signed text
        /// must contain lowercase "xades". Empty text fails with the message.
        /// </summary>
        public override bool AbsoluteValidation(out string message)
        {
            message = "";

            if (Choice.Id != MetodaAutoryzacjiJPK.ProfilZaufany)
            {
                return true;
            }

            if (this["DANE_PODPISANE"].AsString.IndexOf("xades") < 0)
            {
                message = "Plik podpisany nieprawidłowo.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each branch calls Wyslij before writing settings or deleting fields. If Wyslij throws,
        /// no entries are remembered and base.SaveData is not reached. AUTHORIZATION2 is set first,
        /// so it holds the chosen id on every path.
        /// </summary>
        protected override void SaveData()
        {
            this["AUTHORIZATION2"].Value = Choice.Id;

            switch (Choice.Id)
            {
                case MetodaAutoryzacjiJPK.PodpisKwalifikowany:

                    wysylkaDokumentu.Wyslij();

                    Settings.WriteString(this.Name, "CERTYFIKAT", this["CERTYFIKAT"].AsString);

                    // The field is deleted after its value has been written to settings, and
                    // before base.SaveData runs.
                    Delete("CERTYFIKAT");

                    break;

                case MetodaAutoryzacjiJPK.ProfilZaufany:

                    wysylkaDokumentu.Wyslij();

                    Delete("DANE_DO_PODPISU");
                    Delete("DANE_PODPISANE");

                    break;

                case MetodaAutoryzacjiJPK.PrzychodPodatnika:

                    wysylkaDokumentu.Wyslij();

                    Settings.WriteString("DokumentElektroniczny", "Nazwisko", this["NAZWISKO"].AsString);
                    Settings.WriteString("DokumentElektroniczny", "Imie", this["IMIE"].AsString);
                    Settings.WriteString("DokumentElektroniczny", "PESEL", this["PESEL"].AsString);
                    Settings.WriteString("DokumentElektroniczny", "NIP", this["NIP"].AsString);
                    // The birth date is written through AsString but read back in
                    // WczytajZapamietaneParametry with ReadDate.
                    Settings.WriteString("DokumentElektroniczny", "DataUrodzenia", this["DATA_URODZENIA"].AsString);
                    Settings.WriteString("DokumentElektroniczny", "Przychod" + RokPrzychodu, this["PRZYCHOD"].AsString);

                    Delete("NAZWISKO");
                    Delete("IMIE");
                    Delete("NIP");
                    Delete("DATA_URODZENIA");
                    Delete("PRZYCHOD");
                    break;
            }

            // base.SaveData runs after the method-only fields are deleted. OwnerView can be null,
            // hence the check before the view is reopened.
            base.SaveData();

            if (OwnerView != null)
            {
                OwnerView.Open();
            }
        }

        /// <summary>
        /// For a clock year Y this returns Y-2 as text. It changes at the turn of the year, so an
        /// amount saved under "Przychod" plus the old value is no longer prefilled after that.
        /// </summary>
        private string RokPrzychodu
        {
            get
            {
                return (DateTime.Now.Year - 2).ToString();
            }
        }
    }

    /// <summary>
    /// Only Miesieczny and Kwartalny are listed; Roczny (3) is defined as a constant but has no
    /// list entry.
    /// </summary>
    public class OkresyRozliczeniowe : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const int Miesieczny = 1;
        public const int Kwartalny = 2;
        public const int Roczny = 3;

        public OkresyRozliczeniowe()
        {
            Add(new DataFieldListItem(Miesieczny, "Miesięczny"));
            Add(new DataFieldListItem(Kwartalny, "Kwartalny"));
        }
    }

    /// <summary>
    /// Values for DOCUMENT_TYPE; KodFormularza.TypDokumentu returns only JPK or eDeklaracje. The
    /// JPK and JPKmicro entries share the label "JPK" and differ only by value.
    /// </summary>
    public class RodzajDokumentuElektronicznego : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const int JPK = 1;
        public const int eDeklaracje = 2;
        public const int JPKmicro = 3;

        public RodzajDokumentuElektronicznego()
        {
            Add(new DataFieldListItem(JPK, "JPK"));
            Add(new DataFieldListItem(eDeklaracje, "e-Deklaracje"));
            Add(new DataFieldListItem(JPKmicro, "JPK"));
        }
    }

    /// <summary>
    /// Nieznany (0) has no list entry. Nazwa returns the same labels as the list and "" for 0 or
    /// any unknown id, while KodFormularza.NazwaFormularza returns null in that case.
    /// </summary>
    public class RodzajDeklaracjiZUS : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const int Nieznany = 0;
        public const int Rozliczeniowa = 1;
        public const int ZgloszenieDoUbezpieczen = 2;
        public const int WyrejestrowanieUbezpieczen = 3;

        public RodzajDeklaracjiZUS()
        {
            Add(new DataFieldListItem(Rozliczeniowa, "Deklaracja rozliczeniowa (miesięczna)"));
            Add(new DataFieldListItem(ZgloszenieDoUbezpieczen, "Zgłoszenie do ubezpieczeń"));
            Add(new DataFieldListItem(WyrejestrowanieUbezpieczen, "Wyrejestrowanie z ubezpieczeń"));
        }

        public static string Nazwa(int id)
        {
            switch (id)
            {
                case Rozliczeniowa:
                    return "Deklaracja rozliczeniowa (miesięczna)";
                case ZgloszenieDoUbezpieczen:
                    return "Zgłoszenie do ubezpieczeń";
                case WyrejestrowanieUbezpieczen:
                    return "Wyrejestrowanie z ubezpieczeń";
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// There is no constructor, so an instance is an empty list; only the constants carry values.
    /// </summary>
    public class RodzajDokumentuZUS : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {

        public const int Nieznany = 0;
        public const int DRA = 1;
        public const int RCA = 2;
        public const int RSA = 3;
        public const int ZUA = 4;
        public const int ZZA = 5;
        public const int ZWUA = 6;
        public const int RZA = 7;
    }

    /// <summary>
    /// Form codes follow a pattern. JPK forms are below 10_000, while PIT-4R, PIT-11 and IFT codes
    /// are a family base plus the version number. TypDokumentu and ZwrocKodFormularza both rely on
    /// this numbering.
    /// </summary>
    public class KodFormularza : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const int Nieznany = 0;
        public const int JPK_FA_1 = 1001;
        public const int JPK_FA_2 = 1002;
        public const int JPK_FA_3 = 1003;
        public const int JPK_FA_4 = 1004;
        public const int JPK_FA_RR_1 = 1005;
        public const int JPK_MAG_1 = 1006;
        public const int JPK_VAT_1 = 2001;
        public const int JPK_VAT_2 = 2002;
        public const int JPK_VAT_3 = 2003;
        public const int JPK_V7M_1 = 3000;
        public const int JPK_V7K_1 = 4000;
        public const int JPK_V7M_2 = 3001;
        public const int JPK_V7M_3 = 5001;
        public const int JPK_V7K_2 = 4001;
        public const int JPK_V7K_3 = 6001;

        /// <summary>
        /// PIT-11 codes are 11_100 plus the version, for example 11_100 + 27 = 11_127.
        /// </summary>
        public const int PIT_11_23 = 11_123;
        public const int PIT_11_24 = 11_124;
        public const int PIT_11_25 = 11_125;
        public const int PIT_11_26 = 11_126;
        public const int PIT_11_27 = 11_127;
        public const int PIT_11_28 = 11_128;
        public const int PIT_11_29 = 11_129;

        /// <summary>
        /// PIT-4R codes are 10_400 plus the version; there is no version 7.
        /// </summary>
        public const int PIT_4R_6 = 10_406;
        public const int PIT_4R_8 = 10_408;
        public const int PIT_4R_9 = 10_409;
        public const int PIT_4R_10 = 10_410;
        public const int PIT_4R_11 = 10_411;
        public const int PIT_4R_12 = 10_412;
        public const int PIT_4R_13 = 10_413;

        /// <summary>
        /// IFT codes are 12_100 plus the version, and that includes IFT_1_15 = 12_115.
        /// </summary>
        public const int IFT_1_15 = 12_115;
        public const int IFT_1R_16 = 12_116;
        public const int IFT_1R_17 = 12_117;
        public const int IFT_1R_18 = 12_118;

        /// <param name="wszystkie">jeżeli true to wyświetli wszystkie dostępne formularze</param>
        public KodFormularza(bool wszystkie) : this(wszystkie, false) { }

        /// <param name="tylkoNajnowszeFormularzeKadrowe">jeżeli true to wyświetli tylko najnowsze wersje formularzy kadrowych</param>
        public KodFormularza(bool wszystkie, bool tylkoNajnowszeFormularzeKadrowe)
        {
            // This flag is tested first and wins over wszystkie, so (true, true) gives only the
            // three newest HR forms.
            if (tylkoNajnowszeFormularzeKadrowe)
            {
                DodajNajnowszeFormularzeKadrowe();
                return;
            }

            // The full list holds every JPK code, in the order shown, followed by all HR forms.
            if (wszystkie)
            {
                Add(new DataFieldListItem(JPK_FA_1, "JPK_FA (1)"));
                Add(new DataFieldListItem(JPK_FA_2, "JPK_FA (2)"));
                Add(new DataFieldListItem(JPK_FA_3, "JPK_FA (3)"));
                Add(new DataFieldListItem(JPK_FA_4, "JPK_FA (4)"));
                Add(new DataFieldListItem(JPK_FA_RR_1, "JPK_FA_RR (1)"));
                Add(new DataFieldListItem(JPK_MAG_1, "JPK_MAG (1)"));
                Add(new DataFieldListItem(JPK_VAT_1, "JPK_VAT (1)"));
                Add(new DataFieldListItem(JPK_VAT_2, "JPK_VAT (2)"));
                Add(new DataFieldListItem(JPK_VAT_3, "JPK_VAT (3)"));
                Add(new DataFieldListItem(JPK_V7M_1, "JPK_V7M (1)"));
                Add(new DataFieldListItem(JPK_V7K_1, "JPK_V7K (1)"));
                Add(new DataFieldListItem(JPK_V7M_2, "JPK_V7M (2)"));
                Add(new DataFieldListItem(JPK_V7K_2, "JPK_V7K (2)"));
                Add(new DataFieldListItem(JPK_V7M_3, "JPK_V7M (3)"));
                Add(new DataFieldListItem(JPK_V7K_3, "JPK_V7K (3)"));

                DodajFormularzeKadrowe();
                return;
            }

            // Without the full-list flag, the Faktura.Faktura flags decide. If either is set, only
            // the newest sales forms are offered; if neither is set, the HR forms are offered.
            if (Faktura.Faktura.JestFakturaVAT || Faktura.Faktura.JestSprzedazMagazyn)
            {
                Add(new DataFieldListItem(JPK_FA_4, "JPK_FA (4)"));
                Add(new DataFieldListItem(JPK_FA_RR_1, "JPK_FA_RR (1)"));

                // JPK_MAG is added only when JestSprzedazMagazyn is true.
                if (Faktura.Faktura.JestSprzedazMagazyn)
                {
                    Add(new DataFieldListItem(JPK_MAG_1, "JPK_MAG (1)"));
                }

                Add(new DataFieldListItem(JPK_V7M_3, "JPK_V7M (3)"));
                Add(new DataFieldListItem(JPK_V7K_3, "JPK_V7K (3)"));
                return;
            }

            DodajFormularzeKadrowe();
        }

        private void DodajFormularzeKadrowe()
        {
            Add(new DataFieldListItem(PIT_11_23, "PIT-11 (23)"));
            Add(new DataFieldListItem(PIT_11_24, "PIT-11 (24)"));
            Add(new DataFieldListItem(PIT_11_25, "PIT-11 (25)"));
            Add(new DataFieldListItem(PIT_11_26, "PIT-11 (26)"));
            Add(new DataFieldListItem(PIT_11_27, "PIT-11 (27)"));
            Add(new DataFieldListItem(PIT_11_28, "PIT-11 (28)"));
            Add(new DataFieldListItem(PIT_11_29, "PIT-11 (29)"));
            Add(new DataFieldListItem(PIT_4R_6, "PIT-4R (6)"));
            Add(new DataFieldListItem(PIT_4R_8, "PIT-4R (8)"));
            Add(new DataFieldListItem(PIT_4R_9, "PIT-4R (9)"));
            Add(new DataFieldListItem(PIT_4R_10, "PIT-4R (10)"));
            Add(new DataFieldListItem(PIT_4R_11, "PIT-4R (11)"));
            Add(new DataFieldListItem(PIT_4R_12, "PIT-4R (12)"));
            Add(new DataFieldListItem(PIT_4R_13, "PIT-4R (13)"));
            Add(new DataFieldListItem(IFT_1_15, "IFT-1/IFT-1R (15)"));
            Add(new DataFieldListItem(IFT_1R_16, "IFT-1/IFT-1R (16)"));
            Add(new DataFieldListItem(IFT_1R_17, "IFT-1/IFT-1R (17)"));
            Add(new DataFieldListItem(IFT_1R_18, "IFT-1/IFT-1R (18)"));
        }

        /// <summary>
        /// Takes the highest version of each HR family: PIT-11 29, PIT-4R 13 and IFT 18.
        /// </summary>
        private void DodajNajnowszeFormularzeKadrowe()
        {
            Add(new DataFieldListItem(PIT_11_29, "PIT-11 (29)"));
            Add(new DataFieldListItem(PIT_4R_13, "PIT-4R (13)"));
            Add(new DataFieldListItem(IFT_1R_18, "IFT-1/IFT-1R (18)"));
        }

        /// <summary>
        /// Returns null, not "", for codes that have no case here. Callers that build strings from
        /// the result then get an empty part.
        /// </summary>
        public static string NazwaFormularza(int kodFormularza)
        {
            switch (kodFormularza)
            {
                case JPK_FA_1:
                    return "JPK_FA (1)";
                case JPK_FA_2:
                    return "JPK_FA (2)";
                case JPK_FA_3:
                    return "JPK_FA (3)";
                case JPK_FA_4:
                    return "JPK_FA (4)";
                case JPK_FA_RR_1:
                    return "JPK_FA_RR (1)";
                case JPK_MAG_1:
                    return "JPK_MAG (1)";
                case JPK_VAT_1:
                    return "JPK_VAT (1)";
                case JPK_VAT_2:
                    return "JPK_VAT (2)";
                case JPK_VAT_3:
                    return "JPK_VAT (3)";
                case JPK_V7M_1:
                    return "JPK_V7M (1)";
                case JPK_V7K_1:
                    return "JPK_V7K (1)";
                case JPK_V7M_2:
                    return "JPK_V7M (2)";
                case JPK_V7K_2:
                    return "JPK_V7K (2)";
                case JPK_V7M_3:
                    return "JPK_V7M (3)";
                case JPK_V7K_3:
                    return "JPK_V7K (3)";
                case PIT_11_23:
                    return "PIT-11 (23)";
                case PIT_11_24:
                    return "PIT-11 (24)";
                case PIT_11_25:
                    return "PIT-11 (25)";
                case PIT_11_26:
                    return "PIT-11 (26)";
                case PIT_11_27:
                    return "PIT-11 (27)";
                case PIT_11_28:
                    return "PIT-11 (28)";
                case PIT_11_29:
                    return "PIT-11 (29)";
                case PIT_4R_6:
                    return "PIT-4R (6)";
                case PIT_4R_8:
                    return "PIT-4R (8)";
                case PIT_4R_9:
                    return "PIT-4R (9)";
                case PIT_4R_10:
                    return "PIT-4R (10)";
                case PIT_4R_11:
                    return "PIT-4R (11)";
                case PIT_4R_12:
                    return "PIT-4R (12)";
                case PIT_4R_13:
                    return "PIT-4R (13)";
                case IFT_1_15:
                    return "IFT-1/IFT-1R (15)";
                case IFT_1R_16:
                    return "IFT-1/IFT-1R (16)";
                case IFT_1R_17:
                    return "IFT-1/IFT-1R (17)";
                case IFT_1R_18:
                    return "IFT-1/IFT-1R (18)";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Worked examples: 5001 is below 10_000 and gives JPK, while 11_129 gives eDeklaracje.
        /// Nieznany (0) also gives JPK.
        /// </summary>
        public static int TypDokumentu(int kodFormularza)
        {
            if (kodFormularza < 10_000)
            {
                return RodzajDokumentuElektronicznego.JPK;
            }
            else
            {
                return RodzajDokumentuElektronicznego.eDeklaracje;
            }
        }

        /// <summary>
        /// Reverses NazwaFormularza. JPK names must match exactly, while HR names are parsed by
        /// prefix and version. Any unknown or out-of-range text returns 0 (Nieznany). kod must not
        /// be null, because a null goes past the switch and StartsWith would then throw.
        /// </summary>
        public static int ZwrocKodFormularza(string kod)
        {
            switch (kod)
            {
                case "JPK_FA (1)":
                    return JPK_FA_1;
                case "JPK_FA (2)":
                    return JPK_FA_2;
                case "JPK_FA (3)":
                    return JPK_FA_3;
                case "JPK_FA (4)":
                    return JPK_FA_4;
                case "JPK_FA_RR (1)":
                    return JPK_FA_RR_1;
                case "JPK_MAG (1)":
                    return JPK_MAG_1;
                case "JPK_VAT (1)":
                    return JPK_VAT_1;
                case "JPK_VAT (2)":
                    return JPK_VAT_2;
                case "JPK_VAT (3)":
                    return JPK_VAT_3;
                case "JPK_V7M (1)":
                    return JPK_V7M_1;
                case "JPK_V7K (1)":
                    return JPK_V7K_1;
                case "JPK_V7M (2)":
                    return JPK_V7M_2;
                case "JPK_V7K (2)":
                    return JPK_V7K_2;
                case "JPK_V7M (3)":
                    return JPK_V7M_3;
                case "JPK_V7K (3)":
                    return JPK_V7K_3;
            }

            // "PIT-11 (" has 8 characters, and the length minus 9 also drops the final character.
            // Trace: "PIT-11 (27)" has length 11, so Substring(8, 2) gives "27" and the result is
            // 11_127. A text that is only the prefix gives length -1, and Substring throws.
            if (kod.StartsWith("PIT-11 (") && int.TryParse(kod.Substring(8, kod.Length - 9), out int pit11_rok))
            {
                if (pit11_rok >= 23 && pit11_rok <= 29)
                {
                    return 11100 + pit11_rok;
                }

                // A matching prefix with an unknown version returns 0 here instead of trying the
                // later prefixes.
                return 0;
            }

            if (kod.StartsWith("PIT-4R (") && int.TryParse(kod.Substring(8, kod.Length - 9), out int pit4r_rok))
            {
                // Accepts exactly the versions that have constants: 6 and 8 to 13. "PIT-4R (7)"
                // gives 0.
                if (pit4r_rok == 6 || (pit4r_rok >= 8 && pit4r_rok <= 13))
                {
                    return 10_400 + pit4r_rok;
                }

                return 0;
            }

            // The prefix has 14 characters. Trace: "IFT-1/IFT-1R (18)" has length 17, so
            // Substring(14, 2) gives "18" and the result is 12_118. Version 15 returns IFT_1_15,
            // which also equals 12_100 + 15.
            if (kod.StartsWith("IFT-1/IFT-1R (") && int.TryParse(kod.Substring(14, kod.Length - 15), out int ift_rok))
            {
                if (ift_rok == 15)
                {
                    return IFT_1_15;
                }
                else if (ift_rok >= 16 && ift_rok <= 18)
                {
                    return 12_100 + ift_rok;
                }

                return 0;
            }

            // Also accepts separate "IFT-1 (" and "IFT-1R (" labels, which NazwaFormularza never
            // returns. A text starting "IFT-1/" does not match "IFT-1 (", so the order of these
            // checks does not change results.
            if (kod.StartsWith("IFT-1 (") && int.TryParse(kod.Substring(7, kod.Length - 8), out int ift1_rok))
            {
                if (ift1_rok == 15)
                {
                    return IFT_1_15;
                }

                return 0;
            }

            if (kod.StartsWith("IFT-1R (") && int.TryParse(kod.Substring(8, kod.Length - 9), out int ift1r_rok))
            {
                if (ift1r_rok >= 16 && ift1r_rok <= 18)
                {
                    return 12_100 + ift1r_rok;
                }

                return 0;
            }

            return 0;
        }
    }

    /// <summary>
    /// Ids 1 and 2 for the purpose of filing.
    /// </summary>
    public class CelZlozenia : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const int Zlozenie = 1;
        public const int Korekta = 2;

        public CelZlozenia()
        {
            Add(new DataFieldListItem(Zlozenie, "Złożenie"));
            Add(new DataFieldListItem(Korekta, "Korekta"));
        }
    }

    /// <summary>
    /// Value and label are the same text. WEW also appears in TypDokumentuZakupu with the same
    /// value.
    /// </summary>
    public class TypDokumentuSprzedazy : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const string RO = "RO";
        public const string WEW = "WEW";
        public const string FP = "FP";

        public TypDokumentuSprzedazy()
        {
            Add(new DataFieldListItem(RO, RO));
            Add(new DataFieldListItem(WEW, WEW));
            Add(new DataFieldListItem(FP, FP));
        }
    }

    /// <summary>
    /// Value and label are the same text for each purchase document type.
    /// </summary>
    public class TypDokumentuZakupu : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const string MK = "MK";
        public const string VAT_RR = "VAT_RR";
        public const string WEW = "WEW";

        public TypDokumentuZakupu()
        {
            Add(new DataFieldListItem(MK, MK));
            Add(new DataFieldListItem(VAT_RR, VAT_RR));
            Add(new DataFieldListItem(WEW, WEW));
        }
    }

    /// <summary>
    /// Value and label are the same text.
    /// </summary>
    public class RodzajFakturyRR : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const string VAT_RR = "VAT_RR";
        public const string KOREKTA_RR = "KOREKTA_RR";

        public RodzajFakturyRR()
        {
            Add(new DataFieldListItem(VAT_RR, VAT_RR));
            Add(new DataFieldListItem(KOREKTA_RR, KOREKTA_RR));
        }
    }

    /// <summary>
    /// These ids are the Choice.Id values that EditorAutoryzacjaDokumentu switches on. That editor
    /// adds its own option labels, so its trusted-profile label differs from the one here.
    /// </summary>
    public class MetodaAutoryzacjiJPK : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const int PodpisKwalifikowany = 1;
        public const int ProfilZaufany = 2;
        public const int PrzychodPodatnika = 3;
        public const int WyslijEmailem = 4;

        public MetodaAutoryzacjiJPK()
        {
            Add(new DataFieldListItem(PodpisKwalifikowany, "Podpis kwalifikowany"));
            Add(new DataFieldListItem(ProfilZaufany, "Profil zaufany"));
            Add(new DataFieldListItem(PrzychodPodatnika, "Przychód podatnika"));
            Add(new DataFieldListItem(WyslijEmailem, "Wyślij plik na e-mail"));
        }
    }

    /// <summary>
    /// Sprzedaz and Zakup are aliases with the same values, so comparisons can use either name. The
    /// list holds only two entries.
    /// </summary>
    public class TypDokumentuKSeF : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const int DokumentSprzedazy = 1;
        public const int DokumentZakupu = 2;
        public const int Sprzedaz = DokumentSprzedazy;
        public const int Zakup = DokumentZakupu;

        public TypDokumentuKSeF()
        {
            Add(new DataFieldListItem(DokumentSprzedazy, "Sprzedaż"));
            Add(new DataFieldListItem(DokumentZakupu, "Zakup"));
        }
    }

    /// <summary>
    /// The -1 entry with a blank label is added only when requested. Ids differ from
    /// MetodaAutoryzacjiJPK (ProfilZaufany is 3 here and 2 there), so values from the two classes
    /// cannot be compared directly.
    /// </summary>
    public class MetodaAutoryzacjiKSeF : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const int Niezdefiniowany = -1;
        public const int PodpisKwalifikowany = 1;
        public const int TokenAutoryzacyjny = 2;
        public const int ProfilZaufany = 3;
        public const int Certyfikat = 4;

        public MetodaAutoryzacjiKSeF(bool pokazNiezdefiniowany)
        {
            if (pokazNiezdefiniowany)
                Add(new DataFieldListItem(Niezdefiniowany, ""));

            Add(new DataFieldListItem(PodpisKwalifikowany, "Podpis kwalifikowany"));
            Add(new DataFieldListItem(TokenAutoryzacyjny, "Token autoryzacyjny"));
            Add(new DataFieldListItem(ProfilZaufany, "Profil zaufany"));
            Add(new DataFieldListItem(Certyfikat, "Certyfikat"));
        }
    }

    /// <summary>
    /// Values are the English status words and labels are Polish. There are no constants, so
    /// callers compare literal strings.
    /// </summary>
    public class StatusTokena : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public StatusTokena()
        {
            Add(new DataFieldListItem("Pending", "W trakcie aktywacji"));
            Add(new DataFieldListItem("Active", "Aktywny"));
            Add(new DataFieldListItem("Revoking", "W trakcie unieważniania"));
            Add(new DataFieldListItem("Revoked", "Unieważniony"));
            Add(new DataFieldListItem("Failed", "Uszkodzony"));
        }
    }

    /// <summary>
    /// The Offline entry uses its value as its label.
    /// </summary>
    public class RodzajCertyfikatu : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public const string Authentication = "Authentication";
        public const string Offline = "Offline";

        public RodzajCertyfikatu()
        {
            Add(new DataFieldListItem(Authentication, "Tylko uwierzytelnianie"));
            Add(new DataFieldListItem(Offline, Offline));
        }
    }

    /// <summary>
    /// new X509Store(StoreLocation.CurrentUser) opens the current user's personal store read-only.
    /// Each certificate becomes one item in store order, with its text form as the value and a
    /// readable label.
    /// </summary>
    public class ListaCertyfikatow : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public ListaCertyfikatow()
        {
            X509Store store = new X509Store(StoreLocation.CurrentUser);

            store.Open(OpenFlags.ReadOnly);

            foreach (X509Certificate2 cert in store.Certificates)
            {
                string nazwa;

                // Falls back to the subject's distinguished name when the certificate has no
                // friendly name.
                if (cert.FriendlyName != "")
                {
                    nazwa = cert.FriendlyName;
                }
                else
                {
                    nazwa = cert.SubjectName.Name;
                }

                // The label ends with the expiry in brackets, formatted by Utils.ToDateString,
                // which helps tell apart certificates with the same name.
                nazwa = nazwa + " (" + Utils.ToDateString(cert.GetExpirationDateString()) + ")";

                Add(new DataFieldListItem(cert.ToString(), nazwa));
            }
        }
    }

    /// <summary>
    /// The base constructor has already filled the certificates, so Insert(0) places the
    /// choose-each-time option first.
    /// </summary>
    public class ListaCertyfikatowKSeF : ListaCertyfikatow
    {
        /// <summary>
        /// The value "0" marks the choose-each-time entry; the other entries carry certificate
        /// texts.
        /// </summary>
        public static string PozwalajNaWybor = "0";

        public ListaCertyfikatowKSeF()
        {
            Insert(0, new DataFieldListItem(PozwalajNaWybor, "Każdorazowo pozwalaj na wybór"));
        }
    }

    public class RodzajObowiazkuPodatkowego : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public RodzajObowiazkuPodatkowego()
        {
            // The first entry has a null value and an empty label, so the field can stay blank.
            // The cast selects the string-valued constructor.
            Add(new DataFieldListItem((string)null, ""));
            Add(new DataFieldListItem(1, "Nieograniczony obowiązek podatkowy (rezydent)"));
            Add(new DataFieldListItem(2, "Ograniczony obowiązek podatkowy (nierezydent)"));

        }
    }

    public class InformacjaKoszty : System.Collections.ObjectModel.Collection<DataFieldListItem>
    {
        public InformacjaKoszty()
        {
            // Same null-valued blank first entry as in RodzajObowiazkuPodatkowego, followed by ids
            // 1 to 4.
            Add(new DataFieldListItem((string)null, ""));
            Add(new DataFieldListItem(1, "Z jednego stosunku pracy (stosunków pokrewnych)"));
            Add(new DataFieldListItem(2, "Z więcej niż jednego stosunku pracy (stosunków pokrewnych)"));
            Add(new DataFieldListItem(3, "Z jednego stosunku pracy (stosunków pokrewnych), podwyższone w związku z zamieszkiwaniem podatnika poza miejscowością, w której znajduje się zakład pracy"));
            Add(new DataFieldListItem(4, "Z więcej niż jednego stosunku pracy(stosunków pokrewnych) podwyższone w związku z zamieszkiwaniem podatnika poza miejscowością, w której znajduje się zakład pracy"));
        }
    }
}
