/*
 * Supplies the constants that identify variant 25 of the PIT-11 form. It overrides protected
 * properties of FormularzPIT_11_29 so inherited code picks up these values, and it adds no state
 * or logic of its own.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class FormularzPIT_11_25 : FormularzPIT_11_29
    {
        // Właściwość XmlNamespace - przesłania właściwość bazową
        protected override string XmlNamespace
        {
            get { return "http://crd.gov.pl/wzor/2020/07/10/9720/"; }
        }

        /// <summary>
        /// Variants 26 and 27 return the same ETD namespace.
        /// </summary>
        protected override string EtdNamespace
        {
            get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2020/07/06/eD/DefinicjeTypy/"; }
        }
        protected override string KodSystemowy
        {
            get { return "PIT-11 (25)"; }
        }
        protected override string WariantFormularza
        {
            get { return "25"; }
        }
        protected override int NumerWariantu
        {
            get { return 25; }
        }
        protected override string WersjaSchemy
        {
            // Among the variants shown, only this one uses "1-1E"; variants 23, 24, 26, 27 and 28
            // return "1-0E".
            get { return "1-1E"; }
        }
        public FormularzPIT_11_25(Editor editor) : base(editor){}
    }
}
