/*
 * Defines four salary reports for one employee: net pay and gross pay, each listed per month and
 * summed per year. Every query keeps only positive amounts and months inside the period given by
 * the %LOW_YEAR%, %LOW_MONTH%, %HIGH_YEAR% and %HIGH_MONTH% placeholders. It also keeps only
 * months in which the payment's contract was in force according to its hire, expiry and dismissal
 * dates.
 */
using Galnevex.Library;

namespace TalroVia.KadryPlace
{
    public class ReportsKadryPlacePracownik : Reports
    {
        public ReportsKadryPlacePracownik(long id)
        {
            // The title appends the employee's surname and first name; id is a long, so the filter
            // text contains only digits.
            Title = "Zestawienia dla pracownika " + DataBase.SimpleSelect("NAZWISKO + ' ' + IMIE", "PRACOWNIK", "ID_PRACOWNIK = " + id.ToString(), "", "");
            // ROK * 12 + MIESIAC turns a year and month into one month count, so December of one
            // year is one less than January of the next and the range check works across years.
            // string.Format fills only {0}, and the % placeholders stay in the text. Without GROUP
            // BY, each payment is its own row, labelled as the year, a hyphen and a two-digit
            // month.
            AddReport("Wynagrodzenie netto wg miesięcy", string.Format("SELECT Format(M.ROK * 100 + M.MIESIAC,'####-##'), W.WYPLATA FROM ((WYPLATA W LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = W.ID_MIESIAC) LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) WHERE W.ID_PRACOWNIK = {0} AND W.WYPLATA > 0 AND M.ROK * 12 + M.MIESIAC >= %LOW_YEAR% * 12 + %LOW_MONTH% AND M.ROK * 12 + M.MIESIAC <= %HIGH_YEAR% * 12 + %HIGH_MONTH% AND (MONTH(U.DATA_WYGASNIECIA) >= M.MIESIAC AND YEAR(U.DATA_WYGASNIECIA) = M.ROK OR YEAR(U.DATA_WYGASNIECIA) > M.ROK OR U.DATA_WYGASNIECIA IS NULL) AND (U.ZWOLNIONY = TRUE AND (MONTH(U.DATA_ZWOLNIENIA) >= M.MIESIAC AND YEAR(U.DATA_ZWOLNIENIA) = M.ROK OR YEAR(U.DATA_ZWOLNIENIA) > M.ROK) OR U.ZWOLNIONY = FALSE) AND (MONTH(U.DATA_ZATRUDNIENIA) <= M.MIESIAC AND YEAR(U.DATA_ZATRUDNIENIA) = M.ROK OR YEAR(U.DATA_ZATRUDNIENIA) < M.ROK)", id), "Okres", "Suma [zł]");
			// Months are filtered one by one before SUM, so a year at the edge of the range
			// includes only its months inside the range.
			AddReport("Wynagrodzenie netto wg lat", string.Format("SELECT M.ROK, SUM(W.WYPLATA) FROM ((WYPLATA W LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = W.ID_MIESIAC) LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) WHERE W.ID_PRACOWNIK = {0} AND W.WYPLATA > 0 AND M.ROK * 12 + M.MIESIAC >= %LOW_YEAR% * 12 + %LOW_MONTH% AND M.ROK * 12 + M.MIESIAC <= %HIGH_YEAR% * 12 + %HIGH_MONTH% AND (MONTH(U.DATA_WYGASNIECIA) >= M.MIESIAC AND YEAR(U.DATA_WYGASNIECIA) = M.ROK OR YEAR(U.DATA_WYGASNIECIA) > M.ROK OR U.DATA_WYGASNIECIA IS NULL) AND (U.ZWOLNIONY = TRUE AND (MONTH(U.DATA_ZWOLNIENIA) >= M.MIESIAC AND YEAR(U.DATA_ZWOLNIENIA) = M.ROK OR YEAR(U.DATA_ZWOLNIENIA) > M.ROK) OR U.ZWOLNIONY = FALSE) AND (MONTH(U.DATA_ZATRUDNIENIA) <= M.MIESIAC AND YEAR(U.DATA_ZATRUDNIENIA) = M.ROK OR YEAR(U.DATA_ZATRUDNIENIA) < M.ROK) GROUP BY M.ROK", id), "Rok", "Suma [zł]");
			// Uses the same filters as the monthly net report, applied to BRUTTO.
			AddReport("Wynagrodzenie brutto wg miesięcy", string.Format("SELECT Format(M.ROK * 100 + M.MIESIAC,'####-##'), W.BRUTTO FROM ((WYPLATA W LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = W.ID_MIESIAC) LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) WHERE W.ID_PRACOWNIK = {0} AND W.BRUTTO > 0 AND M.ROK * 12 + M.MIESIAC >= %LOW_YEAR% * 12 + %LOW_MONTH% AND M.ROK * 12 + M.MIESIAC <= %HIGH_YEAR% * 12 + %HIGH_MONTH% AND (MONTH(U.DATA_WYGASNIECIA) >= M.MIESIAC AND YEAR(U.DATA_WYGASNIECIA) = M.ROK OR YEAR(U.DATA_WYGASNIECIA) > M.ROK OR U.DATA_WYGASNIECIA IS NULL) AND (U.ZWOLNIONY = TRUE AND (MONTH(U.DATA_ZWOLNIENIA) >= M.MIESIAC AND YEAR(U.DATA_ZWOLNIENIA) = M.ROK OR YEAR(U.DATA_ZWOLNIENIA) > M.ROK) OR U.ZWOLNIONY = FALSE) AND (MONTH(U.DATA_ZATRUDNIENIA) <= M.MIESIAC AND YEAR(U.DATA_ZATRUDNIENIA) = M.ROK OR YEAR(U.DATA_ZATRUDNIENIA) < M.ROK)", id), "Okres", "Suma [zł]");
			// In every query a null expiry date means no end, the dismissal date counts only when
			// ZWOLNIONY is true, and both the hire month and the expiry month are included.
			AddReport("Wynagrodzenie brutto wg lat", string.Format("SELECT M.ROK, SUM(W.BRUTTO) FROM ((WYPLATA W LEFT OUTER JOIN MIESIAC M ON M.ID_MIESIAC = W.ID_MIESIAC) LEFT OUTER JOIN UMOWA U ON U.ID_UMOWA = W.ID_UMOWA) WHERE W.ID_PRACOWNIK = {0} AND W.BRUTTO > 0 AND M.ROK * 12 + M.MIESIAC >= %LOW_YEAR% * 12 + %LOW_MONTH% AND M.ROK * 12 + M.MIESIAC <= %HIGH_YEAR% * 12 + %HIGH_MONTH% AND (MONTH(U.DATA_WYGASNIECIA) >= M.MIESIAC AND YEAR(U.DATA_WYGASNIECIA) = M.ROK OR YEAR(U.DATA_WYGASNIECIA) > M.ROK OR U.DATA_WYGASNIECIA IS NULL) AND (U.ZWOLNIONY = TRUE AND (MONTH(U.DATA_ZWOLNIENIA) >= M.MIESIAC AND YEAR(U.DATA_ZWOLNIENIA) = M.ROK OR YEAR(U.DATA_ZWOLNIENIA) > M.ROK) OR U.ZWOLNIONY = FALSE) AND (MONTH(U.DATA_ZATRUDNIENIA) <= M.MIESIAC AND YEAR(U.DATA_ZATRUDNIENIA) = M.ROK OR YEAR(U.DATA_ZATRUDNIENIA) < M.ROK) GROUP BY M.ROK", id), "Rok", "Suma [zł]");
		}
    }
}
