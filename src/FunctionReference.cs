using System.Windows.Forms;
using System.Drawing;

using SharpDX.DirectInput;

namespace Keyfile_editor
{
    /// <summary>
    /// Pairs a named function with its descriptive texts, its media links and the binding that
    /// matches it. Name is the key the printed table looks it up by.
    /// </summary>
    public class FunctionReference
    {
        public string Name { get; set; }
        public string Short_Description { get; set; }  // relay
        public string Long_Description { get; set; }    // description
        public string Image { get; set; }               // image
        public string Video { get; set; }               // more information - Video
        public string Webpage { get; set; }             // more information - Webpage
        public string CockpitID { get; set; }           // CockpitID - relay not picture.
        public string Status { get; set; }              // status - git or not
        public KeyfileBinding KeyfileBinding { get; set; }          // the binding tagged to this I will match to the function reference.
        public TreeNode TreeNode { get; set; }          // the treenode used to shoad me in the form. 

        /// <summary>
        /// KeyfileBinding is not set here and stays null until it is assigned separately.
        /// </summary>
        public FunctionReference(string name, string shrtdscrpt, string lngdscrpt, string img, string video, string web, string cckptid, string status, TreeNode treenode)
        {
            this.Name = name;
            this.Short_Description = shrtdscrpt;
            this.Long_Description = lngdscrpt;
            this.Image = img;
            this.Video = video;
            this.Webpage = web;
            this.CockpitID = cckptid;
            this.Status = status;
            this.TreeNode = treenode;
        }
    }
}
