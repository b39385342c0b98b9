/*
 * Supplies the constants that identify variant 28 of the PIT-11 form by overriding protected
 * properties of FormularzPIT_11_29. Inherited code reading them gets these values, and the editor
 * is only forwarded to the base constructor.
 */
using Galnevex.Library;

namespace TalroVia
{
    public class FormularzPIT_11_28 : FormularzPIT_11_29
    {
        // Właściwość XmlNamespace - przesłania właściwość bazową
        protected override string XmlNamespace
        {
            get { return "http://crd.gov.pl/wzor/2022/03/17/11409/"; }
        }

        /// <summary>
        /// This ETD namespace differs from the one shared by variants 25 to 27, so here both
        /// namespaces change together with the variant.
        /// </summary>
        protected override string EtdNamespace
        {
            get { return "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/03/15/eD/DefinicjeTypy/"; }
        }
        
        protected override string KodSystemowy
        {
            get { return "PIT-11 (28)"; }
        }
        protected override string WariantFormularza
        {
            get { return "28"; }
        }
        protected override int NumerWariantu
        {
            // Must agree with WariantFormularza "28" and the label "PIT-11 (28)"; the code keeps
            // the three separately.
            get { return 28; }
        }
        protected override string WersjaSchemy
        {
            get { return "1-0E"; }
        }
        public FormularzPIT_11_28(Editor editor) : base(editor){}
    }
}
