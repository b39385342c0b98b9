#!/bin/sh
# Writes the image set a program embeds (Images.resources in its resources/ folder): blank
# placeholders under the names the code reads from the program's first manifest resource.
# The classic .resources format is needed (the code reads it with new ResourceSet(stream)), so the
# file is written by Mono's ResourceWriter, not by the SDK's resource generator.
#   scripts/placeholder-images.sh TalroVia.Rachunek.WinForms
set -e
cd "$(dirname "$0")/.."
OUT=$1/resources/Images.resources
TMP=$(mktemp -d)
cat > $TMP/images.cs <<'CS'
using System.Drawing;
using System.Resources;
class Images
{
    static void Main(string[] args)
    {
        using (ResourceWriter writer = new ResourceWriter(args[0]))
        {
            // The transfer form: text is drawn on it up to about 2050 x 2400 pixels.
            Bitmap przelew = new Bitmap(2100, 2450);
            using (Graphics graphics = Graphics.FromImage(przelew))
                graphics.Clear(Color.White);
            writer.AddResource("przelew", przelew);
        }
    }
}
CS
mcs -out:$TMP/images.exe -r:System.Drawing $TMP/images.cs
mono $TMP/images.exe "$OUT"
rm -r $TMP
