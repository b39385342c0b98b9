/*
 * Supplies the constants that identify variant 24 of the PIT-11 form by overriding protected
 * properties of FormularzPIT_11_29, so inherited code reading them sees these values. The editor
 * is only forwarded to the base constructor.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class FormularzPIT_11_24 : FormularzPIT_11_29
    {
        // Właściwość XmlNamespace - przesłania właściwość bazową
        protected override string XmlNamespace
        {
            get { return "http://crd.gov.pl/wzor/2018/12/06/6319/"; }
        }

        protected override string EtdNamespace
        {
            get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2018/08/24/eD/DefinicjeTypy/"; }
        }
        protected override string KodSystemowy
        {
            get { return "PIT-11 (24)"; }
        }
        protected override string WariantFormularza
        {
            get { return "24"; }
        }
        protected override int NumerWariantu
        {
            get { return 24; }
        }
        /// <summary>
        /// The schema version is the same as for variant 23, although both namespaces differ, so
        /// the version string alone cannot tell the two apart.
        /// </summary>
        protected override string WersjaSchemy
        {
            get { return "1-0E"; }
        }
        public FormularzPIT_11_24(Editor editor) : base(editor){}
    }
}
