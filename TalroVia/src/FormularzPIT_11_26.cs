/*
 * Supplies the constants that identify variant 26 of the PIT-11 form by overriding protected
 * properties of FormularzPIT_11_29. Inherited code reading them sees these values, and everything
 * else is inherited unchanged.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class FormularzPIT_11_26 : FormularzPIT_11_29
    {
        // Właściwość XmlNamespace - przesłania właściwość bazową
        protected override string XmlNamespace
        {
            get { return "http://crd.gov.pl/wzor/2020/11/13/10091/"; }
        }

        /// <summary>
        /// Matches variants 25 and 27, so this value alone does not identify variant 26.
        /// </summary>
        protected override string EtdNamespace
        {
            get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2020/07/06/eD/DefinicjeTypy/"; }
        }
        
        protected override string KodSystemowy
        {
            get { return "PIT-11 (26)"; }
        }
        protected override string WariantFormularza
        {
            get { return "26"; }
        }
        protected override int NumerWariantu
        {
            get { return 26; }
        }
        protected override string WersjaSchemy
        {
            get { return "1-0E"; }
        }
        /// <summary>
        /// Passes the editor straight to the base constructor, because the class keeps no fields.
        /// </summary>
        public FormularzPIT_11_26(Editor editor) : base(editor){}
    }
}
