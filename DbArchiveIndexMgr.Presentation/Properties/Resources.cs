using System.Drawing;

namespace DbArchiveIndexMgr.Presentation.Properties
{
    /// <summary>
    /// The toolbar and menu images, each a blank (transparent) 24 x 24 bitmap.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Each property calls Blank, so every read returns a new bitmap that the caller owns.
        /// </summary>
        internal static Bitmap About
        {
            get { return Blank(); }
        }

        internal static Bitmap Cancel24
        {
            get { return Blank(); }
        }

        internal static Bitmap Config
        {
            get { return Blank(); }
        }

        internal static Bitmap Copy24__2_
        {
            get { return Blank(); }
        }

        internal static Bitmap EditTag
        {
            get { return Blank(); }
        }

        internal static Bitmap Exit
        {
            get { return Blank(); }
        }

        internal static Bitmap Move24
        {
            get { return Blank(); }
        }

        internal static Bitmap Move_Next__Arrow__Blue24
        {
            get { return Blank(); }
        }

        internal static Bitmap Move_Previous__Arrow__Blue24
        {
            get { return Blank(); }
        }

        internal static Bitmap Save24
        {
            get { return Blank(); }
        }

        internal static Bitmap UserConfigure24
        {
            get { return Blank(); }
        }

        internal static Bitmap first24
        {
            get { return Blank(); }
        }

        internal static Bitmap last24
        {
            get { return Blank(); }
        }

        private static Bitmap Blank()
        {
            // A new Bitmap defaults to 32 bpp ARGB with all pixels zero, which is fully
            // transparent. Nothing is cached, so disposing one image leaves the others untouched.
            return new Bitmap(24, 24);
        }
    }
}
