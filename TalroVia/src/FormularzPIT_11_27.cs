/*
 * Supplies the constants that identify variant 27 of the PIT-11 form. It overrides protected
 * properties of FormularzPIT_11_29, so inherited code that reads them gets these values instead of
 * the base ones.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class FormularzPIT_11_27 : FormularzPIT_11_29
    {
        // Właściwość XmlNamespace - przesłania właściwość bazową
        protected override string XmlNamespace
        {
            get { return "http://crd.gov.pl/wzor/2021/03/04/10477/"; }
        }

        protected override string EtdNamespace
        {
            get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2020/07/06/eD/DefinicjeTypy/"; }
        }
        
        protected override string KodSystemowy
        {
            get { return "PIT-11 (27)"; }
        }
        /// <summary>
        /// Must stay equal to the text form of NumerWariantu and to the number in KodSystemowy,
        /// since each value is kept separately.
        /// </summary>
        protected override string WariantFormularza
        {
            get { return "27"; }
        }
        protected override int NumerWariantu
        {
            get { return 27; }
        }
        protected override string WersjaSchemy
        {
            get { return "1-0E"; }
        }
        public FormularzPIT_11_27(Editor editor) : base(editor){}
    }
}
