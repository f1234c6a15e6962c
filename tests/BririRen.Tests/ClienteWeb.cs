using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace BririRen.Tests
{
    // Un navegador minimo para Web Forms: cookies, GET, campos ocultos, POST con el nombre de un boton,
    // __EVENTTARGET, redirecciones y subida de archivos.
    public class Pagina
    {
        public string Url;
        public string Html;
        public string Tipo;
        public byte[] Bytes;
        /// <summary>
        /// Tags become spaces before decoding, so adjacent cells don't fuse and decoded &amp;lt; is
        /// never taken for a tag.
        /// </summary>
        public string Texto { get { return WebUtility.HtmlDecode(Regex.Replace(Html, "<[^>]*>", " ")); } }

        // El texto de la etiqueta (span) cuyo id termina en Id, o null si no esta en la pagina
        public string Etiqueta(string Id)
        {
            // The id may carry a prefix ending in "_". Returns the first match only.
            var m = Regex.Match(Html, "<span[^>]*id=\"(\\w*_)?" + Id + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline);
            return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Value).Trim() : null;
        }
    }

    public class ClienteWeb
    {
        public readonly string Base;
        public readonly CookieContainer Cookies = new CookieContainer();

        public ClienteWeb(string Base) { this.Base = Base; }

        public Pagina Get(string Url)
        {
            return Enviar((HttpWebRequest)WebRequest.Create(Completa(Url)), null, null);
        }

        // Envia el formulario de la pagina con sus valores actuales, los cambios dados (por id o nombre del
        // control) y el boton (Button: nombre=valor; ImageButton: nombre.x/.y; LinkButton o postback: __EVENTTARGET).
        public Pagina Post(Pagina Pag, string Boton, Dictionary<string, string> Campos = null,
            Dictionary<string, Tuple<string, byte[]>> Archivos = null, string Argumento = "")
        {
            // Starts from the page's current values, hidden fields included, as a browser would.
            var Valores = Formulario(Pag.Html);
            if (Campos != null)
                foreach (var c in Campos)
                {
                    // una opcion (radio) se marca por su id; un valor null desmarca una casilla
                    var r = Regex.Match(Pag.Html, "<input(?=[^>]*type=\"radio\")[^>]*\\sid=\"(\\w*_)?" + Regex.Escape(c.Key) + "\"[^>]*>", RegexOptions.IgnoreCase);
                    if (r.Success) { Valores[Atributo(r.Value, "name")] = Atributo(r.Value, "value"); continue; }
                    string n = Nombre(Pag.Html, Valores, c.Key);
                    // Removing the key mirrors a browser, which omits unchecked boxes.
                    if (c.Value == null) Valores.Remove(n); else Valores[n] = c.Value;
                }
            if (Boton != null)
            {
                string n = Nombre(Pag.Html, Valores, Boton);
                var m = Regex.Match(Pag.Html, "<input[^>]*name=\"" + Regex.Escape(n) + "\"[^>]*>", RegexOptions.IgnoreCase);
                // Image buttons post name.x and name.y; any coordinates will do. Anything that is
                // neither image nor submit is treated as a LinkButton or postback target.
                if (m.Success && Atributo(m.Value, "type") == "image") { Valores[n + ".x"] = "1"; Valores[n + ".y"] = "1"; }
                else if (m.Success && Atributo(m.Value, "type") == "submit") Valores[n] = WebUtility.HtmlDecode(Atributo(m.Value, "value") ?? "");
                else { Valores["__EVENTTARGET"] = n; Valores["__EVENTARGUMENT"] = Argumento; }
            }
            var fm = Regex.Match(Pag.Html, "<form[^>]*>", RegexOptions.IgnoreCase);
            // The action attribute is HTML-encoded (&amp;) and may be relative, so it is resolved
            // against the page URL. Without an action the page URL is used.
            string Accion = WebUtility.HtmlDecode(Atributo(fm.Value, "action") ?? Pag.Url);
            var req = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(Pag.Url), Accion));
            req.Method = "POST";
            if (Archivos == null)
            {
                req.ContentType = "application/x-www-form-urlencoded";
                // EscapeDataString gives %20; form encoding uses +. Null values go as empty.
                return Enviar(req, Encoding.UTF8.GetBytes(string.Join("&", Valores.Select(v =>
                    Uri.EscapeDataString(v.Key) + "=" + Uri.EscapeDataString(v.Value ?? ""))).Replace("%20", "+")), Pag.Url);
            }
            // A random hex Guid keeps the boundary from appearing in field values or file bytes.
            string Limite = "----galnorel" + Guid.NewGuid().ToString("N");
            req.ContentType = "multipart/form-data; boundary=" + Limite;
            var Cuerpo = new MemoryStream();
            Action<string> Escribe = s => { var b = Encoding.UTF8.GetBytes(s); Cuerpo.Write(b, 0, b.Length); };
            foreach (var v in Valores)
                Escribe("--" + Limite + "\r\nContent-Disposition: form-data; name=\"" + v.Key + "\"\r\n\r\n" + v.Value + "\r\n");
            foreach (var a in Archivos)
            {
                // The file field's name is resolved through Nombre, like any other control.
                Escribe("--" + Limite + "\r\nContent-Disposition: form-data; name=\"" + Nombre(Pag.Html, Valores, a.Key) +
                    "\"; filename=\"" + a.Value.Item1 + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");
                Cuerpo.Write(a.Value.Item2, 0, a.Value.Item2.Length);
                Escribe("\r\n");
            }
            // The closing boundary needs the trailing "--".
            Escribe("--" + Limite + "--\r\n");
            return Enviar(req, Cuerpo.ToArray(), Pag.Url);
        }

        // El nombre de formulario (o el destino de __doPostBack de un LinkButton) de un control dado por su id (ctl00$contenido$TxtRfc por TxtRfc)
        public static string Nombre(string Html, Dictionary<string, string> Valores, string Id)
        {
            // Example: TxtRfc becomes ctl00$contenido$TxtRfc. An Id that is already a form key or
            // contains $ is returned as is, and one found nowhere is returned unchanged.
            if (Valores.ContainsKey(Id) || Id.Contains("$")) return Id;
            var m = Regex.Match(Html, "name=\"([^\"]*\\$" + Regex.Escape(Id) + ")\"");
            // Only the &#39;-quoted form of __doPostBack is searched here.
            if (!m.Success) m = Regex.Match(Html, "__doPostBack\\(&#39;([^&]*\\$" + Regex.Escape(Id) + ")&#39;");
            return m.Success ? m.Groups[1].Value : Id;
        }

        public static Dictionary<string, string> Formulario(string Html)
        {
            var v = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string n = Atributo(m.Value, "name"), t = (Atributo(m.Value, "type") ?? "text").ToLower();
                // Buttons are added only when pressed, in Post. Files go only through Archivos.
                if (n == null || t == "submit" || t == "image" || t == "button" || t == "file") continue;
                if ((t == "checkbox" || t == "radio") && !Regex.IsMatch(m.Value, "checked", RegexOptions.IgnoreCase)) continue;
                // A checked box without a value sends "on", as browsers do.
                v[n] = WebUtility.HtmlDecode(Atributo(m.Value, "value") ?? (t == "checkbox" ? "on" : ""));
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                v[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                // The selected option, or else the first, as a browser sends. A select with no
                // options is left out.
                var o = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*>", RegexOptions.IgnoreCase);
                if (!o.Success) o = Regex.Match(m.Groups[2].Value, "<option[^>]*>", RegexOptions.IgnoreCase);
                if (o.Success) v[m.Groups[1].Value] = WebUtility.HtmlDecode(Atributo(o.Value, "value") ?? "");
            }
            return v;
        }

        public static string Atributo(string Etiqueta, string Nombre)
        {
            // Only double-quoted attributes preceded by whitespace are found. The value is
            // returned still HTML-encoded.
            var m = Regex.Match(Etiqueta, "\\s" + Nombre + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }

        // Campos de un formulario por pares: D("TxtRfc", "AAA010101AAA", "TxtNombre", "Ana")
        public static Dictionary<string, string> D(params string[] kv)
        {
            var d = new Dictionary<string, string>();
            // Arguments are key/value pairs; an odd count throws. A repeated key keeps the last
            // value, and null values are kept, which Post uses to uncheck.
            for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
            return d;
        }

        // El valor que el formulario de la pagina envia para el control, o null
        public static string Valor(Pagina p, string Id)
        {
            var v = Formulario(p.Html);
            string n = Nombre(p.Html, v, Id);
            return v.ContainsKey(n) ? v[n] : null;
        }

        // El renglon (sin renglones anidados) que contiene el texto, o null
        public static string Fila(Pagina p, string Texto)
        {
            return Regex.Matches(p.Html, "<tr[^>]*>(?:(?!<tr).)*?</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(m => m.Value).FirstOrDefault(f => WebUtility.HtmlDecode(f).Contains(Texto));
        }

        // El nombre del boton del renglon que contiene el texto
        public static string EnFila(Pagina p, string Texto, string Boton)
        {
            string f = Fila(p, Texto);
            Xunit.Assert.True(f != null, "No hay renglon con " + Texto);
            return Regex.Match(f, "name=\"([^\"]*\\$" + Boton + ")\"").Groups[1].Value;
        }

        string Completa(string Url) { return Url.StartsWith("http") ? Url : Base + Url; }

        Pagina Enviar(HttpWebRequest req, byte[] Cuerpo, string Referente)
        {
            req.CookieContainer = Cookies;
            // Redirects are followed, so Url is the final page; HttpWebRequest turns a POST into a
            // GET on 301, 302 and 303.
            req.AllowAutoRedirect = true;
            // 300000 ms = 5 minutes.
            req.Timeout = 300000;
            req.ReadWriteTimeout = 300000;
            if (Referente != null) req.Referer = Referente;
            if (Cuerpo != null)
                using (var s = req.GetRequestStream()) s.Write(Cuerpo, 0, Cuerpo.Length);
            HttpWebResponse res;
            try { res = (HttpWebResponse)req.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { res = (HttpWebResponse)ex.Response; }
            using (res)
            using (var ms = new MemoryStream())
            {
                res.GetResponseStream().CopyTo(ms);
                var b = ms.ToArray();
                // Html is always decoded as UTF-8. Bytes keeps the raw body for images.
                return new Pagina { Url = res.ResponseUri.ToString(), Bytes = b, Tipo = res.ContentType, Html = Encoding.UTF8.GetString(b) };
            }
        }
    }
}
