// A stand-in for the supervision server, for running the App and its tests on this machine.
using System.Globalization;
using System.Net;
using System.Xml.Linq;
using ISTaltatia.Loader.CommunicationCore.Tcp.Server;
using ISTaltatia.Loader.CommunicationCore.Tcp.Shared;
using Taltatia.RemoteAccess.App;
using Taltatia.RemoteAccess.App.Communication;

namespace SuperVisionServer;

/// <summary>
/// Answers the App's SuperVisionCommData requests from the data file. Each frame is op 1 with
/// var-int method 1 and the request; the reply is op 1 with the reply. Replies echo the request's
/// MessageType and carry their XML in AppXml2 (TestKsw: a KswUserInfo in AppXml); a request that
/// can't be answered gets MessageType "Exception" with MsgException set.
/// </summary>
public class StandInServer : IDisposable
{
    private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
    private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    private static readonly Dictionary<int, string> StatusNames = new()
    {
        [0] = "LoginError", [1] = "LoginOK", [2] = "Logout", [3] = "Test", [5] = "ConnectionChange",
    };

    private readonly object sync = new();
    private readonly SupervisionData data;
    private readonly Dictionary<string, Func<XElement, XElement[]>> handlers;
    private TaltatiaTcpServer tcp;

    public StandInServer(string dataFilePath)
    {
        DataFilePath = dataFilePath;
        data = SupervisionData.Load(dataFilePath);
        handlers = new()
        {
            ["RemoteFirmList"] = FirmList,
            ["RemoteConnectionsList"] = ConnectionsList,
            ["RemoteFirmDetail"] = FirmDetail,
            ["LoggedUsersHistory"] = History,
            ["RemoteConnectionDetail"] = ConnectionDetail,
            ["RemoteFirmByIdentificator"] = FirmByIdentificator,
            ["SaveRemoteConnectionDetail"] = SaveConnection,
            ["DeleteRemoteConnectionDetail"] = DeleteConnection,
        };
    }

    public string DataFilePath { get; }

    // The bound port once started (Start with port 0 picks a free one).
    public int Port => tcp?.Port ?? 0;

    // Called with one line per request, if set.
    public Action<string> Log { get; set; }

    public void Start(IPAddress address, int port)
    {
        if (tcp != null) throw new InvalidOperationException("Already started");
        tcp = new TaltatiaTcpServer(address, port, OnFrame);
        tcp.Start();
    }

    public void Stop()
    {
        tcp?.Stop();
        tcp = null;
    }

    public void Dispose() => Stop();

    private (byte, TaltatiaByteArray) OnFrame(byte operation, TaltatiaByteArray frame, TaltatiaTcpConnectedSocket socket)
    {
        SuperVisionCommData reply;
        string err;
        if (operation != 1)
            reply = Error($"Unknown operation {operation}");
        else if ((err = frame.ReadVarInt(out int method)) != null || method != 1)
            reply = Error(err ?? $"Unknown method {method}");
        else if ((err = frame.ReadTaltatiaByteArraySerializable(out SuperVisionCommData request)) != null || request == null)
            reply = Error(err ?? "The frame holds no request");
        else
            reply = Handle(request);
        var output = TaltatiaByteArray.GetTaltatiaByteArray(-1);
        output.WriteTaltatiaByteArraySerializable(reply);
        return (1, output);
    }

    /// <summary>
    /// Computes the reply to one request (what the TCP handler does after reading the frame).
    /// </summary>
    public SuperVisionCommData Handle(SuperVisionCommData request)
    {
        SuperVisionCommData reply;
        try
        {
            lock (sync)
            {
                string type = request?.MessageType ?? "";
                if (type == "TestKsw")
                    reply = new() { MessageType = type, AppXml = TestKsw(XDocument.Parse(request.AppXml ?? "").Root), AppXml2 = "" };
                else if (!handlers.TryGetValue(type, out var handler))
                    throw new InvalidOperationException($"Unknown message type '{type}'");
                else
                {
                    XElement[] rows = handler(XDocument.Parse(request.AppXml ?? "").Root);
                    reply = new() { MessageType = type, AppXml = "", AppXml2 = new XElement("Root", rows).ToString(SaveOptions.DisableFormatting) };
                }
            }
        }
        catch (Exception ex)
        {
            reply = Error(ex.Message, ex.ToString());
        }
        Log?.Invoke($"{request?.MessageType} -> {(reply.MsgException != null ? "Exception: " + reply.MsgException.Message : "ok")}");
        return reply;
    }

    private static SuperVisionCommData Error(string message, string details = "") => new()
    {
        MessageType = "Exception", AppXml = "", AppXml2 = "",
        MsgException = new SuperVisionCommException { Message = message, ExceptionString = details },
    };

    // ---- TestKsw: a KSW user by id and password, or (id empty) by Windows account.

    private string TestKsw(XElement q)
    {
        string V(string name) => q.Element(name)?.Value is string v && v != "*null*" ? v : null;
        string id = V("id_kswxxx") ?? "";
        KswUser user;
        string reason = "";
        if (id != "")
        {
            user = data.Users.FirstOrDefault(u => Same(u.Id, id));
            if (user == null) reason = $"Unknown user '{id}'";
            else if (user.Password != (V("uziv_heslo") ?? "")) { user = null; reason = "Wrong password"; }
        }
        else
        {
            string account = V("domena") + "\\" + V("uziv_domeny");
            user = data.Users.FirstOrDefault(u => u.WindowsAccounts.Any(a => Same(a, account)));
            if (user == null) reason = $"No KSW user for the Windows account '{account}'";
        }
        KswUserInfo info = user == null
            ? new KswUserInfo { platnost = false, zprava = reason, moduly = new(), settings = new() }
            : new KswUserInfo
            {
                id_kswxxx = user.Id, nazev = user.Name, platnost = true, zprava = "",
                uzivatel_domeny_ift = user.WindowsAccounts.FirstOrDefault(), moduly = new(), settings = new(),
            };
        return info.ToXml();
    }

    // ---- Reads.

    private XElement[] FirmList(XElement q)
    {
        KswUser user = UserOf(q);
        return data.Firms.Where(f => MaySee(f, user))
            .Select(f => Row(At("FirmID", f.FirmId), At("FirmName", f.Name), At("IN_NET", Bit(f.InNet)))).ToArray();
    }

    private XElement[] ConnectionsList(XElement q) => FirmOf(q).Connections.Select(c => Row(
        At("id_hesla", c.Id), At("uroven_pristupu", c.AccessLevel), At("pristup_pro", c.AccessFor),
        At("dosazitelnost", c.Accessibility), At("platnost_uctu", c.AccountValidity), At("kontakt", c.Contact),
        At("typ", c.Type), At("cil", c.Target), At("duvod", Bit(c.Reason)), At("vychozi_prip", c.DefaultType),
        new XElement("nazev", c.Name), new XElement("externi_pozn", c.ExternalNotice))).ToArray();

    private XElement[] FirmDetail(XElement q)
    {
        Firm f = FirmOf(q);
        return [Row(At("CanUserEdit", f.CanEdit ? "true" : "false"), new XElement("UpozorneniHTML", f.Notice), new XElement("NdaTxt", f.Nda))];
    }

    // Newest first; of entries with the same time, the one recorded last first.
    private XElement[] History(XElement q) => Enumerable.Reverse(FirmOf(q, checkUser: false).History)
        .OrderByDescending(h => h.From)
        .Select(h => Row(At("UserName", h.UserName), At("DateTimeOd", Date(h.From)), At("DateTimeDo", Date(h.Until)),
            At("Typ", h.Type), At("Status", h.Status), At("Nda", Bit(h.Nda)))).ToArray();

    private XElement[] ConnectionDetail(XElement q)
    {
        Firm firm = FirmOf(q);
        Connection c = ConnectionOf(firm, q);
        RecordStatus(firm, c, q);
        return [Row(At("typ", c.Type), At("ip", c.Ip), At("domena", c.Domain), At("uzivatel", c.User), At("heslo", c.Password),
            At("exe", c.Exe), At("platnost_od", Date(c.ValidFrom)), At("platnost_do", Date(c.ValidUntil)),
            At("id_vyzad", c.RequestedId), At("id_hesla_odkaz", c.LinkId), At("schvalit", Bit(c.Approve)),
            new XElement("interni_pozn", c.InternalNotice), new XElement("txt", c.Text))];
    }

    // Test, LoginOK and LoginError add a history entry (only LoginOK stays open); Logout closes
    // the open LoginOK entry of the same App connection id; ConnectionChange records nothing.
    private void RecordStatus(Firm firm, Connection c, XElement q)
    {
        int status = Int(q, "Status", -1);
        if (!StatusNames.TryGetValue(status, out string statusName))
            throw new InvalidOperationException($"Unknown status '{A(q, "Status")}'");
        string user = A(q, "UserName"), session = A(q, "ConnectionID");
        DateTime now = DateTime.Now;
        now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
        if (status == 5) return;
        if (status == 2)
        {
            LoggedUser open = firm.History.LastOrDefault(h => h.Until == null && h.Status == StatusNames[1]
                && h.ConnectionId == session && (session != "" || (h.HesloId == c.Id && Same(h.UserName, user))));
            if (open == null) return;
            open.Until = now;
            open.Status = statusName;
        }
        else
        {
            firm.History.Add(new LoggedUser
            {
                UserName = user, From = now, Until = status == 1 ? null : now, Type = ((ConnectionType)c.Type).ToString(),
                Status = statusName, Nda = firm.Nda != "", ConnectionId = session, HesloId = c.Id, AssistanceNumber = A(q, "IDKA"),
            });
        }
        data.Save(DataFilePath);
    }

    // Found whoever may see the firm; a failure is a result="false" row, not an exception reply.
    private XElement[] FirmByIdentificator(XElement q)
    {
        string aid = A(q, "AliteoID"), idta = A(q, "IDTA");
        if (aid == "" && idta == "") return Result(false, "AliteoID or IDTA must be given");
        Firm f = data.Firms.FirstOrDefault(f => (aid != "" && Same(f.AliteoId, aid)) || (idta != "" && Same(f.Idta, idta)));
        if (f == null) return Result(false, aid != "" ? $"No firm with AliteoID '{aid}'" : $"No firm with IDTA '{idta}'");
        return [Row(At("result", "true"), At("FirmID", f.FirmId), At("AID", f.AliteoId))];
    }

    // ---- Changes: result="true" id=... or result="false" with an exception element.

    private XElement[] SaveConnection(XElement q)
    {
        try
        {
            Firm firm = EditableFirmOf(q);
            string mode = A(q, "Save");
            Connection old = mode == "U" ? ConnectionOf(firm, q)
                : mode == "I" ? null : throw new InvalidOperationException($"Save must be I or U, not '{mode}'");
            var c = new Connection
            {
                Id = old?.Id ?? data.Firms.SelectMany(f => f.Connections).Select(x => x.Id).DefaultIfEmpty(0).Max() + 1,
                Name = A(q, "Nazev"), Type = Int(q, "Typ", (int)ConnectionType.RDP), Target = Int(q, "Cil", (int)Target.Desktop),
                AccessLevel = Int(q, "UrovenPristupu", (int)AccessLevel.All), AccessFor = A(q, "PristupPro"),
                Accessibility = Int(q, "Dosazitelnost", (int)ConnectionAccessibility.WEB),
                AccountValidity = Int(q, "PlatnostUctu", (int)AccountValidity.Always), Contact = A(q, "Kontakt"),
                ExternalNotice = E(q, "ExterniPozn"), InternalNotice = E(q, "InterniPozn"), Reason = Flag(q, "duvod"),
                DefaultType = Int(q, "vychozi_prip", 0), Ip = A(q, "IP"), Domain = A(q, "Domena"), User = A(q, "Uzivatel"),
                Password = A(q, "Heslo"), Exe = A(q, "exe"), Text = E(q, "txt"),
                ValidFrom = ParseDate(q, "PlatnostOd"), ValidUntil = ParseDate(q, "PlatnostDo"),
                // The App's editor sends no requested id, so an update keeps the stored one.
                RequestedId = A(q, "IDvyzad") == "" ? old?.RequestedId : Long(q, "IDvyzad"),
                LinkId = A(q, "IDheslaOdkaz") == "" ? -1 : Long(q, "IDheslaOdkaz"), Approve = Flag(q, "schvalit"),
            };
            if (old == null) firm.Connections.Add(c);
            else firm.Connections[firm.Connections.IndexOf(old)] = c;
            data.Save(DataFilePath);
            return Result(true, c.Id.ToString(Inv));
        }
        catch (Exception ex)
        {
            return Result(false, ex.Message);
        }
    }

    private XElement[] DeleteConnection(XElement q)
    {
        try
        {
            Firm firm = EditableFirmOf(q);
            if (A(q, "Save") != "D") throw new InvalidOperationException($"Save must be D, not '{A(q, "Save")}'");
            Connection c = ConnectionOf(firm, q);
            firm.Connections.Remove(c);
            data.Save(DataFilePath);
            return Result(true, c.Id.ToString(Inv));
        }
        catch (Exception ex)
        {
            return Result(false, ex.Message);
        }
    }

    // ---- Lookups.

    private KswUser UserOf(XElement q) => data.Users.FirstOrDefault(u => Same(u.Id, A(q, "UserName")))
        ?? throw new InvalidOperationException($"Unknown user '{A(q, "UserName")}'");

    private static bool MaySee(Firm f, KswUser user) => f.Users.Any(u => Same(u, user.Id));

    private Firm FirmOf(XElement q, bool checkUser = true)
    {
        string id = A(q, "FirmID");
        Firm firm = data.Firms.FirstOrDefault(f => f.FirmId == id) ?? throw new InvalidOperationException($"Unknown firm '{id}'");
        if (checkUser && !MaySee(firm, UserOf(q)))
            throw new InvalidOperationException($"User '{A(q, "UserName")}' has no privileges for firm '{id}'");
        return firm;
    }

    private Firm EditableFirmOf(XElement q)
    {
        Firm firm = FirmOf(q);
        return firm.CanEdit ? firm : throw new InvalidOperationException($"Connections of firm '{firm.FirmId}' may not be edited");
    }

    private static Connection ConnectionOf(Firm firm, XElement q)
    {
        long id = Long(q, "HesloID");
        return firm.Connections.FirstOrDefault(c => c.Id == id)
            ?? throw new InvalidOperationException($"Unknown connection {id} of firm '{firm.FirmId}'");
    }

    // ---- XML helpers: request attributes and CDATA elements, reply rows.

    private static string A(XElement q, string name) => (string)q.Attribute(name) ?? "";

    private static string E(XElement q, string name) => q.Element(name)?.Value ?? "";

    private static int Int(XElement q, string name, int empty) => A(q, name) is var v && v == "" ? empty
        : int.TryParse(v, NumberStyles.Integer, Inv, out int i) ? i : throw new FormatException($"{name} '{v}' is not a number");

    private static long Long(XElement q, string name) => long.TryParse(A(q, name), NumberStyles.Integer, Inv, out long l)
        ? l : throw new FormatException($"{name} '{A(q, name)}' is not a number");

    private static bool Flag(XElement q, string name) => A(q, name) is "1" || A(q, name).Equals("true", StringComparison.OrdinalIgnoreCase);

    // The App writes "dd.MM.yyyy HH:mm:ss.fff" (':' being its culture's time separator).
    private static DateTime? ParseDate(XElement q, string name)
    {
        string v = A(q, name);
        if (v == "") return null;
        if (DateTime.TryParseExact(v, ["dd.MM.yyyy HH:mm:ss.fff", "dd.MM.yyyy HH:mm:ss", DateFormat], Inv, DateTimeStyles.None, out DateTime d)
            || DateTime.TryParse(v, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
            return d;
        throw new FormatException($"{name} '{v}' is not a date");
    }

    private static string Date(DateTime? d) => d?.ToString(DateFormat, Inv) ?? "";

    private static string Bit(bool b) => b ? "1" : "0";

    private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    private static XAttribute At(string name, object value) => new(name, value ?? "");

    private static XElement Row(params object[] content) => new("Row", content);

    private static XElement[] Result(bool ok, string idOrMessage) => ok
        ? [Row(At("result", "true"), At("id", idOrMessage))]
        : [Row(At("result", "false"), new XElement("exception", idOrMessage))];
}
