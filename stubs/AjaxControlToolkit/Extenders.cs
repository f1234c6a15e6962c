// Stands in for the AjaxControlToolkit controls (extenders part): ToolkitScriptManager,
// ModalPopupExtender, CalendarExtender, FilteredTextBoxExtender and NumericUpDownExtender, with
// the members the tree's code calls and its markup sets. Written from the callers in this tree;
// the behaviour is plain inline JavaScript (window.ActStub), no ScriptManager behaviours.
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;

[assembly: TagPrefix("AjaxControlToolkit", "ajaxToolkit")]

namespace AjaxControlToolkit
{
    /// <summary>The page's script manager; only a ScriptManager with the toolkit's name.</summary>
    public class ToolkitScriptManager : ScriptManager
    {
    }

    /// <summary>Common part of the extenders: TargetControlID, control lookup, script registration.</summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public abstract class ExtenderControlBase : Control
    {
        [IDReferenceProperty]
        public string TargetControlID
        {
            get { return (string)ViewState["TargetControlID"] ?? ""; }
            set { ViewState["TargetControlID"] = value; }
        }

        /// <summary>Finds a control by ID in this extender's naming container, then in each outer one.</summary>
        protected Control FindNear(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            for (Control nc = NamingContainer; nc != null; nc = nc.NamingContainer)
            {
                Control c = nc.FindControl(id);
                if (c != null) return c;
            }
            return Page != null ? Page.FindControl(id) : null;
        }

        /// <summary>The client ID of the control named by a property; throws when it does not exist.</summary>
        protected string ClientIdOf(string id, string property)
        {
            if (string.IsNullOrEmpty(id)) return null;
            Control c = FindNear(id);
            if (c == null)
                throw new InvalidOperationException(string.Format(
                    "The {0} of '{1}' is not valid. A control with ID '{2}' could not be found.", property, ID, id));
            return c.ClientID;
        }

        protected static string Js(string s)
        {
            return s == null ? "null" : HttpUtility.JavaScriptStringEncode(s, true);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            string target = ClientIdOf(TargetControlID, "TargetControlID");
            if (target == null)
                throw new InvalidOperationException("The TargetControlID of '" + ID + "' is empty.");
            ClientScriptLibrary.Register(Page);
            Page.ClientScript.RegisterStartupScript(typeof(ExtenderControlBase), ClientID,
                StartupScript(target), true);
        }

        /// <summary>The inline script wiring this extender to its target (by client ID).</summary>
        protected abstract string StartupScript(string targetClientId);
    }

    /// <summary>Shows the panel PopupControlID over a grey overlay when the target is clicked
    /// (client side) or after a request in which Show() was called; the Cancel control hides it.</summary>
    public class ModalPopupExtender : ExtenderControlBase
    {
        private bool _show;

        [IDReferenceProperty]
        public string PopupControlID
        {
            get { return (string)ViewState["PopupControlID"] ?? ""; }
            set { ViewState["PopupControlID"] = value; }
        }

        [IDReferenceProperty]
        public string CancelControlID
        {
            get { return (string)ViewState["CancelControlID"] ?? ""; }
            set { ViewState["CancelControlID"] = value; }
        }

        public string BackgroundCssClass
        {
            get { return (string)ViewState["BackgroundCssClass"] ?? ""; }
            set { ViewState["BackgroundCssClass"] = value; }
        }

        /// <summary>Shows the popup when the page of this request loads.</summary>
        public void Show() { _show = true; }

        protected override void OnPreRender(EventArgs e)
        {
            // The popup is rendered hidden (it only appears through the script).
            System.Web.UI.WebControls.WebControl popup = FindNear(PopupControlID) as System.Web.UI.WebControls.WebControl;
            if (popup != null) popup.Style["display"] = "none";
            base.OnPreRender(e);
        }

        protected override string StartupScript(string target)
        {
            return "ActStub.modal(" + Js(ClientID) + ",{target:" + Js(target)
                + ",popup:" + Js(ClientIdOf(PopupControlID, "PopupControlID"))
                + ",cancel:" + Js(ClientIdOf(CancelControlID, "CancelControlID"))
                + ",bg:" + Js(BackgroundCssClass)
                + ",show:" + (_show ? "true" : "false") + "});";
        }
    }

    /// <summary>A date picker for a TextBox: a native date input appears beside it on focus and
    /// writes the chosen date in Format (yyyy, yy, MM, M, dd, d).</summary>
    public class CalendarExtender : ExtenderControlBase
    {
        public string Format
        {
            get
            {
                string f = (string)ViewState["Format"];
                return string.IsNullOrEmpty(f) ? CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern : f;
            }
            set { ViewState["Format"] = value; }
        }

        protected override string StartupScript(string target)
        {
            string f = Format;
            if (f.Length == 1) f = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            return "ActStub.calendar(" + Js(target) + "," + Js(f) + ");";
        }
    }

    [Flags]
    public enum FilterTypes
    {
        Custom = 1,
        Numbers = 2,
        UppercaseLetters = 4,
        LowercaseLetters = 8
    }

    /// <summary>Drops, client side, the keys a TextBox does not accept (FilterType, ValidChars).</summary>
    public class FilteredTextBoxExtender : ExtenderControlBase
    {
        public FilterTypes FilterType
        {
            get { return ViewState["FilterType"] is FilterTypes ? (FilterTypes)ViewState["FilterType"] : FilterTypes.Custom; }
            set { ViewState["FilterType"] = value; }
        }

        public string ValidChars
        {
            get { return (string)ViewState["ValidChars"] ?? ""; }
            set { ViewState["ValidChars"] = value; }
        }

        /// <summary>Every character the target accepts.</summary>
        public string AllowedChars
        {
            get
            {
                FilterTypes t = FilterType;
                string s = "";
                if ((t & FilterTypes.Numbers) != 0) s += "0123456789";
                if ((t & FilterTypes.UppercaseLetters) != 0) s += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                if ((t & FilterTypes.LowercaseLetters) != 0) s += "abcdefghijklmnopqrstuvwxyz";
                if ((t & FilterTypes.Custom) != 0) s += ValidChars;
                return s;
            }
        }

        protected override string StartupScript(string target)
        {
            return "ActStub.filter(" + Js(target) + "," + Js(AllowedChars) + ");";
        }
    }

    /// <summary>Up/down buttons beside a TextBox that step its number by 1 within Minimum..Maximum.</summary>
    public class NumericUpDownExtender : ExtenderControlBase
    {
        public double Minimum
        {
            get { return ViewState["Minimum"] is double ? (double)ViewState["Minimum"] : double.MinValue; }
            set { ViewState["Minimum"] = value; }
        }

        public double Maximum
        {
            get { return ViewState["Maximum"] is double ? (double)ViewState["Maximum"] : double.MaxValue; }
            set { ViewState["Maximum"] = value; }
        }

        private string Num(string key)
        {
            return ViewState[key] is double ? ((double)ViewState[key]).ToString("R", CultureInfo.InvariantCulture) : "null";
        }

        protected override string StartupScript(string target)
        {
            return "ActStub.updown(" + Js(target) + "," + Num("Minimum") + "," + Num("Maximum") + ");";
        }
    }

    /// <summary>The client script every control of this library uses (registered once per page).</summary>
    internal static class ClientScriptLibrary
    {
        public static void Register(Page page)
        {
            if (page != null)
                page.ClientScript.RegisterClientScriptBlock(typeof(ClientScriptLibrary), "ActStub", Script, true);
        }

        private const string Script = @"
(function(){
var A = window.ActStub = window.ActStub || {};
if (A.modal) return;
function $(id){ return id ? document.getElementById(id) : null; }
function on(el, ev, fn){ if (el) el.addEventListener(ev, fn, false); }
function transparent(c){ return !c || c == 'transparent' || c == 'rgba(0, 0, 0, 0)'; }
A.mp = {};
A.modal = function(id, o){
  A.mp[id] = o;
  var p = $(o.popup); if (p) p.style.display = 'none';
  on($(o.target), 'click', function(e){ e.preventDefault(); A.show(id); });
  on($(o.cancel), 'click', function(e){ e.preventDefault(); A.hide(id); });
  if (o.show) A.show(id);
};
A.show = function(id){
  var o = A.mp[id], p = o && $(o.popup); if (!p) return;
  var f = p.parentNode; while (f && f.nodeName != 'FORM') f = f.parentNode;
  if (f && p.parentNode != f) f.appendChild(p);
  var bg = $(id + '_backgroundElement');
  if (!bg) {
    bg = document.createElement('div'); bg.id = id + '_backgroundElement';
    if (o.bg) bg.className = o.bg;
    bg.style.cssText = 'position:fixed;left:0;top:0;width:100%;height:100%;z-index:10000';
    (f || document.body).appendChild(bg);
    if (transparent(getComputedStyle(bg).backgroundColor)) { bg.style.backgroundColor = '#808080'; bg.style.opacity = '0.7'; }
  }
  bg.style.display = 'block';
  var s = p.style;
  s.position = 'fixed'; s.zIndex = '10001'; s.left = '50%'; s.top = '50%';
  s.transform = 'translate(-50%,-50%)'; s.maxHeight = '95%'; s.overflow = 'auto'; s.display = 'block';
  if (transparent(getComputedStyle(p).backgroundColor)) s.backgroundColor = '#fff';
};
A.hide = function(id){
  var o = A.mp[id], p = o && $(o.popup), bg = $(id + '_backgroundElement');
  if (p) p.style.display = 'none';
  if (bg) bg.style.display = 'none';
};
A.filter = function(id, chars){
  on($(id), 'keypress', function(e){
    if (e.ctrlKey || e.metaKey || e.altKey) return;
    var k = e.which || e.keyCode; if (!k || k < 32) return;
    var ch = e.key && e.key.length == 1 ? e.key : String.fromCharCode(k);
    if (chars.indexOf(ch) < 0) e.preventDefault();
  });
};
function pad(n){ return (n < 10 ? '0' : '') + n; }
A.calendar = function(id, fmt){
  var t = $(id); if (!t) return;
  var d = document.createElement('input'); d.type = 'date'; d.id = id + '_calendar';
  d.style.display = 'none'; d.style.marginLeft = '2px';
  t.parentNode.insertBefore(d, t.nextSibling);
  on(t, 'focus', function(){ d.style.display = 'inline-block'; });
  on(d, 'change', function(){
    if (!d.value) return;
    var p = d.value.split('-'), y = +p[0], m = +p[1], dd = +p[2];
    t.value = fmt.replace(/yyyy|yy|MM|M|dd|d/g, function(k){
      return k == 'yyyy' ? y : k == 'yy' ? pad(y % 100) : k == 'MM' ? pad(m) : k == 'M' ? m : k == 'dd' ? pad(dd) : dd; });
    d.style.display = 'none';
  });
};
A.updown = function(id, min, max){
  var t = $(id); if (!t) return;
  function button(text, step, suffix){
    var b = document.createElement('input'); b.type = 'button'; b.value = text; b.id = id + suffix;
    on(b, 'click', function(){
      var v = parseFloat(t.value); if (isNaN(v)) v = 0; v += step;
      if (min != null && v < min) v = min; if (max != null && v > max) v = max;
      t.value = v;
    });
    t.parentNode.insertBefore(b, t.nextSibling);
  }
  button('\u25BC', -1, '_down'); button('\u25B2', 1, '_up');
};
A.tab = function(id, i){
  var h = $(id + '_ActiveTabIndex'); if (h) h.value = i;
  var hs = document.querySelectorAll('[data-act-tabs=""' + id + '""]');
  for (var k = 0; k < hs.length; k++) {
    var on_ = hs[k].getAttribute('data-index') == String(i), p = $(hs[k].getAttribute('data-panel'));
    hs[k].className = on_ ? 'ajax__tab_tab ajax__tab_active' : 'ajax__tab_tab';
    hs[k].style.fontWeight = on_ ? 'bold' : 'normal';
    if (p) p.style.display = on_ ? 'block' : 'none';
  }
  return false;
};
})();
";
    }
}
