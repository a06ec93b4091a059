// Stand-in for the game's server (side B, the cash-reward mode): serves the eight endpoints that
// src/RequestServer.cs posts to, on a loopback URL only, keeping each device's state in memory.
// Usage: dotnet run --project stubs/server -- http://127.0.0.1:PORT/
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

/// <summary>
/// Runs a local HTTP server for a merge game's cash-reward side. Main accepts one loopback http URL
/// ending in '/', then handles requests one after another, so no two requests touch the in-memory
/// Players map, keyed by device_id, at once. Handle sends a generated 64x64 white PNG for GET or
/// HEAD. It routes each POST by path through Endpoints once CheckSign has recomputed an MD5 over
/// channel, package_name, device_id and timestamp and matched it against sign. Every answer is a
/// JSON object of code, msg and data, and a Fail thrown while parsing, signing or in an endpoint
/// becomes its code and message with empty data, still under HTTP 200. Combine adds points and
/// cents per merge and queues each level passed, while Next quotes and Submit pays a queued level
/// envelope, the floating envelope when no 60-second wait since its last claim is running, or an
/// unclaimed first-number envelope, doubled when isMultiply is "true".
/// </summary>
static class Server
{
    // Scoring: a merge is worth SingleOpsIntegral; level L ends at LevelIntegral(L) points.
    const int SingleOpsIntegral = 100;
    static int LevelIntegral(int level) => 1000 + 500 * (level - 1);

    // Money is kept in cents (0.01 yuan); answers show it as yuan with two decimals.
    const long WithdrawThresholdCents = 3000;       // 30.00 yuan: rate is the per cent of this
    const long CashPerMergeCents = 1;                // 0.01 yuan added per merge
    const long SuspendRewardCents = 10;              // floating envelope: 0.10 yuan
    static long LevelRewardCents(int level) => 30 + 5 * Math.Min(level - 1, 10); // 0.30 .. 0.80
    static readonly SortedDictionary<int, long> FirstNumberRewardCents = new()
    {
        [32] = 5, [64] = 10, [128] = 20, [256] = 30, [512] = 50, [1024] = 80, [2048] = 100,
    };
    static readonly TimeSpan SuspendWait = TimeSpan.FromSeconds(60); // wall clock after a claim
    const int MaxCombineCount = 1000;

    // Items: type 2 bomb (listed first), type 1 mage / colour ball (second); GM.MainItemUse reads them by position.
    const int StartPropCount = 2;
    const int PropGetsPerDay = 3;
    static readonly (int Type, string Name, string Consume, string Receive)[] Props =
    {
        (2, "bomb", "consume_props_bomb", "add_props_bomb"),
        (1, "color_ball", "consume_props_color_ball", "add_props_color_ball"),
    };

    // Ad pacing handed to ADConfig (seconds, seconds, level).
    const string FullScreenGap = "40", InterScreenGap = "30", FullScreenLevel = "4";

    const string LevelUp = "level_red_envelope_reward", Suspend = "suspense_red_envelope_reward",
        NewNumber = "first_red_envelope_reward", DoubleSuffix = "_double";
    const string PngPath = "/hp/static/blank.png", Api = "/hp/api/v1/";

    class Player
    {
        public int Level = 1, Score;
        public long Cents;
        public readonly SortedSet<int> PendingLevels = new();
        public DateTime SuspendReadyAt = DateTime.MinValue; // waiting (claimable) once now >= this
        public bool SuspendAnnounced;                        // the client was told it waits
        public readonly HashSet<int> ClaimedFirstNumbers = new();
        public readonly Dictionary<int, int> PropCounts = Props.ToDictionary(p => p.Type, _ => StartPropCount);
        public DateTime GetsDay = DateTime.Now.Date;
        public readonly Dictionary<int, int> GetsToday = new();
        public bool SuspendWaiting => DateTime.UtcNow >= SuspendReadyAt;
        public int Gets(int type)
        {
            if (DateTime.Now.Date != GetsDay) { GetsDay = DateTime.Now.Date; GetsToday.Clear(); }
            return GetsToday.GetValueOrDefault(type);
        }
    }

    class Fail(int code, string msg) : Exception(msg) { public int Code = code; }

    static readonly Dictionary<string, Player> Players = new();
    static readonly byte[] Png = BlankPng(64, 64);
    static string headImgUrl = "";

    static int Main(string[] args)
    {
        if (args.Length != 1 || !Uri.TryCreate(args[0], UriKind.Absolute, out var prefix)
            || prefix.Scheme != "http" || !prefix.IsLoopback || !args[0].EndsWith('/'))
        {
            Console.Error.WriteLine("usage: Server http://127.0.0.1:PORT/   (a loopback http URL ending in '/')");
            return 2;
        }
        headImgUrl = new Uri(prefix, PngPath.TrimStart('/')).AbsoluteUri;
        var basePath = prefix.AbsolutePath.TrimEnd('/');
        using var listener = new HttpListener();
        listener.Prefixes.Add(args[0]);
        listener.Start();
        Console.WriteLine($"game server stand-in listening on {args[0]}");
        while (true)
        {
            var ctx = listener.GetContext(); // one request at a time, so the state needs no lock
            try { Handle(ctx, basePath); }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally { ctx.Response.Close(); }
        }
    }

    static void Handle(HttpListenerContext ctx, string basePath)
    {
        var req = ctx.Request;
        var path = req.Url!.AbsolutePath;
        path = path.StartsWith(basePath + "/") ? path[basePath.Length..] : path;
        if (path == PngPath && (req.HttpMethod == "GET" || req.HttpMethod == "HEAD"))
        {
            ctx.Response.ContentType = "image/png";
            ctx.Response.ContentLength64 = Png.Length;
            if (req.HttpMethod == "GET") ctx.Response.OutputStream.Write(Png);
            Console.WriteLine($"{req.HttpMethod} {path} -> png");
            return;
        }
        if (!Endpoints.TryGetValue(path, out var endpoint)) { Send(ctx, 404, Answer(404, "not found", new())); return; }
        if (req.HttpMethod != "POST") { Send(ctx, 405, Answer(405, "POST only", new())); return; }
        string body;
        using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
        string answer;
        try
        {
            JsonElement r;
            try { r = JsonDocument.Parse(body).RootElement; }
            catch (JsonException) { throw new Fail(1002, "request body is not JSON"); }
            if (r.ValueKind != JsonValueKind.Object) throw new Fail(1002, "request body is not a JSON object");
            answer = Answer(0, "", endpoint(CheckSign(r), r));
        }
        catch (Fail f) { answer = Answer(f.Code, f.Message, new()); }
        Console.WriteLine($"POST {path} {body} -> {answer}");
        Send(ctx, 200, answer);
    }

    static readonly Dictionary<string, Func<Player, JsonElement, Dictionary<string, object?>>> Endpoints = new()
    {
        [Api + "home_page"] = (p, _) => HomePage(p),
        [Api + "combine"] = Combine,
        [Api + "redEnvelope/list"] = (p, _) => EnvelopeList(p),
        [Api + "redEnvelope/next"] = Next,
        [Api + "redEnvelope/submit"] = Submit,
        [Api + "prop/check"] = PropCheck,
        [Api + "prop/ops"] = PropOps,
        [Api + "home/top"] = (p, _) => Top(p),
    };

    static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    static string Answer(int code, string msg, Dictionary<string, object?> data) =>
        JsonSerializer.Serialize(new Dictionary<string, object?> { ["code"] = code, ["msg"] = msg, ["data"] = data }, Json);

    static void Send(HttpListenerContext ctx, int status, string json)
    {
        var bytes = Encoding.UTF8.GetBytes(json);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json;charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes);
    }

    // ---- request fields: LitJson may send a value as a string or a number, so read both ----

    static string? Text(JsonElement r, string name) =>
        !r.TryGetProperty(name, out var v) ? null : v.ValueKind switch
        {
            JsonValueKind.String => v.GetString(),
            JsonValueKind.Number => v.GetRawText(),
            JsonValueKind.True => "true",
            JsonValueKind.False => "false",
            _ => null,
        };

    static int? OptInt(JsonElement r, string name) =>
        int.TryParse(Text(r, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var i) ? i : null;

    static int NeedInt(JsonElement r, string name) =>
        OptInt(r, name) ?? throw new Fail(1002, $"field '{name}' must be an integer");

    static string NeedText(JsonElement r, string name) =>
        Text(r, name) is { Length: > 0 } s ? s : throw new Fail(1002, $"field '{name}' is missing");

    // Signed as JavaAndUnity.Md5Ad does: no '=' after device_id and timestamp.
    static Player CheckSign(JsonElement r)
    {
        var device = NeedText(r, "device_id");
        var plain = "channel=" + NeedText(r, "channel") + "&package_name=" + NeedText(r, "package_name")
            + "&device_id" + device + "&timestamp" + NeedText(r, "timestamp");
        var expected = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(plain)));
        if (!string.Equals(expected, Text(r, "sign"), StringComparison.OrdinalIgnoreCase))
            throw new Fail(1001, "bad sign");
        if (!Players.TryGetValue(device, out var p)) Players[device] = p = new Player();
        return p;
    }

    // ---- answers ----

    static string Yuan(long cents) => (cents / 100m).ToString("0.00", CultureInfo.InvariantCulture);
    static string Rate(Player p) =>
        Math.Min(100m, p.Cents * 100m / WithdrawThresholdCents).ToString("0.00", CultureInfo.InvariantCulture);
    static string S(int i) => i.ToString(CultureInfo.InvariantCulture);

    static List<object> PropList(Player p) => Props.Select(x => (object)new Dictionary<string, object>
    {
        ["count"] = p.PropCounts[x.Type], ["name"] = x.Name, ["type"] = x.Type,
        ["consumeMissionId"] = x.Consume, ["receiveMissionId"] = x.Receive,
    }).ToList();

    static Dictionary<string, object?> HomePage(Player p) => new()
    {
        ["headImg"] = headImgUrl,
        ["redEnvelope"] = Yuan(p.Cents),
        ["hpLevel"] = S(p.Level),
        ["hpIntegral"] = S(p.Score),
        ["levelIntegral"] = S(LevelIntegral(p.Level)),
        ["rate"] = Rate(p),
        ["firstNumberList"] = FirstNumberRewardCents.Keys.Where(n => !p.ClaimedFirstNumbers.Contains(n)).ToList(),
        ["propConfigList"] = PropList(p),
        ["fullScreenGap"] = FullScreenGap,
        ["interScreenGap"] = InterScreenGap,
        ["fullScreenLevel"] = FullScreenLevel,
        ["singleOpsIntegral"] = SingleOpsIntegral,
    };

    static Dictionary<string, object?> Combine(Player p, JsonElement r)
    {
        var count = NeedInt(r, "count");
        if (count < 1 || count > MaxCombineCount) throw new Fail(1002, $"count must be 1..{MaxCombineCount}");
        p.Score += count * SingleOpsIntegral;
        var levelUp = false;
        while (p.Score >= LevelIntegral(p.Level))
        {
            p.Score -= LevelIntegral(p.Level);
            p.PendingLevels.Add(p.Level); // the passed level's envelope waits to be claimed
            p.Level++;
            levelUp = true;
        }
        var add = count * CashPerMergeCents;
        p.Cents += add;
        var suspense = p.SuspendWaiting && !p.SuspendAnnounced;
        if (suspense) p.SuspendAnnounced = true;
        return new()
        {
            ["redEnvelopeAdd"] = Yuan(add), ["redEnvelopeCurrent"] = Yuan(p.Cents), ["integral"] = S(p.Score),
            ["level"] = p.Level, ["levelStatus"] = levelUp, ["suspenseStatus"] = suspense,
        };
    }

    static Dictionary<string, object?> EnvelopeList(Player p)
    {
        var waiting = p.SuspendWaiting;
        if (waiting) p.SuspendAnnounced = true;
        return new()
        {
            ["level"] = p.PendingLevels.Count > 0 ? p.PendingLevels.Min : p.Level,
            ["levelCount"] = p.PendingLevels.Count,
            ["suspendCount"] = waiting ? 1 : 0,
        };
    }

    // The envelope a next/submit request names: (plain mission id, level, first number, reward).
    static (string Id, int Level, int First, long Cents) Envelope(Player p, JsonElement r, bool claiming)
    {
        var id = NeedText(r, "missionId");
        if (id.EndsWith(DoubleSuffix)) id = id[..^DoubleSuffix.Length];
        if (id == LevelUp)
        {
            // "level" comes as a string, a number, "" or not at all; empty means the oldest waiting.
            var text = Text(r, "level");
            int level;
            if (string.IsNullOrEmpty(text))
                level = p.PendingLevels.Count > 0 ? p.PendingLevels.Min : throw new Fail(1003, "no level envelope waiting");
            else if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out level))
                throw new Fail(1002, "field 'level' must be an integer");
            if (!p.PendingLevels.Contains(level)) throw new Fail(1003, $"no level envelope for level {level}");
            return (id, level, 0, LevelRewardCents(level));
        }
        if (id == Suspend)
        {
            if (!p.SuspendWaiting)
                throw new Fail(1003, $"no floating envelope now, next in {(int)Math.Ceiling((p.SuspendReadyAt - DateTime.UtcNow).TotalSeconds)} s");
            return (id, p.Level, 0, SuspendRewardCents);
        }
        if (id == NewNumber)
        {
            var n = NeedInt(r, "firstNumber");
            if (!FirstNumberRewardCents.TryGetValue(n, out var cents)) throw new Fail(1003, $"no envelope for number {n}");
            if (p.ClaimedFirstNumbers.Contains(n))
            {
                if (claiming) throw new Fail(1003, $"the envelope for number {n} is already claimed");
                cents = 0; // shown as reward 0: the client makes no popup
            }
            return (id, p.Level, n, cents);
        }
        throw new Fail(1003, $"unknown envelope '{id}'");
    }

    static Dictionary<string, object?> Next(Player p, JsonElement r)
    {
        var e = Envelope(p, r, claiming: false);
        return new()
        {
            ["missionId"] = e.Id, ["missionIdDouble"] = e.Id + DoubleSuffix, ["reward"] = Yuan(e.Cents),
            ["firstNumber"] = e.First, ["level"] = e.Level,
        };
    }

    static Dictionary<string, object?> Submit(Player p, JsonElement r)
    {
        var e = Envelope(p, r, claiming: true); // the request's "reward" is not trusted
        var add = Text(r, "isMultiply") == "true" ? 2 * e.Cents : e.Cents;
        if (e.Id == LevelUp) p.PendingLevels.Remove(e.Level);
        else if (e.Id == Suspend) { p.SuspendReadyAt = DateTime.UtcNow + SuspendWait; p.SuspendAnnounced = false; }
        else p.ClaimedFirstNumbers.Add(e.First);
        p.Cents += add;
        return new()
        {
            ["missionId"] = e.Id, ["addMoneyType"] = 1, ["redEnvelopeAdd"] = Yuan(add),
            ["redEnvelopeCurrent"] = Yuan(p.Cents), ["withdrawDiff"] = Yuan(Math.Max(0, WithdrawThresholdCents - p.Cents)),
            ["rate"] = Rate(p), ["level"] = e.Level, ["firstNumber"] = e.First,
        };
    }

    static (int Type, string Name, string Consume, string Receive) Prop(JsonElement r) =>
        NeedInt(r, "type") is var t && Props.Any(x => x.Type == t) ? Props.First(x => x.Type == t)
            : throw new Fail(1002, "unknown item type");

    static Dictionary<string, object?> PropCheck(Player p, JsonElement r)
    {
        var prop = Prop(r);
        if (Text(r, "missionId") is { Length: > 0 } id && id != prop.Receive)
            throw new Fail(1002, $"mission '{id}' does not get item type {prop.Type}");
        return new() { ["type"] = prop.Type, ["canReceive"] = p.Gets(prop.Type) < PropGetsPerDay };
    }

    static Dictionary<string, object?> PropOps(Player p, JsonElement r)
    {
        var prop = Prop(r);
        var ops = NeedInt(r, "opsType");
        var id = NeedText(r, "missionId");
        if (ops == 1)
        {
            if (id != prop.Receive) throw new Fail(1002, $"mission '{id}' does not get item type {prop.Type}");
            var gets = p.Gets(prop.Type);
            if (gets >= PropGetsPerDay) throw new Fail(1004, "no more items of this kind today");
            p.GetsToday[prop.Type] = gets + 1;
            p.PropCounts[prop.Type]++;
        }
        else if (ops == 2)
        {
            if (id != prop.Consume) throw new Fail(1002, $"mission '{id}' does not use item type {prop.Type}");
            if (p.PropCounts[prop.Type] <= 0) throw new Fail(1005, "no item of this kind left");
            p.PropCounts[prop.Type]--;
        }
        else throw new Fail(1002, "opsType must be 1 (get) or 2 (use)");
        return new() { ["reqMissionId"] = id, ["type"] = prop.Type, ["propConfigList"] = PropList(p) };
    }

    static Dictionary<string, object?> Top(Player p) => new()
    {
        ["rate"] = Rate(p), ["hpIntegral"] = S(p.Score), ["levelIntegral"] = S(LevelIntegral(p.Level)),
    };

    // ---- the blank avatar: a white RGB PNG built from bytes ----

    static byte[] BlankPng(int width, int height)
    {
        var raw = new byte[height * (1 + 3 * width)];
        for (var y = 0; y < height; y++)
            Array.Fill(raw, (byte)0xFF, y * (1 + 3 * width) + 1, 3 * width); // filter byte 0, then white pixels
        var idat = new MemoryStream();
        using (var z = new ZLibStream(idat, CompressionLevel.Optimal, leaveOpen: true)) z.Write(raw);
        var ihdr = new byte[13];
        WriteBigEndian(ihdr, 0, (uint)width);
        WriteBigEndian(ihdr, 4, (uint)height);
        ihdr[8] = 8; ihdr[9] = 2; // 8 bits, RGB; compression, filter, interlace 0
        var png = new MemoryStream();
        png.Write([0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A]);
        Chunk(png, "IHDR", ihdr);
        Chunk(png, "IDAT", idat.ToArray());
        Chunk(png, "IEND", []);
        return png.ToArray();
    }

    static void Chunk(Stream s, string type, byte[] data)
    {
        var b = new byte[12 + data.Length];
        WriteBigEndian(b, 0, (uint)data.Length);
        Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
        data.CopyTo(b, 8);
        WriteBigEndian(b, 8 + data.Length, Crc32(b.AsSpan(4, 4 + data.Length)));
        s.Write(b);
    }

    static void WriteBigEndian(byte[] b, int at, uint v)
    {
        b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
    }

    static uint Crc32(ReadOnlySpan<byte> bytes)
    {
        var crc = 0xFFFFFFFFu;
        foreach (var x in bytes)
        {
            crc ^= x;
            for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
        }
        return ~crc;
    }
}
