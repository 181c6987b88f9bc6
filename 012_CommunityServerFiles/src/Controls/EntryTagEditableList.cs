namespace CommunityServer.Files.Controls
{
    using CommunityServer.Components;
    using CommunityServer.Controls;
    using CommunityServer.Files.Components;
    using System;
    using System.Drawing.Design;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class EntryTagEditableList : PostTagEditableListBase
    {
        #region Public Members

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        /// <exception cref="InvalidCastException">Datasource must be a valid Entry object</exception>
        public override object DataSource
        {
            get
            {
                if (null == this._entry)
                    this._entry = FileControlUtility.Instance().GetCurrentEntry(this);
                return this._entry;
            }
            set
            {
                if (value is Entry)
                {
                    this._entry = value as Entry;
                }
                else
                    throw new InvalidCastException("DataSource must be a valid Entry object");
            }
        }
        #endregion

        #region Private Members
        Entry _entry;
        #endregion

        /// <summary>
        /// Gets the inline tag editor.
        /// </summary>
        /// <returns></returns>
        protected override InlineTagEditorBase GetInlineTagEditor()
        {
            return new InlineTagEditor();
        }

        /// <summary>
        /// Configures the inline tag editor to work on the specific type of data.
        /// </summary>
        /// <param name="inlineTagEditor">The inline tag editor.</param>
        protected override void ConfigureInlineTagEditor(InlineTagEditorBase inlineTagEditor, int sectionID)
        {
            if (inlineTagEditor is InlineTagEditor)
                ((InlineTagEditor)inlineTagEditor).DataSource = Folders.GetFolder(sectionID);
        }
    }
}
