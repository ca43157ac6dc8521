// Stand-in for the commercial Obout ComboBox control, which no package registry serves. It holds only
// the members the admin master page calls: a text box whose posted text raises LoadingItems, and a list
// of the loaded items whose posted choice raises SelectedIndexChanged. Built into src/bin/obout_ComboBox.dll.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Obout.ComboBox
{
    public class ComboBoxItem
    {
        public ComboBoxItem(string text, string value)
        {
            this.Text = text;
            this.Value = value;
        }

        public string Text { get; private set; }
        public string Value { get; private set; }
    }

    public class ComboBoxLoadingItemsEventArgs : EventArgs
    {
        public string Text { get; set; }
        public int ItemsCount { get; set; }
        public int ItemsLoadedCount { get; set; }
    }

    public class ComboBoxItemEventArgs : EventArgs
    {
    }

    public class ComboBox : Control, IPostBackEventHandler
    {
        private List<ComboBoxItem> items = new List<ComboBoxItem>();
        private int selectedIndex = -1;

        public event EventHandler<ComboBoxLoadingItemsEventArgs> LoadingItems;
        public event EventHandler<ComboBoxItemEventArgs> SelectedIndexChanged;

        public List<ComboBoxItem> Items
        {
            get { return this.items; }
        }

        public int SelectedIndex
        {
            get { return this.selectedIndex; }
        }

        public string SelectedValue
        {
            get { return this.selectedIndex < 0 ? string.Empty : this.items[this.selectedIndex].Value; }
        }

        // The typed text posts under "$text" and the chosen item's value under "$list"; no field takes the
        // control's own name, which would make the page raise every postback as a load.
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument == "select")
            {
                string value = this.Page.Request.Form[this.UniqueID + "$list"];
                this.selectedIndex = this.items.FindIndex(item => item.Value == value);
                if (this.SelectedIndexChanged != null)
                {
                    this.SelectedIndexChanged(this, new ComboBoxItemEventArgs());
                }
            }
            else
            {
                this.items.Clear();
                if (this.LoadingItems != null)
                {
                    this.LoadingItems(this, new ComboBoxLoadingItemsEventArgs { Text = this.Page.Request.Form[this.UniqueID + "$text"] ?? string.Empty });
                }
            }
        }

        // The loaded items are kept in view state, text and value in turn, so a choice can be matched.
        protected override object SaveViewState()
        {
            ArrayList state = new ArrayList();
            foreach (ComboBoxItem item in this.items)
            {
                state.Add(item.Text);
                state.Add(item.Value);
            }
            return state;
        }

        protected override void LoadViewState(object savedState)
        {
            ArrayList state = (ArrayList)savedState;
            for (int i = 0; i < state.Count; i += 2)
            {
                this.items.Add(new ComboBoxItem((string)state[i], (string)state[i + 1]));
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            ClientScriptManager script = this.Page.ClientScript;
            writer.Write("<input type=\"text\" name=\"{0}$text\" value=\"{1}\" onchange=\"{2}\" />", this.UniqueID, HttpUtility.HtmlAttributeEncode(this.Page.Request.Form[this.UniqueID + "$text"]), script.GetPostBackEventReference(this, "load"));
            writer.Write("<select name=\"{0}$list\" onchange=\"{1}\"><option value=\"\"></option>", this.UniqueID, script.GetPostBackEventReference(this, "select"));
            for (int i = 0; i < this.items.Count; i++)
            {
                writer.Write("<option value=\"{0}\"{1}>{2}</option>", HttpUtility.HtmlAttributeEncode(this.items[i].Value), i == this.selectedIndex ? " selected=\"selected\"" : string.Empty, HttpUtility.HtmlEncode(this.items[i].Text));
            }
            writer.Write("</select>");
        }
    }
}
