// Stands in for the AjaxControlToolkit controls (containers part): TabContainer/TabPanel and
// Accordion/AccordionPane, with the members the tree's code calls and its markup sets. Written
// from the callers in this tree; tab switching is plain inline JavaScript (window.ActStub, see
// Extenders.cs), the active tab index comes back in a hidden field; accordion panes render
// one under the other.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    /// <summary>Tabs whose headers switch the visible TabPanel client side; the active index is
    /// posted in a hidden field named by the container's UniqueID and kept in ViewState.</summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class TabContainer : WebControl, INamingContainer, IPostBackDataHandler
    {
        private readonly ChildControlCollection<TabPanel> _tabs;

        public TabContainer() : base(HtmlTextWriterTag.Div)
        {
            _tabs = new ChildControlCollection<TabPanel>(this);
        }

        public ChildControlCollection<TabPanel> Tabs { get { return _tabs; } }

        public int ActiveTabIndex
        {
            get { return ViewState["ActiveTabIndex"] is int ? (int)ViewState["ActiveTabIndex"] : 0; }
            set { ViewState["ActiveTabIndex"] = value; }
        }

        [Browsable(false)]
        public TabPanel ActiveTab
        {
            get
            {
                int i = ActiveTabIndex;
                return i >= 0 && i < _tabs.Count ? _tabs[i] : null;
            }
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            int i;
            if (int.TryParse(postCollection[postDataKey], out i)) ActiveTabIndex = i;
            return false;
        }

        /// <summary>
        /// Empty in this stub, and LoadPostData always returns false, so nothing follows a change
        /// of tab on postback; the toolkit's TabContainer raises ActiveTabChanged there when
        /// another tab was chosen.
        /// </summary>
        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientScriptLibrary.Register(Page);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int active = ActiveTabIndex;
            if (active < 0 || active >= _tabs.Count) active = 0;
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_ActiveTabIndex");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, active.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_header");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < _tabs.Count; i++)
            {
                TabPanel tab = _tabs[i];
                if (!tab.Visible) continue;
                writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_header_" + i);
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "#");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, i == active ? "ajax__tab_tab ajax__tab_active" : "ajax__tab_tab");
                writer.AddAttribute("data-act-tabs", ClientID);
                writer.AddAttribute("data-index", i.ToString());
                writer.AddAttribute("data-panel", tab.ClientID);
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick,
                    "return ActStub.tab(" + HttpUtility.JavaScriptStringEncode(ClientID, true) + "," + i + ");");
                writer.AddStyleAttribute("display", "inline-block");
                writer.AddStyleAttribute("padding", "2px 8px");
                writer.AddStyleAttribute("margin-right", "2px");
                writer.AddStyleAttribute("border", "1px solid #999");
                writer.AddStyleAttribute("font-weight", i == active ? "bold" : "normal");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(tab.HeaderText);
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "ajax__tab_body");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            for (int i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].IsActive = i == active;
                _tabs[i].RenderControl(writer);
            }
            writer.RenderEndTag();
        }
    }

    /// <summary>One tab: its HeaderText, and its controls (added in code).</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class TabPanel : WebControl
    {
        public TabPanel() : base(HtmlTextWriterTag.Div) { }

        public string HeaderText
        {
            get { return (string)ViewState["HeaderText"] ?? ""; }
            set { ViewState["HeaderText"] = value; }
        }

        internal bool IsActive { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!IsActive) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
        }
    }

    /// <summary>The TabPanels of a TabContainer or the panes of an Accordion (kept as its child controls).</summary>
    public sealed class ChildControlCollection<T> : CollectionBase where T : Control
    {
        private readonly Control _owner;

        internal ChildControlCollection(Control owner) { _owner = owner; }

        public T this[int index] { get { return (T)List[index]; } }

        public void Add(T item) { List.Add(item); }

        protected override void OnValidate(object value)
        {
            if (!(value is T)) throw new ArgumentException("Only " + typeof(T).Name + " objects can be added.");
        }

        protected override void OnInsertComplete(int index, object value) { _owner.Controls.AddAt(index, (Control)value); }
    }

    /// <summary>Panes, each a header and a content, rendered one under the other.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class Accordion : WebControl
    {
        private readonly ChildControlCollection<AccordionPane> _panes;

        public Accordion() : base(HtmlTextWriterTag.Div)
        {
            _panes = new ChildControlCollection<AccordionPane>(this);
        }

        /// <summary>
        /// Nothing collapses here and every pane's content is shown, whereas the toolkit's
        /// Accordion opens only the selected pane (SelectedIndex) and switches panes on the client
        /// side.
        /// </summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ChildControlCollection<AccordionPane> Panes { get { return _panes; } }
    }

    /// <summary>One accordion pane. Header and Content are instantiated once, when set, into
    /// HeaderContainer and ContentContainer, so the page's fields for their controls are assigned.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class AccordionPane : WebControl
    {
        private ITemplate _header, _content;
        private readonly AccordionContentPanel _headerContainer, _contentContainer;

        public AccordionPane() : base(HtmlTextWriterTag.Div)
        {
            _headerContainer = new AccordionContentPanel();
            _contentContainer = new AccordionContentPanel();
            Controls.Add(_headerContainer);
            Controls.Add(_contentContainer);
        }

        [Browsable(false)]
        public AccordionContentPanel HeaderContainer { get { return _headerContainer; } }

        [Browsable(false)]
        public AccordionContentPanel ContentContainer { get { return _contentContainer; } }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [TemplateContainer(typeof(AccordionContentPanel))]
        public ITemplate Header
        {
            get { return _header; }
            set
            {
                _header = value;
                _headerContainer.Controls.Clear();
                if (value != null) value.InstantiateIn(_headerContainer);
            }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [TemplateContainer(typeof(AccordionContentPanel))]
        public ITemplate Content
        {
            get { return _content; }
            set
            {
                _content = value;
                _contentContainer.Controls.Clear();
                if (value != null) value.InstantiateIn(_contentContainer);
            }
        }
    }

    /// <summary>The container of an AccordionPane's header or content (a div).</summary>
    public sealed class AccordionContentPanel : WebControl
    {
        public AccordionContentPanel() : base(HtmlTextWriterTag.Div) { }
    }

}
