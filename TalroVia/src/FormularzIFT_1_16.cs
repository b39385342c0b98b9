/*
 * Reuses FormularzIFT_1_18 for variant 16 and keeps its schema "2-0E". The inherited BuildXML
 * writes unprefixed addresses and NrId as P_25, and for this variant it nests positions 70 to 73
 * in P_D and adds P_75.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class FormularzIFT_1_16 : FormularzIFT_1_18
    {
        protected override string XmlNamespace { get { return "http://crd.gov.pl/wzor/2022/03/28/11450/"; } }
        protected override string EtdNamespace { get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/01/05/eD/DefinicjeTypy/"; } }
        protected override string KodSystemowy { get { return "IFT-1R (16)"; } }
        protected override int WariantFormularza { get { return 16; } }

        public FormularzIFT_1_16(Editor editor) : base(editor)
        {
        }
    }
}
