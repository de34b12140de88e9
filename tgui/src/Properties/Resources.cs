/*
 * Loads the three big-switch images from PNG files embedded in the assembly, building a new Bitmap
 * on every property read.
 */
using System.Drawing;

namespace tgui.Properties
{
    /// <summary>
    /// The big switch's images (blank placeholders), embedded beside this file.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap startButton
        {
            get { return load("startButton"); }
        }

        internal static Bitmap stopButton
        {
            get { return load("stopButton"); }
        }

        internal static Bitmap transitionButton
        {
            get { return load("transitionButton"); }
        }

        private static Bitmap load(string name)
        {
            // The resource name is "tgui.Properties." plus the name plus ".png", so an image must
            // be embedded under exactly that name. Each call decodes a fresh Bitmap, which the
            // caller then owns.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("tgui.Properties." + name + ".png"));
        }
    }
}
