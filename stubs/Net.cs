// Stand-in for XNA networking (Microsoft.Xna.Framework.Net: Xbox LIVE and System Link), which
// MonoGame does not serve. Sessions live inside this process: each console's view of a session
// has its own gamer objects, gamers appear (GamerJoined) at the view's next Update, ready flags and
// the session state are shared, and data sent reaches every gamer of the session, local ones too.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }
    public enum NetworkSessionState { Creating, Lobby, Playing, Ended }
    /// <summary>
    /// Every option is delivered the same way in this stub, at once and in order with nothing lost.
    /// XNA guarantees delivery or order only for the Reliable and InOrder options.
    /// </summary>
    public enum SendDataOptions { None, Reliable, InOrder, ReliableInOrder, Chat }

    /// <summary>
    /// Holds no properties in this stub, unlike XNA, whose session properties are integer slots
    /// used to match sessions in Find.
    /// </summary>
    public class NetworkSessionProperties
    {
    }

    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> list) : base(list) { }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
    }

    public class NetworkSessionJoinException : Exception
    {
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }
        public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }

        public void Write(Vector2 value)
        {
            Write(value.X);
            Write(value.Y);
        }

        /// <summary>The packet written so far; the writer is empty again afterwards, as after SendData.</summary>
        internal byte[] TakePacket()
        {
            byte[] packet = ((MemoryStream)BaseStream).ToArray();
            BaseStream.SetLength(0);
            return packet;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        public int Length { get { return (int)BaseStream.Length; } }
        public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }

        public Vector2 ReadVector2()
        {
            return new Vector2(ReadSingle(), ReadSingle());
        }

        internal void Fill(byte[] packet)
        {
            BaseStream.SetLength(0);
            BaseStream.Write(packet, 0, packet.Length);
            BaseStream.Position = 0;
        }
    }

    /// <summary>What every console knows of one gamer of a session.</summary>
    class SessionMember
    {
        public byte Id;
        public SignedInGamer SignedInGamer;
        public bool IsReady;
    }

    public class NetworkGamer : Gamer
    {
        internal readonly SessionMember Member;
        internal readonly NetworkSession Session;

        internal NetworkGamer(SessionMember member, NetworkSession session)
        {
            Member = member;
            Session = session;
            Gamertag = member.SignedInGamer.Gamertag;
        }

        public byte Id { get { return Member.Id; } }
        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        public bool IsHost { get { return Member == Session.Shared.Members[0]; } }
        public bool IsReady
        {
            get { return Member.IsReady; }
            set { Member.IsReady = value; }
        }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        readonly Queue<KeyValuePair<NetworkGamer, byte[]>> inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(SessionMember member, NetworkSession session) : base(member, session) { }

        public SignedInGamer SignedInGamer { get { return Member.SignedInGamer; } }
        public bool IsDataAvailable { get { return inbox.Count > 0; } }

        /// <summary>Sends to every gamer of the session, this one included.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            Session.Shared.Deliver(data.TakePacket(), Id, null);
        }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            Session.Shared.Deliver(data.TakePacket(), Id, recipient.Member);
        }

        /// <summary>A packet and its sender, who stays its sender if they leave before it is read.</summary>
        internal void Receive(NetworkGamer sender, byte[] packet)
        {
            inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, packet));
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = inbox.Dequeue();
            data.Fill(packet.Value);
            sender = packet.Key;
            return packet.Value.Length;
        }
    }

    public class AvailableNetworkSession
    {
        internal AvailableNetworkSession(NetworkSession.SharedSession shared, int maxLocalGamers) { Shared = shared; MaxLocalGamers = maxLocalGamers; }
        internal NetworkSession.SharedSession Shared { get; private set; }
        internal int MaxLocalGamers { get; private set; }
        public string HostGamertag { get { return Shared.Members[0].SignedInGamer.Gamertag; } }
        public int CurrentGamerCount { get { return Shared.Members.Count; } }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> list) : base(list) { }
        public void Dispose() { }
    }

    public class NetworkSession : IDisposable
    {
        /// <summary>The sessions this process knows of.</summary>
        static readonly List<SharedSession> sessions = new List<SharedSession>();

        internal class SharedSession
        {
            public readonly List<SessionMember> Members = new List<SessionMember>();
            public readonly List<NetworkSession> Views = new List<NetworkSession>();
            public NetworkSessionState State = NetworkSessionState.Lobby;
            public int MaxGamers;
            byte nextId;

            /// <summary>In its lobby with a free place: listed by Find, joinable by Join.</summary>
            public bool IsOpen
            {
                get { return State == NetworkSessionState.Lobby && Members.Count < MaxGamers; }
            }

            /// <summary>A console's view joins with up to maxLocalGamers of its signed-in gamers.</summary>
            public void Add(NetworkSession view, int maxLocalGamers)
            {
                Views.Add(view);
                int local = 0;
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    if (local == maxLocalGamers || Members.Count == MaxGamers)
                        break;
                    SessionMember member = new SessionMember { Id = nextId++, SignedInGamer = gamer };
                    Members.Add(member);
                    foreach (NetworkSession other in Views)
                        other.pending.Add(other == view ? new LocalNetworkGamer(member, other) : new NetworkGamer(member, other));
                    local++;
                }
                foreach (SessionMember member in Members)
                    if (!view.pending.Exists(g => g.Member == member))
                        view.pending.Add(new NetworkGamer(member, view));
            }

            public void Deliver(byte[] packet, byte sender, SessionMember recipient)
            {
                foreach (NetworkSession view in Views)
                    foreach (LocalNetworkGamer gamer in view.localGamers)
                        if (recipient == null || gamer.Member == recipient)
                            gamer.Receive(view.FindGamerById(sender), packet);
            }
        }

        internal readonly SharedSession Shared;
        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly List<NetworkGamer> pending = new List<NetworkGamer>();
        bool ended;

        NetworkSession(SharedSession shared, int maxLocalGamers)
        {
            Shared = shared;
            AllGamers = new GamerCollection<NetworkGamer>(allGamers);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);
            shared.Add(this, maxLocalGamers);
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        /// <summary>
        /// AllowHostMigration and AllowJoinInProgress are stored but ignored. A host that disposes
        /// its view always ends the session, and only sessions in the lobby are joinable. XNA
        /// instead migrates the host, or lets gamers join a game in progress, when these are set.
        /// </summary>
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        public NetworkSessionState SessionState { get { return ended ? NetworkSessionState.Ended : Shared.State; } }
        public NetworkGamer Host { get { return FindGamerById(Shared.Members[0].Id); } }
        public bool IsHost { get { return Host != null && Host.IsLocal; } }

        public bool IsEveryoneReady
        {
            get { return allGamers.Count > 0 && allGamers.TrueForAll(g => g.IsReady); }
        }

        /// <summary>
        /// Completes at once and calls the callback before returning, and ignores sessionType and
        /// privateGamerSlots, unlike XNA, which creates the session asynchronously.
        /// </summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            SharedSession shared = new SharedSession { MaxGamers = maxGamers };
            CreateResult result = new CreateResult(new NetworkSession(shared, maxLocalGamers), asyncState);
            sessions.Add(shared);
            if (callback != null)
                callback(result);
            return result;
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return ((CreateResult)result).Session;
        }

        /// <summary>
        /// Lists every open session of this process whatever sessionType and searchProperties say,
        /// unlike XNA, which matches sessions by type and properties.
        /// </summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers,
            NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            foreach (SharedSession shared in sessions)
                if (shared.IsOpen)
                    found.Add(new AvailableNetworkSession(shared, maxLocalGamers));
            return new AvailableNetworkSessionCollection(found);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            SharedSession shared = availableSession.Shared;
            if (!sessions.Contains(shared) || !shared.IsOpen)
                throw new NetworkSessionJoinException();
            return new NetworkSession(shared, availableSession.MaxLocalGamers);
        }

        public NetworkGamer FindGamerById(byte gamerId)
        {
            return allGamers.Find(g => g.Id == gamerId);
        }

        public void StartGame()
        {
            Shared.State = NetworkSessionState.Playing;
        }

        /// <summary>Gamers who joined since the last Update show now; a session whose host left ends.</summary>
        public void Update()
        {
            while (pending.Count > 0)
            {
                NetworkGamer gamer = pending[0];
                pending.RemoveAt(0);
                allGamers.Add(gamer);
                if (gamer is LocalNetworkGamer)
                    localGamers.Add((LocalNetworkGamer)gamer);
                if (GamerJoined != null)
                    GamerJoined(this, new GamerJoinedEventArgs(gamer));
            }
            if (!ended && Shared.State == NetworkSessionState.Ended)
            {
                ended = true;
                if (SessionEnded != null)
                    SessionEnded(this, new NetworkSessionEndedEventArgs());
            }
        }

        public void Dispose()
        {
            if (!Shared.Views.Remove(this))
                return;
            ended = true;
            if (IsHost || Shared.Views.Count == 0)
            {
                Shared.State = NetworkSessionState.Ended;
                sessions.Remove(Shared);
                return;
            }
            // a console that leaves takes its gamers out of the others' views
            foreach (LocalNetworkGamer gamer in localGamers)
            {
                Shared.Members.Remove(gamer.Member);
                foreach (NetworkSession view in Shared.Views)
                {
                    view.allGamers.RemoveAll(g => g.Member == gamer.Member);
                    view.pending.RemoveAll(g => g.Member == gamer.Member);
                }
            }
        }

        class CreateResult : IAsyncResult
        {
            public CreateResult(NetworkSession session, object state) { Session = session; AsyncState = state; }
            public NetworkSession Session { get; private set; }
            public object AsyncState { get; private set; }
            /// <summary>
            /// Gives no wait handle, unlike a standard IAsyncResult. Creation is already complete
            /// when the result exists.
            /// </summary>
            public System.Threading.WaitHandle AsyncWaitHandle { get { return null; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
