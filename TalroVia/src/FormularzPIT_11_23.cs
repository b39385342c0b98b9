/*
 * Supplies the constants that identify variant 23 of the PIT-11 form. It overrides protected
 * properties of FormularzPIT_11_29, so inherited code that reads them gets these values, and all
 * other behaviour stays in the base class.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class FormularzPIT_11_23 : FormularzPIT_11_29
    {
        // Właściwość XmlNamespace - przesłania właściwość bazową
        protected override string XmlNamespace
        {
            get { return "http://crd.gov.pl/wzor/2016/01/11/3066/"; }
        }

        protected override string EtdNamespace
        {
            get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2011/06/21/eD/DefinicjeTypy/"; }
        }
        protected override string KodSystemowy
        {
            get { return "PIT-11 (23)"; }
        }
        protected override string WariantFormularza
        {
            // Must match NumerWariantu and the number inside KodSystemowy. Nothing in the class
            // ties the three together, so a change to one must be copied to the others.
            get { return "23"; }
        }
        protected override int NumerWariantu
        {
            get { return 23; }
        }
        protected override string WersjaSchemy
        {
            get { return "1-0E"; }
        }
        public FormularzPIT_11_23(Editor editor) : base(editor){}
    }
}
