// Blank placeholder art: the program's own pictures are not part of this project, so each image
// here is an empty bitmap of the size its place on screen takes.
using System.Drawing;

namespace Keyfile_editor
{
    internal static class Images
    {
        public static Bitmap Folder_Open_icon { get { return new Bitmap(16, 16); } }
        public static Bitmap Folder_Closed_icon { get { return new Bitmap(16, 16); } }
        public static Bitmap cross { get { return new Bitmap(16, 16); } }
        public static Bitmap tick { get { return new Bitmap(16, 16); } }
        public static Bitmap Crash { get { return new Bitmap(207, 239); } }
    }
}
