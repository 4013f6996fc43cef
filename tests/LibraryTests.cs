/*
 * Exercises the TELRELIN library without the game scene, in three parts. The setting tables are
 * loaded from the XML files under Game/Resources/setting and queried. Protocol messages are
 * round-tripped through Pack and Unpack. TcpEndPoint is driven against a plain TcpListener on
 * loopback. The tables are static, so each table test loads them itself, and tests in the assembly
 * run one at a time through the attribute in GameHarness. The endpoint tests call Think
 * themselves, through Run or directly, while waiting for a result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using TELRELIN.GameData;
using TELRELIN.Network;
using TELRELIN.Network.Protocols.GameClient.GameServer;
using Xunit;

// The TELRELIN library: setting tables and the TCP end point.
public class LibraryTests
{
    static string SettingDir()
    {
        // Walks up from the build output folder to the first ancestor that holds
        // Game/Resources/setting, and throws when no ancestor has it.
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            string p = Path.Combine(d.FullName, "Game", "Resources", "setting");
            if (Directory.Exists(p))
                return p;
        }
        throw new DirectoryNotFoundException("setting");
    }

    // The game's reader over the shipped setting folder (drawcard is the server's, not there).
    static XmlTextReader Reader(string name, List<string> asked = null)
    {
        // The name is recorded before the file is looked up, so the list also shows names that
        // have no file. A missing file gives a null reader.
        if (asked != null)
            asked.Add(name);
        string p = Path.Combine(SettingDir(), name + ".xml");
        return File.Exists(p) ? new XmlTextReader(p) : null;
    }

    static void LoadAll()
    {
        // XML1 is loaded before XML2, which the other table tests repeat.
        _GAMEDATA_.LoadDataFromXML1(n => Reader(n));
        _GAMEDATA_.LoadDataFromXML2(n => Reader(n));
    }

    /// <summary>
    /// Projects any uint-keyed table's records to their ids so that lists can be compared as plain
    /// arrays.
    /// </summary>
    static uint[] Ids<T>(IEnumerable<T> l) where T : _GAMEDATA_<uint, T>, new() => l.Select(x => x.id).ToArray();

    [Fact]
    public void SettingTablesLoadAndAnswerQueries()
    {
        LoadAll();
        // Group 0 holds 1, 2 and 10001, group 10001 holds 11 and 12, and MaxGroup is the highest
        // group id.
        Assert.Equal(new uint[] { 1, 2, 10001 }, Ids(_VESTIGESDATA_.GetDegressDataList(0)));
        Assert.Equal(new uint[] { 11, 12 }, Ids(_VESTIGESDATA_.GetDegressDataList(10001)));
        Assert.NotNull(_GAMEDATA_<uint, _VESTIGESDATA_>.GetData(3));
        Assert.Equal(10001u, _VESTIGESDATA_.MaxGroup);

        Assert.Equal(new uint[] { 101, 102, 103 }, Ids(_POINTDATA_.GetMapData(1)));
        // A map without points yields an empty list, not null.
        Assert.Empty(_POINTDATA_.GetMapData(0));
        _POINTDATA_ p = _GAMEDATA_<uint, _POINTDATA_>.GetData(101);
        Assert.Equal(new uint[] { 5, 6, 1, 2, 3 }, p.uMonster);
        Assert.Equal(new[] { 30, 20, 16, 16, 16 }, p.nProb);
        Assert.Equal(new[] { 10, 30, 30, 30 }, _GAMEDATA_<uint, _POINTDATA_>.GetData(1201).nProb);

        List<_DIALOGDATA_> d = _DIALOGDATA_.Range(1);
        Assert.Equal(new uint[] { 0x10000, 0x10001, 0x10002 }, Ids(d));
        Assert.Equal("Let's go.", d[2].pText);
        Assert.Equal(2, _DIALOGDATA_.Range(2).Count);
        Assert.Equal(new[] { _EFFECTDATA_.Type.AttackerAttack, _EFFECTDATA_.Type.Hit, _EFFECTDATA_.Type.PlaySound },
            _EFFECTDATA_.Range(1).Select(e => e.cType));
        Assert.Equal(7, _EFFECTDATA_.Range(2)[0].nParam[6]);

        Assert.Equal(new[] { "Aria", "Borin", "Aria" }, _SDIALOGDATA_.GetDialog(1).Select(s => s.pCaller));
        Assert.Single(_SDIALOGDATA_.GetDialog(2));

        Assert.Equal(new uint[] { 1, 2 }, _STORYDATA_.GetMainStory(0).Keys);
        Assert.Equal(new uint[] { 5001 }, _STORYDATA_.GetMainStory(1).Keys);
        Assert.Equal(new uint[] { 6001 }, _STORYDATA_.GetAdventurerStory().Keys);
        Assert.Equal(new uint[] { 7001 }, _STORYDATA_.GetConnectStory().Keys);
        Assert.Equal(new uint[] { 101, 102 }, _GAMEDATA_<uint, _STORYDATA_>.GetData(1).uFinterm1);

        Assert.Equal(7, _PRICEDATA_.GetEnergyResume(3));
        Assert.Equal(new[] { 3, 4, 2, 5, 6 }, new[] { _PRICEDATA_.GetFenceExpand(), _PRICEDATA_.GetItemExpand(),
            _PRICEDATA_.GetFriendExpand(), _PRICEDATA_.GetReborn(), _PRICEDATA_.GetAddExplore() });
        Assert.True(_PRICEDATA_.OpenDrawTenGift() && _PRICEDATA_.OpenFirstIAB() && _PRICEDATA_.IsActive());
        Assert.False(_PRICEDATA_.OpenOneIABGift());
        Assert.Equal(new long[] { 30, 500, 10000, 150, 15 }, new long[] { _PRICEDATA_.OneIABPoint(), _PRICEDATA_.GetFirstIABReputation(),
            _PRICEDATA_.GetFirstIABMoney(), _PRICEDATA_.GetActiveRate(), _PRICEDATA_.GetWorldBossPrice() });
        DB_HERO_DATA gift = _PRICEDATA_.GetOneIABHero(7);
        // Shifting the unique id right by 24 gives back the login id 7 passed in, the same layout
        // that HeroTests' AddItem uses.
        Assert.Equal(new long[] { 4, 5, 1000, 7 }, new long[] { gift.heroID, gift.level, gift.exp, gift.uniqID >> 24 });
        Assert.Equal(9u, _PRICEDATA_.GetFirstIABHero(7).heroID);

        _RELATIONDATA_ r = _GAMEDATA_<uint, _RELATIONDATA_>.GetData(2);
        // Relation 2 opens with the team 9, 5, 4, 3 but not with 3 and 4 alone.
        Assert.True(_RELATIONDATA_.IsOpenRelation(r, new List<uint> { 9, 5, 4, 3 }));
        Assert.False(_RELATIONDATA_.IsOpenRelation(r, new List<uint> { 3, 4 }));
        Assert.Equal(new uint[] { 1, 4 }, Ids(_RELATIONDATA_.GetOpenRelation(new List<uint> { 1, 2, 8, 11 })));

        _PECULIARITYDATA_ pec = _GAMEDATA_<uint, _PECULIARITYDATA_>.GetData(2);
        Assert.Equal(new[] { _PECULIARITYDATA_.Rule.Reduce, _PECULIARITYDATA_.Rule.CondHP, (_PECULIARITYDATA_.Rule)0 }, pec.cRule);
        Assert.Equal(new[] { 15, 50, 1 }, new[] { pec.nParam[0, 0], pec.nParam[1, 0], pec.nParam[1, 2] });
        Assert.Equal("Iron Wall", pec.pName);
    }

    [Fact]
    public void DrawCardColumnsBecomeEightRecords()
    {
        List<Hashtable> rows = new List<Hashtable>();
        for (int i = 0; i < 3; i++)
        {
            Hashtable row = new Hashtable();
            for (int c = 0; c < 8; c++)
                row["prob" + c] = (i == 1 && c == 0) ? "0" : (10 * c + i + 1).ToString();
            rows.Add(row);
        }
        _DRAWCARDDATA_.Load(rows);
        Assert.Equal(8, _GAMEDATA_<uint, _DRAWCARDDATA_>.m_datas.Count);
        Assert.Equal(new[] { 1, 3, 0 }, _DRAWCARDDATA_.g_Hero.nProbs);
        Assert.Equal(new[] { 21, 23, 0 }, _DRAWCARDDATA_.g_FreeOneDraw.nProbs);
        Assert.Equal(new[] { 71, 73, 0 }, _DRAWCARDDATA_.g_SpecialTenDraw.nProbs);
        _DRAWCARDDATA_ kept = _DRAWCARDDATA_.g_Hero;
        // Loading null keeps the present records. Loading rows again replaces them and marks the
        // old record invalid.
        _DRAWCARDDATA_.Load(null);
        Assert.Same(kept, _DRAWCARDDATA_.g_Hero);
        _DRAWCARDDATA_.Load(rows);
        Assert.False(kept.m_Valid);
    }

    [Fact]
    public void XML1HoldsEveryScreenTableAndXML2TheRest()
    {
        List<string> one = new List<string>(), two = new List<string>();
        _GAMEDATA_.LoadDataFromXML1(n => Reader(n, one));
        _GAMEDATA_.LoadDataFromXML2(n => Reader(n, two));
        Assert.NotEmpty(two);
        // No table name is asked for by both passes, the screen tables listed below come from
        // XML1, and every XML file in the folder is asked for by one pass.
        Assert.Empty(one.Intersect(two));
        foreach (string t in new[] { "string", "hero", "item", "exp", "attrib", "color", "magic", "vestiges", "point", "dialog", "price", "relation", "peculiarity" })
            Assert.Contains(t, one);
        foreach (string f in Directory.GetFiles(SettingDir(), "*.xml"))
            Assert.Contains(Path.GetFileNameWithoutExtension(f), one.Concat(two));
    }

    [Fact]
    public void ReloadReplacesRecordsAndNullKeepsThem()
    {
        LoadAll();
        _STRINGDATA_ old = _GAMEDATA_<uint, _STRINGDATA_>.GetData(675);
        // A reader of null for every XML2 table leaves those records in place, so effect 1 still
        // has its three entries.
        _GAMEDATA_.LoadDataFromXML2(n => null);
        Assert.Equal(3, _EFFECTDATA_.Range(1).Count);
        LoadAll();
        Assert.False(old.m_Valid);
        // The reload creates a new record with the same text and marks the old one invalid.
        Assert.Equal(old.pString, _GAMEDATA_<uint, _STRINGDATA_>.GetData(675).pString);
        Assert.Single(_STORYDATA_.GetAdventurerStory());
        Assert.Null(_GAMEDATA_<uint, _STRINGDATA_>.GetData(1));
        Assert.Null(_GAMEDATA_<uint, _STRINGDATA_>.GetByIndex(1000));
    }

    [Fact]
    public void HeroRulesFollowTheTables()
    {
        LoadAll();
        DB_HERO_DATA h = DB_HERO_DATA.CreateHero(3, 4, 1);
        // CreateHero(3, 4, 1) fills rank, element, type, skill and exp from the tables. Changing
        // rank from 2 to 3 raises the level limit from 20 to 25.
        Assert.Equal(new long[] { 2, 1, 3, 301, 600 }, new long[] { h.rank, h.element, h.type, h.skill, h.exp });
        Assert.Equal(20, h.GetLevelLimit());
        h.rank = 3;
        Assert.Equal(25, h.GetLevelLimit());
        Assert.Equal(240, h.GetNeedMoney(3));
        Assert.Equal(240, h.GetCombineExp(1));
        Assert.Equal(160, h.GetCombineExp(2));
        _ATTRIBDATA_ a = DB_HERO_DATA.GetAttr(h.HeroData, 5, 2, 1);
        Assert.Equal(new[] { 206, 71, 41 }, new[] { a.nMaxHP, a.nATK, a.nResume });
        Assert.Equal(1, h.MagicData.cLevel);
        Assert.Null(DB_HERO_DATA.CreateHero(999, 1, 1));
        Assert.NotEqual(h.uniqID, DB_HERO_DATA.CreateHero(3, 4, 1).uniqID);
        h.flag = DB_HERO_DATA.FLAG_LOCK;
        Assert.True(h.IsLock() && !h.IsOrganize() && !h.IsExplore());

        _EXPDATA_ e = _EXPDATA_.g_HeroExp;
        // Level thresholds are 0, 100 and 300 for levels 1 to 3, and level 41 answers
        // long.MaxValue. FindLevel gives 299 → 2 and 300 → 3, and stops at 40.
        Assert.Equal(new long[] { 0, 100, 300 }, new[] { e.GetExp(1), e.GetExp(2), e.GetExp(3) });
        Assert.Equal(long.MaxValue, e.GetExp(41));
        Assert.Equal(new byte[] { 1, 2, 3, 40 }, new[] { e.FindLevel(99), e.FindLevel(299), e.FindLevel(300), e.FindLevel(1000000) });

        Assert.Equal("hero001b", _COLORDATA_.Range(1, 2, 3).pSprite);
        Assert.Null(_COLORDATA_.Range(1, 1, 4));
        Assert.Equal("hero001x", _COLORDATA_.Range(1, 1, 6).pSprite);
    }

    [Fact]
    public void ProtocolRoundTripsEveryFieldKind()
    {
        M2C_BattleResult m = new M2C_BattleResult { uPointID = 101, bWin = true, nExp = -5, nMoney = int.MaxValue,
            PointRecord = new DB_POINT_RECORD { point = 101, count = 2 } };
        m.Pack();
        // The first four bytes of the packed data hold the protocol id as a uint.
        Assert.Equal((uint)ProtocolID.M2C_BattleResult, BitConverter.ToUInt32(m.Data, 0));
        M2C_BattleResult b = Assert.IsType<M2C_BattleResult>(ProtocolBase.Unpack(m.Data, m.Data.Length));
        Assert.Equal(new long[] { 101, 1, -5, int.MaxValue, 101, 2 }, new long[] { b.uPointID, b.bWin ? 1 : 0, b.nExp, b.nMoney, b.PointRecord.point, b.PointRecord.count });
        M2C_Heros h = new M2C_Heros { heros = new List<DB_HERO_DATA> { new DB_HERO_DATA { uniqID = long.MinValue, heroID = 3, exp = 77, skill = 301 } } };
        h.Pack();
        DB_HERO_DATA hb = ((M2C_Heros)ProtocolBase.Unpack(h.Data, h.Data.Length)).heros[0];
        Assert.Equal(new long[] { long.MinValue, 3, 77, 301 }, new long[] { hb.uniqID, hb.heroID, hb.exp, hb.skill });
        M2C_Heros none = new M2C_Heros();
        none.Pack();
        Assert.Empty(((M2C_Heros)ProtocolBase.Unpack(none.Data, none.Data.Length)).heros);

        // A null string goes out and comes back as "".
        M2C_DB_MAIL_DATA mail = new M2C_DB_MAIL_DATA { lMailID = 4, pTitle = null, pContent = "hi", cRead = 1 };
        mail.Pack();
        M2C_DB_MAIL_DATA mb = (M2C_DB_MAIL_DATA)ProtocolBase.Unpack(mail.Data, mail.Data.Length);
        Assert.Equal("", mb.pTitle);
        Assert.True(mb.IsRead());
        M2C_BattleResult empty = new M2C_BattleResult();
        empty.Pack();
        Assert.Null(((M2C_BattleResult)ProtocolBase.Unpack(empty.Data, empty.Data.Length)).PointRecord);

        // An unknown id, a length shorter than the id, and data one byte short each unpack to
        // null.
        Assert.Null(ProtocolBase.Unpack(BitConverter.GetBytes(12345u), 4));
        Assert.Null(ProtocolBase.Unpack(m.Data, 3));
        Assert.Null(ProtocolBase.Unpack(m.Data, m.Data.Length - 1));
        C2A_NotifyToken t = new C2A_NotifyToken();
        // Parse drops the angle brackets and spaces around the token's text.
        t.Parse("<0a1b 2c3d>");
        Assert.Equal("0a1b2c3d", t.token);
    }

    [Fact]
    public void EveryMessageClassIsAProtocolIDAndRoundTrips()
    {
        // Every ProtocolBase subclass needs a parameterless constructor for Activator, and its
        // packed id must unpack back to its own type.
        foreach (Type t in typeof(ProtocolBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ProtocolBase))))
        {
            ProtocolBase p = (ProtocolBase)Activator.CreateInstance(t);
            p.Pack();
            Assert.IsType(t, ProtocolBase.Unpack(p.Data, p.Data.Length));
        }
    }

    // ---- TCP end point ----
    static TcpListener Listen(out ushort port)
    {
        // Port 0 lets the system choose a free port, which is then read back from the listener.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        port = (ushort)((IPEndPoint)l.LocalEndpoint).Port;
        return l;
    }

    static bool Run(Func<bool> cond, params TcpEndPoint[] eps)
    {
        // Calls Think on each end point, with a 1 ms sleep, until the condition holds or 3000
        // rounds pass. The condition's last value is returned.
        for (int i = 0; i < 3000 && !cond(); i++)
        {
            foreach (TcpEndPoint ep in eps)
                ep.Think();
            Thread.Sleep(1);
        }
        return cond();
    }

    static TcpEndPoint Connect(ushort port, List<ConnectedResult> results, int timeout = 3000)
    {
        TcpEndPoint c = new TcpEndPoint();
        c.Connected += (s, e) => results.Add(e.result);
        Assert.Equal(NetworkError.Success, c.StartConnect("127.0.0.1", port, timeout));
        // A second StartConnect while the first is pending is refused with InvalidStatus.
        Assert.Equal(NetworkError.InvalidStatus, c.StartConnect("127.0.0.1", port, timeout));
        Assert.True(Run(() => results.Count > 0, c));
        return c;
    }

    static byte[] ReadN(NetworkStream s, int n)
    {
        byte[] b = new byte[n];
        for (int got = 0; got < n; )
            got += s.Read(b, got, n - got);
        return b;
    }

    [Fact]
    public void EndPointsConnectSendPingAndDisconnect()
    {
        TcpListener l = Listen(out ushort port);
        List<ConnectedResult> results = new List<ConnectedResult>();
        TcpEndPoint client = Connect(port, results);
        Assert.Equal(new[] { ConnectedResult.Success }, results);
        // The accepted socket is wrapped with ID 7, which comes back later on the Disconnected
        // sender.
        TcpEndPoint server = new TcpEndPoint(l.AcceptTcpClient(), 7);
        List<ProtocolBase> got = new List<ProtocolBase>();
        server.BinaryReceived += (s, e) => got.Add(ProtocolBase.Unpack(e.binary, e.size));

        Assert.Equal(NetworkError.Success, client.SendProtocol(new C2M_CombineHero { Eater = 5, Foods = new long[] { 8, 9 } }));
        client.SendProtocolAsync(new C2M_MONTHLOGIN());
        // The protocol sent asynchronously arrives after the one sent synchronously.
        Assert.True(Run(() => got.Count == 2, client, server));
        C2M_CombineHero ch = Assert.IsType<C2M_CombineHero>(got[0]);
        Assert.Equal(5, ch.Eater);
        Assert.Equal(new long[] { 8, 9 }, ch.Foods);
        Assert.IsType<C2M_MONTHLOGIN>(got[1]);
        // A Foods array of 9000 entries is refused with Overflow.
        Assert.Equal(NetworkError.Overflow, client.SendProtocol(new C2M_CombineHero { Foods = new long[9000] }));

        List<TcpEndPoint> gone = new List<TcpEndPoint>();
        client.Disconnected += (s, e) => gone.Add(e.remoteEndPoint);
        server.Disconnected += (s, e) => gone.Add(e.remoteEndPoint);
        client.Disconnect();
        // Disconnect raises the client's own Disconnected event, and only the client is pumped.
        Assert.True(Run(() => gone.Count == 1, client));
        Assert.Same(client, gone[0]);
        Assert.False(client.IsConnected);
        // The accepting side notices through its keep-alive: no pong within the time out closes it.
        server.keepAlivePingIntervalTime = 0;
        server.keepAlivePingTimeOutTime = 50;
        Assert.True(Run(() => gone.Count == 2, server));
        Assert.Equal(7ul, ((TcpEndPoint)gone[1]).ID);

        // The closed end point connects again.
        Assert.Equal(NetworkError.Success, client.StartConnect("127.0.0.1", port, 3000));
        // Connected fires again, so results gains a second entry.
        Assert.True(Run(() => results.Count == 2, client));
        Assert.Equal(ConnectedResult.Success, results[1]);
        l.Stop();
    }

    [Fact]
    public void WireIsFramedZlibAndPingGetsPong()
    {
        TcpListener l = Listen(out ushort port);
        TcpEndPoint client = Connect(port, new List<ConnectedResult>());
        NetworkStream raw = l.AcceptTcpClient().GetStream();
        raw.ReadTimeout = 5000;

        C2M_CombineHero p = new C2M_CombineHero { Eater = 1, Foods = new long[] { 2 } };
        client.SendProtocol(p);
        // A frame is a 2-byte length that counts the type byte plus the body, then type byte 0 for
        // data, then the zlib body. That is why length - 1 bytes are read as the body.
        byte[] head = ReadN(raw, 3);
        Assert.Equal(0, head[2]);
        byte[] body = ReadN(raw, BitConverter.ToUInt16(head, 0) - 1);
        Assert.Equal(p.Data, Ionic.Zlib.ZlibStream.UncompressBuffer(body));

        // A received frame comes out decompressed.
        byte[] z = Ionic.Zlib.ZlibStream.CompressBuffer(p.Data);
        // The same framing is written back toward the client.
        raw.Write(BitConverter.GetBytes((ushort)(z.Length + 1)), 0, 2);
        raw.WriteByte(0);
        raw.Write(z, 0, z.Length);
        byte[] seen = null;
        client.BinaryReceived += (s, e) => seen = e.binary.Take(e.size).ToArray();
        Assert.True(Run(() => seen != null, client));
        Assert.Equal(p.Data, seen);

        // Frame {2, 0, 1, 0} is a length of 2, type 1 and one zero byte. The client answers with
        // {2, 0, 2, 0}, type 2.
        raw.Write(new byte[] { 2, 0, 1, 0 }, 0, 4);
        Assert.True(Run(() => raw.DataAvailable, client));
        Assert.Equal(new byte[] { 2, 0, 2, 0 }, ReadN(raw, 4));

        // With an interval of 0, the next Think sends a ping at once, and SendPong writes the type
        // 2 frame.
        client.keepAlivePingIntervalTime = 0;
        client.Think();
        Assert.Equal(new byte[] { 2, 0, 1, 0 }, ReadN(raw, 4));
        client.SendPong();
        Assert.Equal(new byte[] { 2, 0, 2, 0 }, ReadN(raw, 4));
        l.Stop();
    }

    [Fact]
    public void ClosedPortEndsInTimeOutAfterTheTimeGiven()
    {
        TcpListener l = Listen(out ushort port);
        l.Stop();
        List<ConnectedResult> results = new List<ConnectedResult>();
        Stopwatch w = Stopwatch.StartNew();
        TcpEndPoint c = Connect(port, results, 300);
        // The closed port ends in TimeOut after the 300 ms given, inside a 300 to 2500 ms window,
        // and leaves the socket status at SOCKET_NULL.
        Assert.Equal(new[] { ConnectedResult.TimeOut }, results);
        Assert.InRange(w.ElapsedMilliseconds, 300, 2500);
        Assert.Equal(TcpEndPointBase.SOCKSETSTATE.SOCKET_NULL, c.SocketStatus);

        // Refused tries are retried on the same end point until the port listens.
        results.Clear();
        TcpEndPoint r = new TcpEndPoint();
        r.Connected += (s, e) => results.Add(e.result);
        r.StartConnect("127.0.0.1", port, 3000);
        // Run keeps pumping the pending try until 500 ms on the stopwatch, which was not restarted
        // after the first connect. Only then does a listener open on the same port.
        Run(() => w.ElapsedMilliseconds > 500, r);
        l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Assert.True(Run(() => results.Count > 0, r));
        Assert.Equal(new[] { ConnectedResult.Success }, results);
        l.Stop();

        // A try that stays pending (the listener's queue is full) ends at the time given too.
        l = new TcpListener(IPAddress.Loopback, 0);
        // A backlog of 1 and three ConnectAsync calls fill the queue. Once two of them are
        // connected, the new try stays pending until its 300 ms runs out.
        l.Start(1);
        port = (ushort)((IPEndPoint)l.LocalEndpoint).Port;
        List<TcpClient> queued = new List<TcpClient>();
        for (int i = 0; i < 3; i++)
        {
            queued.Add(new TcpClient());
            queued[i].ConnectAsync(IPAddress.Loopback, port);
        }
        Assert.True(SpinWait.SpinUntil(() => queued.Count(x => x.Connected) >= 2, 2000));
        results.Clear();
        w.Restart();
        c = Connect(port, results, 300);
        Assert.Equal(new[] { ConnectedResult.TimeOut }, results);
        Assert.InRange(w.ElapsedMilliseconds, 300, 2500);
        l.Stop();
    }
}
