// Stand-in for the Exchange 2003 WebDAV server: keeps calendar items in memory per folder and answers
// PROPPATCH, DELETE, SEARCH (<D:sql>), PROPFIND, MKCOL and OPTIONS over a small HTTP/1.1 server.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

class Item { public string Path; public List<(string Ns, string Name, string Text)> Props = new(); }

class Conn
{
    readonly Stream s; readonly byte[] b = new byte[8192]; int p, n;
    public Conn(Stream s) { this.s = s; }
    public int ReadByte() { if (p == n) { n = s.Read(b, 0, b.Length); p = 0; if (n <= 0) return -1; } return b[p++]; }
    public string ReadLine()
    {
        var l = new List<byte>();
        for (int c; (c = ReadByte()) != '\n'; l.Add((byte)c)) if (c < 0) { if (l.Count == 0) return null; break; }
        return Encoding.UTF8.GetString(l.ToArray()).TrimEnd('\r');
    }
    public void Read(List<byte> to, int len) { for (int c; len-- > 0; to.Add((byte)c)) if ((c = ReadByte()) < 0) throw new EndOfStreamException(); }
}

static class Exchange
{
    static readonly Dictionary<string, Item> Items = new();
    static readonly HashSet<string> Folders = new();
    static readonly (string, string)[] Prefixes = { ("b", "urn:schemas:calendar:"), ("c", "urn:schemas:httpmail:"),
        ("d", "urn:schemas:mailheader:"), ("e", "http://schemas.microsoft.com/exchange/"), ("f", "http://schemas.microsoft.com/mapi/") };
    const DateTimeStyles Utc = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;

    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        var l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Console.WriteLine("listening on " + port);
        while (true) { var c = l.AcceptTcpClient(); Task.Run(() => Serve(c)); }
    }

    static void Serve(TcpClient tcp)
    {
        using (tcp)
            try
            {
                tcp.ReceiveTimeout = 300000;
                var ns = tcp.GetStream(); var r = new Conn(ns);
                for (string line; (line = r.ReadLine()) != null;)
                {
                    if (line == "") continue;
                    var rq = line.Split(' ');
                    var h = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    for (string x; (x = r.ReadLine()) != null && x != "";)
                        if (x.IndexOf(':') is var i and > 0) h[x[..i].Trim()] = x[(i + 1)..].Trim();
                    string Hd(string k) => h.TryGetValue(k, out var v) ? v : "";
                    if (Hd("Expect").Contains("100-continue", StringComparison.OrdinalIgnoreCase)) ns.Write("HTTP/1.1 100 Continue\r\n\r\n"u8);
                    var body = new List<byte>();
                    if (Hd("Transfer-Encoding").Contains("chunked", StringComparison.OrdinalIgnoreCase))
                    {
                        for (int len; (len = Convert.ToInt32(r.ReadLine().Split(';')[0].Trim(), 16)) > 0; r.ReadLine()) r.Read(body, len);
                        while (!string.IsNullOrEmpty(r.ReadLine())) { }
                    }
                    else if (int.TryParse(Hd("Content-Length"), out var cl)) r.Read(body, cl);
                    // Mono's client fails a request without a body ("Error writing headers") when the answer
                    // comes before it has finished sending; a short pause keeps the answer behind it
                    if (body.Count == 0) Thread.Sleep(20);
                    string host = Hd("Host") is var hs && hs != "" ? hs : "127.0.0.1:" + ((IPEndPoint)tcp.Client.LocalEndPoint).Port;
                    int code; string xml;
                    try { lock (Items) (code, xml) = Handle(rq[0].ToUpperInvariant(), rq[1], host, body.ToArray()); }
                    catch (Exception) { (code, xml) = (400, null); }
                    bool close = Hd("Connection").Contains("close", StringComparison.OrdinalIgnoreCase)
                        || rq.Length > 2 && rq[2] == "HTTP/1.0" && !Hd("Connection").Contains("keep-alive", StringComparison.OrdinalIgnoreCase);
                    var data = xml == null ? Array.Empty<byte>() : new UTF8Encoding(false).GetBytes(xml);
                    string reason = code switch { 200 => "OK", 201 => "Created", 204 => "No Content", 207 => "Multi-Status", 400 => "Bad Request", 404 => "Not Found", _ => "Method Not Allowed" };
                    var head = $"HTTP/1.1 {code} {reason}\r\n" + (code == 204 ? "" : $"Content-Length: {data.Length}\r\n")
                        + (xml != null ? "Content-Type: text/xml; charset=\"utf-8\"\r\n" : "")
                        + (code == 200 && xml == null ? "DAV: 1, 2\r\nMS-Author-Via: DAV\r\n" : "")
                        + (code == 405 ? "Allow: OPTIONS, PROPFIND, PROPPATCH, SEARCH, DELETE, MKCOL\r\n" : "")
                        + (close ? "Connection: close\r\n" : "") + "\r\n";
                    ns.Write(Encoding.ASCII.GetBytes(head).Concat(data).ToArray());
                    if (close) break;
                }
            }
            catch (Exception) { }
    }

    // A URL or request target -> unescaped path without trailing '/', so "/a/b/" and "/a/b" match.
    static string Norm(string u)
    {
        if (u.Contains("://")) u = new Uri(u).AbsolutePath;
        else if (u.IndexOf('?') is var q and >= 0) u = u[..q];
        return Regex.Replace(Uri.UnescapeDataString(u), "/+", "/").TrimEnd('/');
    }

    static string Folder(string path) => path[..Math.Max(0, path.LastIndexOf('/'))];

    static (string, string) Split(string name)
    {
        int i = Math.Max(name.LastIndexOf(':'), name.LastIndexOf('/')) + 1;
        return (name[..i], name[i..]);
    }

    static XmlDocument Load(byte[] body)
    {
        var d = new XmlDocument { XmlResolver = null, PreserveWhitespace = true };
        d.LoadXml(Encoding.UTF8.GetString(body).TrimStart(' ', '\t', '\r', '\n', '\uFEFF'));
        return d;
    }

    static XmlNodeList Select(XmlDocument d, string xpath)
    {
        var m = new XmlNamespaceManager(d.NameTable); m.AddNamespace("D", "DAV:");
        return d.SelectNodes(xpath, m);
    }

    static List<(string Ns, string Name, string Text)> All(Item it, string host) =>
        new[] { ("DAV:", "href", "http://" + host + string.Join("/", it.Path.Split('/').Select(Uri.EscapeDataString))),
                ("DAV:", "displayname", it.Path[(it.Path.LastIndexOf('/') + 1)..]) }
        .Concat(it.Props.Where(p => !(p.Ns == "DAV:" && p.Name is "href" or "displayname"))).ToList();

    static IEnumerable<Item> InFolder(string f) => Items.Values.Where(i => Folder(i.Path) == f);

    static int Compare(string a, string b)
    {
        if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var y)) return x.CompareTo(y);
        if (DateTime.TryParse(a.Trim(), CultureInfo.InvariantCulture, Utc, out var d) && DateTime.TryParse(b.Trim(), CultureInfo.InvariantCulture, Utc, out var e)) return d.CompareTo(e);
        return string.CompareOrdinal(a, b);
    }

    static DateTime Start(Item it) =>
        it.Props.LastOrDefault(p => p.Ns == "urn:schemas:calendar:" && p.Name == "dtstart").Text is string s
        && DateTime.TryParse(s.Trim(), CultureInfo.InvariantCulture, Utc, out var d) ? d : DateTime.MaxValue;

    static (int, string) Handle(string method, string target, string host, byte[] body)
    {
        string path = Norm(target);
        switch (method)
        {
            case "PROPPATCH":
                {
                    // A PROPPATCH builds a new item from the D:set properties alone and replaces
                    // any stored item at that path, and D:remove is not read. Standard WebDAV
                    // PROPPATCH changes only the named properties of an existing resource and
                    // keeps the others.
                    var it = new Item { Path = path };
                    foreach (XmlElement e in Select(Load(body), "/D:propertyupdate/D:set/D:prop/*"))
                        it.Props.Add((e.NamespaceURI, e.LocalName, e.InnerText));
                    Items[path] = it; Folders.Add(Folder(path));
                    return (207, Multi(new[] { it }, host, it.Props.Select(p => (p.Ns, p.Name)).ToList(), true));
                }
            case "DELETE":
                if (Items.Remove(path)) return (204, null);
                if (!Folders.Remove(path)) return (404, null);
                foreach (var k in Items.Keys.Where(k => k.StartsWith(path + "/")).ToList()) Items.Remove(k);
                return (204, null);
            case "MKCOL":
                if (Folders.Contains(path) || Items.ContainsKey(path)) return (405, null);
                Folders.Add(path); return (201, null);
            case "OPTIONS": return (200, null);
            case "PROPFIND":
                {
                    List<(string, string)> want = null;
                    if (body.Length > 0)
                    {
                        var w = Select(Load(body), "/D:propfind/D:prop/*").Cast<XmlElement>().Select(e => (e.NamespaceURI, e.LocalName)).ToList();
                        if (w.Count > 0) want = w;
                    }
                    // PROPFIND ignores the Depth header. A folder path answers with its direct
                    // items only, sorted by dtstart and then by path, and never with an entry for
                    // the folder itself. WebDAV honours Depth and includes the collection in its
                    // own listing.
                    if (Items.TryGetValue(path, out var it)) return (207, Multi(new[] { it }, host, want, false));
                    var list = InFolder(path).OrderBy(Start).ThenBy(i => i.Path, StringComparer.Ordinal).ToList();
                    return list.Count > 0 || Folders.Contains(path) ? (207, Multi(list, host, want, false)) : (404, null);
                }
            case "SEARCH":
                {
                    string sql = Select(Load(body), "//D:sql").Cast<XmlNode>().FirstOrDefault()?.InnerText ?? "";
                    var m = Regex.Match(sql, @"^\s*SELECT\s+(.*?)\sFROM\s[^""]*""([^""]*)""(.*)$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                    if (!m.Success) return (400, null);
                    var want = Regex.Matches(m.Groups[1].Value, @"""([^""]+)""").Select(x => Split(x.Groups[1].Value)).ToList();
                    string where = Regex.Match(m.Groups[3].Value, @"\sWHERE\s(.*?)(\sORDER\s+BY\s.*)?$", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value;
                    // Every comparison of a quoted property found in the WHERE text must hold,
                    // whatever joins the comparisons, so OR and NOT are not honoured. ORDER BY is
                    // dropped for the fixed sort by dtstart and then path. Only direct items of
                    // the first quoted folder after FROM are searched. Exchange's SQL evaluates
                    // the whole condition and keeps the requested order.
                    var conds = Regex.Matches(where, @"""([^""]+)""\s*(>=|<=|<>|!=|=|<|>)\s*'([^']*)'").Select(x => (Split(x.Groups[1].Value), x.Groups[2].Value, x.Groups[3].Value)).ToList();
                    var hits = InFolder(Norm(m.Groups[2].Value)).Where(it => conds.All(c =>
                    {
                        var v = All(it, host).LastOrDefault(p => (p.Ns, p.Name) == c.Item1).Text;
                        if (v == null) return false;
                        int r = Compare(v, c.Item3);
                        return c.Item2 switch { ">=" => r >= 0, "<=" => r <= 0, ">" => r > 0, "<" => r < 0, "=" => r == 0, _ => r != 0 };
                    })).OrderBy(Start).ThenBy(i => i.Path, StringComparer.Ordinal).ToList();
                    return (207, Multi(hits, host, want.Count > 0 ? want : null, false));
                }
        }
        return (405, null);
    }

    // 207 body: one response per item with the wanted properties it has (all when want is null).
    static string Multi(IEnumerable<Item> items, string host, List<(string, string)> want, bool namesOnly)
    {
        var sb = new StringBuilder();
        using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true, NewLineHandling = NewLineHandling.Entitize }))
        {
            w.WriteStartElement("a", "multistatus", "DAV:");
            foreach (var (p, ns) in Prefixes) w.WriteAttributeString("xmlns", p, null, ns);
            foreach (var it in items)
            {
                var all = All(it, host);
                w.WriteStartElement("response", "DAV:");
                w.WriteElementString("href", "DAV:", all[0].Text);
                w.WriteStartElement("propstat", "DAV:");
                w.WriteElementString("status", "DAV:", "HTTP/1.1 200 OK");
                w.WriteStartElement("prop", "DAV:");
                // A wanted property that the item lacks is left out, and every response carries
                // one 200 propstat. WebDAV lists such properties under a separate 404 propstat.
                var props = want == null ? all : want.SelectMany(x => all.Where(p => (p.Ns, p.Name) == x));
                foreach (var (ns, name, text) in props) w.WriteElementString(name, ns, namesOnly ? "" : text);
                w.WriteEndElement(); w.WriteEndElement(); w.WriteEndElement();
            }
            w.WriteEndElement();
        }
        return "<?xml version=\"1.0\"?>" + sb;
    }
}
