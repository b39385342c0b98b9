/*
 * Reuses FormularzIFT_1_18 for variant 17 with schema "1-0E". From 17 on, the inherited BuildXML
 * prefixes address elements with "tns:", shifts NrId to P_26 and writes positions and groups as it
 * does for variant 18.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class FormularzIFT_1_17 : FormularzIFT_1_18
    {
        protected override string XmlNamespace { get { return "http://crd.gov.pl/wzor/2024/12/05/13610/"; } }
        protected override string EtdNamespace { get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/"; } }
        protected override string KodSystemowy { get { return "IFT-1R (17)"; } }
        protected override int WariantFormularza { get { return 17; } }
        protected override string WersjaSchemy { get { return "1-0E"; } }

        public FormularzIFT_1_17(Editor editor) : base(editor)
        {
        }
    }
}
