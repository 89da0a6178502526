using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Keyfile_editor
{
    /// <summary>
    /// For the purpose of implementing Undo and Redo, we must
    /// represent the previous state of the complete joystick
    /// keyfile. This class represents such a state, along with
    /// some metadata (not used at the moment). One note: entire
    /// lines are stored in the keyfile to allow for undoing
    /// deleting comments.
    /// </summary>
    [Serializable]
    public class SavedState
    {
        public string Timestamp;
        /// <summary>
        /// Holds the full row list, comment rows included, so a restore can rebuild both the
        /// headings and the bindings.
        /// </summary>
        public List<KeyfileRow> KeyfileRowList;
        
    }
}
