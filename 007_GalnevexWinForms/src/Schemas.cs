using System.Drawing;

namespace Galnevex.WinForms
{
    // SKELETON (helper A replaces the bodies)
    public static class Schemas
    {
        public static int Scale(int value) { throw new System.NotImplementedException(); }
        public static Image Image(string fileName, int width, int height) { throw new System.NotImplementedException(); }
        public static int DPI { get { throw new System.NotImplementedException(); } }
        public static float TextScale(float points) { throw new System.NotImplementedException(); }
    }
}
