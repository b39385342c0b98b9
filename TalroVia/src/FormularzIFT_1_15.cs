/*
 * Reuses FormularzIFT_1_18 for variant 15. The overrides give BuildXML older namespaces, its own
 * system code and schema "1-0E", and a variant below 17 makes it write unprefixed addresses, NrId
 * as P_25 and positions 34 to 77 flat.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class FormularzIFT_1_15 : FormularzIFT_1_18
    {
        protected override string XmlNamespace { get { return "http://crd.gov.pl/wzor/2019/12/19/8977/"; } }
        protected override string EtdNamespace { get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/"; } }
        protected override string KodSystemowy { get { return "IFT-1 (15)"; } }
        protected override int WariantFormularza { get { return 15; } }
        protected override string WersjaSchemy { get { return "1-0E"; } }

        public FormularzIFT_1_15(Editor editor) : base(editor)
        {
        }
    }
}
