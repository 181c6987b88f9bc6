using System.Web.UI.WebControls.WebParts;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
    /// <summary>
    /// Editor zone whose parts render collapsible (CollapsibleEditorChrome): the first part opens
    /// expanded, the rest collapsed.
    /// </summary>
    public class CollapsibleEditorZone : EditorZone
    {
        private bool _editorPartsAdded = false;

        /// <summary>
        /// Set by the chrome once a part has been rendered.
        /// </summary>
        public bool EditorPartsAdded
        {
            get { return _editorPartsAdded; }
            set { _editorPartsAdded = value; }
        }

        protected override EditorPartChrome CreateEditorPartChrome()
        {
            return new CollapsibleEditorChrome(this);
        }
    }
}
