using System.Drawing;

namespace Cynerix.MultilabGlobal.Winforms.Controls
{
    /// <summary>
    /// The button glyphs of ChartPanel (16x16 PNGs embedded from Images/). Each read gives a new
    /// Bitmap, as a resource manager would.
    /// </summary>
    internal static class Images
    {
        internal static Bitmap _default => Load("default");
        internal static Bitmap bigger => Load("bigger");
        internal static Bitmap smaller => Load("smaller");
        internal static Bitmap up => Load("up");
        internal static Bitmap down => Load("down");

        // GDI+ reads the image from the stream later on, so the stream stays open with the Bitmap.
        private static Bitmap Load(string name) =>
            new Bitmap(typeof(Images).Assembly.GetManifestResourceStream("Cynerix.MultilabGlobal.Winforms.Controls.Images." + name + ".png"));
    }
}
