using System;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
    /// <summary>
    /// Editor shown for a FavoritesWebPart: adds one link (name, address, description) per apply.
    /// </summary>
    public class FavoritesEditorPart : EditorPart
    {
        private TextBox txtName;
        private TextBox txtUrl;
        private TextBox txtDescription;

        private FavoritesWebPart FavoritesPart
        {
            get { return (FavoritesWebPart)WebPartToEdit; }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            txtName = AddField("Name: ");
            txtUrl = AddField("Link: ");
            txtDescription = AddField("Description: ");
        }

        private TextBox AddField(string caption)
        {
            Label lbl = new Label();
            lbl.ApplyStyle(Zone.LabelStyle);
            lbl.Text = caption;
            lbl.Width = 120;
            Controls.Add(lbl);

            TextBox box = new TextBox();
            box.Columns = 30;
            Controls.Add(box);

            Literal lit = new Literal();
            lit.Text = "<br />";
            Controls.Add(lit);
            return box;
        }

        /// <summary>
        /// A link is added only when it has a name and an address; the boxes are then emptied.
        /// </summary>
        public override bool ApplyChanges()
        {
            EnsureChildControls();
            if (!String.IsNullOrEmpty(txtName.Text) && !String.IsNullOrEmpty(txtUrl.Text))
            {
                FavoritesPart.AddHyperlink(new HyperlinkData(txtName.Text, txtUrl.Text, txtDescription.Text));
                txtName.Text = "";
                txtUrl.Text = "";
                txtDescription.Text = "";
            }
            return true;
        }

        /// <summary>
        /// The editor only adds links, so there are no values to load from the part.
        /// </summary>
        public override void SyncChanges()
        {
            EnsureChildControls();
        }
    }
}
