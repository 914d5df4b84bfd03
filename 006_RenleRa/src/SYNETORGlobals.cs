/*
 * Keeps all client-side state for an online poker session as statics on one persistent Unity
 * component: the signed-in player, the selected tournament, table, poker table, rounds,
 * organizations, and the other players seen at them. Each Set/Update method swaps a SYNETORProxy.
 * It queues an unsubscribe for the old ID and a subscribe for the new one through
 * SYNETORMessageQueue. Server pushes come in through PushDelegate and PushPatchDelegate, are
 * turned into objects with the help of two hash-keyed caches, and are queued under a lock. Update
 * then drains them into the proxy whose ID matches, while also pinging to estimate the server
 * clock offset. The rest is getters over the pushed objects, PlayerPrefs settings, alert sounds,
 * chat-line parsing and skin downloads. Login, CreateUser or ResetPassword must run first, because
 * they create the component whose instance delegates the other methods hand out.
 */
using System;
using Lanlavel.Base;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using SYNETOR.Cards2;
using SYNETOR.Cards2.Poker;
using SYNETOR.Online2;
using SYNETOR.Online2.Interfaces;
using SYNETOR.Online2.PokerEnums;
using SYNETOR.Online2.PokerInterfaces;
using SYNETOR.Online2.DTO;
using SYNETOR.Client2.Poker;
using SYNETOR.Online2.RPCTypes;
using Lanlavel.Net;
using Lanlavel.Base.Errors;
using Lanlavel.Performance;
using UnityEngine.UI;

public class SYNETORGlobals : MonoBehaviour
{
    /// <summary>
    /// Callback shapes for the iterator-style methods below. They push values out one at a time, so
    /// the caller builds its own display from them.
    /// </summary>
    public delegate void PotDelegate(HandType handType, int amount);
    public delegate void PotCardDelegate(int cardID);
    public delegate void PotWinnerDelegate(string winnerName);
    public delegate void RiverDelegate(int index, bool isFlipped, int cardID);
    public delegate void WinLossDelegate(bool won, bool lost);
    public delegate void ChangedRoundStateDelegate();
    public delegate void ProcessBlindDelegate(TimeSpan timeSpan, int smallBlind, int bigBlind, int ante);
    public delegate void ProcessRegisteredPlayerDelegate(string smallAvatarName, Color smallAvatarColor, string playerName);
    public delegate void ProcessRankingPlayerDelegate(string avatarName, Color avatarColor, int ranking, string playerName, int chips);
    public delegate void ConfigurationDelegate(float stackSlideServerTime, float potSlideServerTime, float playTimeout);
    public delegate void ErrorDelegate();

    private static bool UsingServer = false;
    /// <summary>
    /// Combined flag read by most getters. SetSpectatorModeForTournament and
    /// SetSpectatorModeForVsMode derive it from the two narrower flags declared after it.
    /// </summary>
    private static bool SpectatorMode = false;
    private static bool TournamentSpectatorMode = false;
    private static bool TableSpectatorMode = false;
    /// <summary>
    /// Round state seen by the previous CheckIfRoundStateChanged call. It starts at None, so the
    /// first call that sees any other state fires the callback.
    /// </summary>
    private static RoundPokerState LastRoundState = RoundPokerState.None;
    /// <summary>
    /// Each proxy pairs an instance ID with the object last stored into it by ProcessPushEvent. A
    /// null field means nothing is selected of that kind. The Set and Update methods below are the
    /// only places they are replaced.
    /// </summary>
    private static SYNETORProxy<IPlayer> Player;
    private static SYNETORProxy<IPokerTournament> Tournament;
    private static SYNETORProxy<ITournamentTable> SpectatorTable;
    private static SYNETORProxy<ITable> Table;
    private static SYNETORProxy<IPokerTable> PokerTable;
    /// <summary>
    /// UpdateCurrentRound shifts CurrentRound into LastRound when the table moves to a new round.
    /// The finished round's pots, river and players therefore stay readable until the new round's
    /// first push lands.
    /// </summary>
    private static SYNETORProxy<IRoundTexasHoldem> CurrentRound;
    private static SYNETORProxy<IRoundTexasHoldem> LastRound;
    /// <summary>
    /// Other players met in tournament registrations or in non-tournament round player lists, each
    /// subscribed once so GetUsername and the avatar getters can resolve them. Only ClearConnection
    /// empties it.
    /// </summary>
    private static IDictionary<InstanceID<IPlayer>, SYNETORProxy<IPlayer>> SubscribedPlayers = new Dictionary<InstanceID<IPlayer>, SYNETORProxy<IPlayer>>();
    /// <summary>
    /// Filled lazily by GetServer. An empty value means no resource has been read yet.
    /// </summary>
    private static string ServerURL = string.Empty;
    private static bool LostConnection = false;
    /// <summary>
    /// Local sit-out choice shown by GetSitOut for the seconds left in cachedSitOutTime. SetSitOut
    /// sets the value and Update counts the time down to zero.
    /// </summary>
    private static bool cachedSitOut = false;
    private static float cachedSitOutTime = 0.0f;

    private static AudioSource sfxAudioSource;

    private static AudioClip Alert;
    /// <summary>
    /// Alerts keeps the listed order for cycling, and AlertMap maps the same "internal:"-prefixed
    /// names to clips. Both stay null until LoadAssets runs.
    /// </summary>
    private static Dictionary<string, AudioClip> AlertMap = null;
    private static List<string> Alerts = null;
    private static bool AssetsLoaded = false;
    private static string AlertName = string.Empty;

    /// <summary>
    /// Last constructed instance. Static methods use it to hand out instance delegates and to start
    /// coroutines, so it must be set before any of them runs.
    /// </summary>
    private static SYNETORGlobals self;
    internal Cleaner cleaner;

    /// <summary>
    /// Setting self in the constructor means it is valid as soon as AddComponent returns, which
    /// Login relies on in the very next statements.
    /// </summary>
    public SYNETORGlobals()
    {
        self = this;
        cleaner = new Cleaner();
    }

    /// <summary>
    /// Constant false, so every log line and every PrintServerState body guarded by it is skipped.
    /// </summary>
    public static bool Debugging
    {
        get { return false; }
    }

    /// <summary>
    /// On resume with pinging active, the pong time is reset so the time spent paused does not
    /// count as silence. Without the reset, Update would switch to the 5-second ping interval right
    /// after every long pause.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus && pingServer)
        {
            lastPongDateTime = DateTime.UtcNow;
        }
    }

    public void Start()
    {
        // Keeps the component, and with it the audio source and the queue-draining Update, alive
        // across scene loads.
        GameObject.DontDestroyOnLoad(gameObject);
        sfxAudioSource = gameObject.AddComponent<AudioSource>();
        // A spatialBlend of 0 makes the source fully 2D, so alerts play at the same volume
        // wherever the listener is.
        sfxAudioSource.minDistance = 400.0f;
        sfxAudioSource.spatialBlend = 0.0f;
    }

    public void OnDestroy()
    {
        // Releases what the Cleaner created in the constructor holds when the component is
        // destroyed.
        cleaner.Dispose();
    }

    public static bool IsUsingServer()
    {
        return UsingServer;
    }

    public static void SetUsingServer(bool val)
    {
        UsingServer = val;
    }

    public static bool IsSpectatorMode()
    {
        return SpectatorMode;
    }

    public static void SetSpectatorMode(bool val)
    {
        SpectatorMode = val;
    }

    public static void SetSpectatorModeForTournament()
    {
        // Spectator mode for tournaments needs both the spectator request and a spectator table
        // whose first push has arrived. Until that push, this leaves SpectatorMode false.
        SpectatorMode = IsTournamentSpectatorMode() && HasSpectatorTable();
    }

    public static void SetSpectatorModeForVsMode()
    {
        SpectatorMode = IsTableSpectatorMode();
    }

    public static bool IsTournamentSpectatorMode()
    {
        return TournamentSpectatorMode;
    }

    public static void SetTournamentSpectatorMode(bool val)
    {
        TournamentSpectatorMode = val;
    }

    public static bool IsTableSpectatorMode()
    {
        return TableSpectatorMode;
    }

    public static void SetTableSpectatorMode(bool val)
    {
        TableSpectatorMode = val;
    }

    public static void PrintServerState()
    {
        // Expects a poker table, a round and a player to exist. It only runs when Debugging
        // returns true.
        if (Debugging)
            Debug.Log("Server time: " + GetServerTime() + " Poker Table ID: " + PokerTable.GetInstanceID().ID + " Round ID: " + GetCurrentRound().GetInstanceID().ID + " Round State: " + GetCurrentRoundState() + " User ID: " + Player.GetInstanceID().ID);
    }

    /// <summary>
    /// Reads the "ServerOverride" text resource first and falls back to "Server", caching whichever
    /// is found. If neither exists, ServerURL stays empty and the next call tries again.
    /// </summary>
    public static string GetServer()
    {
        if (ServerURL == string.Empty)
        {
            TextAsset server = (TextAsset)Resources.Load("ServerOverride", typeof(TextAsset));
            if (server != null)
            {
                ServerURL = server.text;
                return ServerURL;
            }

            server = (TextAsset)Resources.Load("Server", typeof(TextAsset));
            if (server != null)
            {
                ServerURL = server.text;
            }
        }
        return ServerURL;
    }

    private static TextAsset serverTextAsset = null;
    private static bool isLiveServer = false;
    /// <summary>
    /// Compares the "Server" resource text with "ServerLive" once and caches the answer. Both
    /// resources must exist. The auto-join, auto-tournament, auto-play and device-ID getters all
    /// return defaults when it is true.
    /// </summary>
    public static bool IsLiveServer
    {
        get
        {
            if (serverTextAsset == null)
            {
                serverTextAsset = Resources.Load<TextAsset>("Server");
                isLiveServer = serverTextAsset.text.Equals(Resources.Load<TextAsset>("ServerLive").text);
            }

            return isLiveServer;
        }
        // Empty setter, so the cached answer can only come from the getter's first call.
        private set { }
    }

    /// <summary>
    /// serverDelta is local UTC minus server time, averaged over up to the last five pong samples
    /// in pingTicks. lastPingTime starts at 60, so the first Update after pinging begins pings at
    /// once, since 60 is at least 15.
    /// </summary>
    private static bool serverDeltaSet = false;
    private static System.TimeSpan serverDelta = new System.TimeSpan();
    private static Queue<long> pingTicks = new Queue<long>();
    private static bool pingServer = false;
    private static float lastPingTime = 60.0f;
    private static DateTime lastPongDateTime = new DateTime();

    /// <summary>
    /// Subtracts the estimated offset from the local clock. For example, a local clock 3 seconds
    /// ahead gives a delta of +3 s, and this returns local time minus 3 s.
    /// </summary>
    public static DateTime GetServerTime()
    {
        return DateTime.UtcNow - serverDelta;
    }
    /// <summary>
    /// Drops every proxy and subscription record without sending unsubscribe messages, and resets
    /// the ping state so the next login measures a fresh delta. It also empties the pending push
    /// queue under its lock, so nothing from the old session is applied afterwards.
    /// lastTournamentName, the caches and imageMap are left as they are.
    /// </summary>
    public static void ClearConnection()
    {
        UsingServer = false;
        pingServer = false;
        serverDeltaSet = false;
        Player = null;
        Organization = null;
        TemplateOrg = null;
        Tournament = null;
        SpectatorTable = null;
        Table = null;
        PokerTable = null;
        CurrentRound = null;
        LastRound = null;
        SubscribedPlayers.Clear();
        lastPingTime = 60.0f;
        lastPongDateTime = new DateTime();
        SYNETORMessageQueue.ClearConnection();
        using (new Lock(pushUpdateQueueLock))
        {
            pushUpdateQueue.Clear();
        }
    }

    public static bool CheckLostConnection()
    {
        return SYNETORMessageQueue.CheckLostConnection();
    }

    public static bool GetLostConnection()
    {
        return LostConnection;
    }

    public static void SetLostConnection(bool val)
    {
        LostConnection = val;
    }

    /// <summary>
    /// A deserialized push waiting for Update to apply it. IsPatch only changes the log wording.
    /// </summary>
    struct PushUpdate
    {
        public string ObjectID;
        public object Object;
        public string TypeName;
        public bool IsPatch;
    };

    private static Queue<PushUpdate> pushUpdateQueue = new Queue<PushUpdate>();
    private static object pushUpdateQueueLock = new object();
    private static object hashJsonCacheLock = new object();
    /// <summary>
    /// hashJsonCache maps the hash of each full push's JSON to that JSON, so a later patch can name
    /// its base by hash. hashObjectCache maps a hash to the deserialized object, so identical JSON
    /// is not parsed twice. Each cache has its own lock object.
    /// </summary>
    private static MRUCache<string, string> hashJsonCache = new MRUCache<string, string>();
    private static object hashObjectCacheLock = new object();
    private static MRUCache<string, object> hashObjectCache = new MRUCache<string, object>();
    /// <summary>
    /// Skin textures keyed by image checksum. DownloadSkin fills it and GetTexture reads it, and
    /// nothing removes entries.
    /// </summary>
    private static Dictionary<string, Texture2D> imageMap = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Set for the whole run of the ApplySkins coroutine, so a second ApplySkins call during a
    /// download is ignored.
    /// </summary>
    private static bool applyingSkins = false;

    /// <summary>
    /// Creates the Globals object if none exists; the constructor then sets self. It passes self's
    /// push handlers to the message queue, so every push for this session runs through PushDelegate
    /// and PushPatchDelegate.
    /// </summary>
    public static void Login(string username, string password, Action<InstanceID<IPlayer>, IError> callback)
    {
        SYNETORGlobals globals = FindObjectOfType<SYNETORGlobals>();
        if (globals == null)
        {
            GameObject go = new GameObject("Globals");
            go.AddComponent<SYNETORGlobals>();
        }

        Debug.Log("Initializing");
        string server = GetServer();
        Debug.Log("ServerURL: " + ServerURL);
        SYNETORMessageQueue.Login(server, username, password, new UnityLogger(), callback, self.PushDelegate, self.PushPatchDelegate);
    }

    /// <summary>
    /// Same bootstrap as Login, for account creation. The push handlers are registered here too.
    /// </summary>
    public static void CreateUser(string username, string password, PlayerContactInfoDTO contactInfo, Action<InstanceID<IPlayer>, IError> callback)
    {
        SYNETORGlobals globals = FindObjectOfType<SYNETORGlobals>();
        if (globals == null)
        {
            GameObject go = new GameObject("Globals");
            go.AddComponent<SYNETORGlobals>();
        }

        string server = GetServer();
        SYNETORMessageQueue.CreateUser(server, username, password, contactInfo, new UnityLogger(), callback, self.PushDelegate, self.PushPatchDelegate);
    }

    /// <summary>
    /// Same bootstrap as Login, so a password reset also works before any login.
    /// </summary>
    public static void ResetPassword(string username, Action<bool, IError> callback)
    {
        SYNETORGlobals globals = FindObjectOfType<SYNETORGlobals>();
        if (globals == null)
        {
            GameObject go = new GameObject("Globals");
            go.AddComponent<SYNETORGlobals>();
        }

        string server = GetServer();
        SYNETORMessageQueue.ResetPassword(server, username, new UnityLogger(), callback, self.PushDelegate, self.PushPatchDelegate);
    }

    public static void ChangePassword(string password, Action<bool, IError> changePasswordDelegate)
    {
        // The server call takes the password as UTF-8 bytes, not as a string.
        var passwordBytes = Encoding.UTF8.GetBytes(password);
        // Needs a current player, because Player is dereferenced directly.
        SYNETORMessageQueue.AddToOutbox(Player.Call(p => p.ChangePassword(passwordBytes), changePasswordDelegate));
    }

    public static string GetPlayerFirstName()
    {
        return Player.GetCached(p => p.FirstName);
    }

    public static string GetPlayerLastName()
    {
        return Player.GetCached(p => p.LastName);
    }

    public static string GetPlayerPhoneNumber()
    {
        return Player.GetCached(p => p.PhoneNumber);
    }

    public static string GetPlayerEmail()
    {
        return Player.GetCached(p => p.Email);
    }

    public static void EditUser(PlayerContactInfoDTO contactInfo, Action<bool, IError> editUserDelegate)
    {
        // The four contact fields go as one SetContactInfo call, so they are updated together.
        SYNETORMessageQueue.AddToOutbox(Player.Call(p => p.SetContactInfo(contactInfo.FirstName, contactInfo.LastName, contactInfo.PhoneNumber, contactInfo.Email), editUserDelegate));
    }

    public static IList<InstanceID<IOrganization>> GetFavoriteOrganizations()
    {
        return Player.GetCached(p => p.FavoriteOrganizations);
    }

    public static void AddFavoriteOrganization(InstanceID<IOrganization> organization, Action<bool, IError> faveDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(Player.Call(p => p.AddFavoriteOrganization(organization), faveDelegate));
    }

    public static void RemoveFavoriteOrganization(InstanceID<IOrganization> organization, Action<bool, IError> faveDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(Player.Call(p => p.RemoveFavoriteOrganization(organization), faveDelegate));
    }

    public static void Logout()
    {
        ClearConnection();
    }

    /// <summary>
    /// Swap pattern shared by every setter of this kind. The same ID returns early with no
    /// messages. A different ID sends an unsubscribe for the old proxy, then a subscribe for a new
    /// one. Null only unsubscribes. The new proxy has no object until its first push, so HasPlayer
    /// stays false until then.
    /// </summary>
    public static void SetCurrentPlayer(InstanceID<IPlayer> playerID)
    {
        if (Player != null)
        {
            if (playerID != null)
                if (Player.GetInstanceID().ID.Equals(playerID.ID))
                    return;

            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(Player.GetInstanceID().ID, typeof(IPlayer)), self.UnsubscribeDelegate));
        }

        if (playerID == null)
            Player = null;
        else
            Player = new SYNETORProxy<IPlayer>(playerID);

        if (Player != null)
        {
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(Player.GetInstanceID().ID, typeof(IPlayer)), self.SubscribeDelegate));
        }
    }

    public static void SetTournament(InstanceID<ITournament> tournamentID)
    {
        if (Tournament != null)
        {
            if (tournamentID != null)
                if (Tournament.GetInstanceID().ID.Equals(tournamentID.ID))
                    return;

            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(Tournament.GetInstanceID().ID, typeof(IPokerTournament)), self.UnsubscribeDelegate));
        }

        if (tournamentID == null)
            Tournament = null;
        else
        {
            // The tournament is watched as an IPokerTournament under the given ITournament's ID
            // and alias. The alias is also kept in lastTournamentName, which ClearConnection does
            // not reset.
            Tournament = new SYNETORProxy<IPokerTournament>(tournamentID.ID, tournamentID.Alias);
            lastTournamentName = tournamentID.Alias;
        }

        if (Tournament != null)
        {
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(Tournament.GetInstanceID().ID, typeof(IPokerTournament)), self.SubscribeDelegate));
        }
    }

    public static bool HasTournament()
    {
        // True only after a push has filled the proxy. Most tournament getters below read the
        // proxy without checking, so callers test this first.
        return Tournament != null && Tournament.HasCachedObject();
    }

    private static TournamentStatus GetTournamentStatus()
    {
        return Tournament.GetCached(t => t.Status);
    }

    private static bool GetTournamentVisibilityPublic()
    {
        return Tournament.GetCached(t => t.IsVisibilityPublic);
    }

    private static bool GetTournamentCanAnyoneSpectate()
    {
        return Tournament.GetCached(t => t.CanAnyoneSpectate);
    }

    /// <summary>
    /// Status must be Waiting, Pause, Registering or Live. A public tournament that is Registering
    /// is open to anyone. Otherwise the player must be a tournament spectator or already
    /// registered. Example: a public Live tournament with an unregistered, non-spectating player
    /// returns false.
    /// </summary>
    public static bool IsTournamentJoinable()
    {
        TournamentStatus status = GetTournamentStatus();
        if ((status != TournamentStatus.Waiting) &&
            (status != TournamentStatus.Pause) &&
            (status != TournamentStatus.Registering) &&
            (status != TournamentStatus.Live))
        {
            return false;
        }

        if (!GetTournamentVisibilityPublic() || status != TournamentStatus.Registering)
        {
            if (!TournamentSpectatorMode)
            {
                if (!GetTournamentRegistrations().ContainsKey(Player.GetInstanceID()))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public static bool IsTournamentFinished()
    {
        TournamentStatus status = GetTournamentStatus();
        // Cancelled and Finished both count as over.
        return status == TournamentStatus.Cancelled || status == TournamentStatus.Finished;
    }

    /// <summary>
    /// With no player, it returns without calling the delegate at all. Otherwise it asks for the
    /// organization's tournaments when requested and an organization is set, and for the
    /// auto-joinable list in every other case. Both requests pass the spectator flag.
    /// </summary>
    public static void GetJoinableTournaments(bool useOrganization, Action<IList<InstanceID<ITournament>>, IError> getJoinableTournamentsDelegate)
    {
        if (Player == null)
            return;

        if (useOrganization && Organization != null)
        {
            InstanceID<IOrganization> organizationID = Organization.GetInstanceID();
            SYNETORMessageQueue.AddToOutbox(Player.Call(p => p.GetJoinableTournaments(organizationID, TournamentSpectatorMode), getJoinableTournamentsDelegate));
        }
        else
            SYNETORMessageQueue.AddToOutbox(Player.Call(p => p.GetAutoJoinableTournaments(TournamentSpectatorMode), getJoinableTournamentsDelegate));
    }

    private static InstanceID<ITable> GetSpectatorTableTable()
    {
        return SpectatorTable.GetCached(s => s.Table);
    }

    private static IList<InstanceID<ITournamentTable>> GetTournamentTables()
    {
        return Tournament.GetCached(t => t.Tables);
    }

    /// <summary>
    /// Watchable means the spectator table's push names an underlying table and the tournament
    /// still lists this spectator table. SpectatorTable must be set whenever a tournament is
    /// cached, since it is dereferenced directly.
    /// </summary>
    public static bool IsTournamentTableWatchable()
    {
        if (!HasTournament())
            return false;

        if (GetSpectatorTableTable() == null || !GetTournamentTables().Contains(SpectatorTable.GetInstanceID()))
        {
            return false;
        }

        return true;
    }

    public static IList<InstanceID<ITournamentTable>> GetWatchableTournamentTables()
    {
        // Returns an empty list rather than null, both without a tournament and when ActiveTables
        // is null.
        if (!HasTournament())
            return new List<InstanceID<ITournamentTable>>();

        IList<InstanceID<ITournamentTable>> tables = Tournament.GetCached(t => t.ActiveTables);
        return tables == null ? new List<InstanceID<ITournamentTable>>() : tables;
    }

    public static int GetTournamentTableCount()
    {
        if (!HasTournament())
            return 0;

        IList<InstanceID<ITournamentTable>> tables = Tournament.GetCached(t => t.ActiveTables);
        return tables == null ? 0 : tables.Count;
    }

    /// <summary>
    /// Exactly one of the two delegates is used. Unregistered players send Join, and registered
    /// players only refresh their key through UpdateKey.
    /// </summary>
    public static void JoinTournament(Action<bool, IError> joinTournamentDelegate, Action<bool, IError> updateKeyDelegate)
    {
        if (!GetTournamentRegistrations().ContainsKey(Player.GetInstanceID()))
        {
            SYNETORMessageQueue.AddToOutbox(Tournament.Call(t => t.Join(), joinTournamentDelegate));
        }
        else
        {
            UpdateKey(updateKeyDelegate);
        }
    }

    public static void UpdateKey(Action<bool, IError> updateKeyDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(Tournament.Call(t => t.UpdateKey(), updateKeyDelegate));
    }

    /// <summary>
    /// Calls the delegate exactly once: (true, false) for a Won registration, (false, true) for
    /// Lost, and (false, false) for spectators, unregistered players, a missing tournament or any
    /// other status.
    /// </summary>
    public static void CheckWinLoss(WinLossDelegate winLossDelegate)
    {
        if (!IsSpectatorMode() && HasTournament() && GetTournamentRegistrations() != null && Player != null)
        {
            if (GetTournamentRegistrations().ContainsKey(Player.GetInstanceID()))
            {
                var status = GetTournamentRegistrations()[Player.GetInstanceID()].Status;
                if (status == TournamentPlayerStatus.Won)
                {
                    winLossDelegate(true, false);
                    return;
                }
                else if (status == TournamentPlayerStatus.Lost)
                {
                    winLossDelegate(false, true);
                    return;
                }
            }
        }
        winLossDelegate(false, false);		// For tournaments it doesn't matter who won or lost as the registration has ended, just the game results
    }

    public static void GetTournamentBlinds(ProcessBlindDelegate processBlindDelegate)
    {
        IDictionary<TimeSpan, Blind> blinds = GetTournamentBlinds();
        // Keys are copied and sorted ascending, so the callbacks run in schedule order whatever
        // the dictionary's order. For example, keys 20 min, 0 and 10 min are reported as 0, 10
        // min, 20 min.
        List<TimeSpan> timeSpans = new List<TimeSpan>(blinds.Keys);
        timeSpans.Sort();

        foreach (TimeSpan timeSpan in timeSpans)
        {
            Blind blind = blinds[timeSpan];
            processBlindDelegate(timeSpan, blind.SmallBlind, blind.BigBlind, blind.Ante);
        }
    }

    public static int GetTotalRegisteredPlayers()
    {
        IDictionary<InstanceID<IPlayer>, PokerTournamentRegistration> registrations = GetTournamentRegistrations();
        if (registrations != null)
        {
            return registrations.Count;
        }
        return 0;
    }

    /// <summary>
    /// Runs in the registration dictionary's key order. Names come from GetUsername, so a player
    /// whose push has not arrived yet is reported with an empty name.
    /// </summary>
    public static void GetRegisteredPlayers(ProcessRegisteredPlayerDelegate processRegisteredPlayerDelegate)
    {
        IDictionary<InstanceID<IPlayer>, PokerTournamentRegistration> registrations = GetTournamentRegistrations();
        if (registrations != null)
        {
            foreach (var registration in registrations.Keys)
            {
                string avatarName = AvatarManager.GetSafeAvatarName(registration);
                Color avatarColor = AvatarManager.ConvertToColor(AvatarManager.GetSafeAvatarColor(registration));
                processRegisteredPlayerDelegate(avatarName, avatarColor, GetUsername(registration));
            }
        }
    }

    private static IList<InstanceID<IPlayer>> GetTournamentLeaderboard()
    {
        return Tournament.GetCached(t => t.Leaderboard);
    }

    public static bool HasLeaderboard()
    {
        if (!HasTournament())
            return false;

        IList<InstanceID<IPlayer>> leaderboard = GetTournamentLeaderboard();
        return (leaderboard != null && leaderboard.Count > 0);
    }

    /// <summary>
    /// Reports players in leaderboard order, with ranking and chips taken from their registrations.
    /// Every leaderboard player is expected to have an entry in Registrations, because it is
    /// indexed directly.
    /// </summary>
    public static void GetLeaderboard(ProcessRankingPlayerDelegate processRankingPlayerDelegate)
    {
        IList<InstanceID<IPlayer>> leaderboard = GetTournamentLeaderboard();
        IDictionary<InstanceID<IPlayer>, PokerTournamentRegistration> registrations = GetTournamentRegistrations();

        if (leaderboard != null)
        {
            foreach (InstanceID<IPlayer> player in leaderboard)
            {
                string avatarName = AvatarManager.GetSafeAvatarName(player);
                Color avatarColor = AvatarManager.ConvertToColor(AvatarManager.GetSafeAvatarColor(player));
                PokerTournamentRegistration r = registrations[player];
                processRankingPlayerDelegate(avatarName, avatarColor, r.Ranking, GetUsername(player), r.Chips);
            }
        }
    }

    public static TournamentEventHolder GetTournamentLastEvent()
    {
        return Tournament.GetCached(t => t.LastEvent);
    }

    /// <summary>
    /// Besides swapping the table subscription, a change of table also unsubscribes and clears the
    /// poker table and both rounds, since they belonged to the old table. UpdatePokerTable and
    /// UpdateCurrentRound rebuild them.
    /// </summary>
    public static void SetTable(InstanceID<ITable> tableID)
    {
        if (Table != null)
        {
            if (tableID != null)
                if (Table.GetInstanceID().ID.Equals(tableID.ID))
                    return;

            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(Table.GetInstanceID().ID, typeof(ITable)), self.UnsubscribeDelegate));
            if (PokerTable != null)
            {
                SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(PokerTable.GetInstanceID().ID, typeof(IPokerTable)), self.UnsubscribeDelegate));
                PokerTable = null;
            }
            if (CurrentRound != null)
            {
                SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(CurrentRound.GetInstanceID().ID, typeof(IRoundTexasHoldem)), self.UnsubscribeDelegate));
                CurrentRound = null;
            }
            if (LastRound != null)
            {
                SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(LastRound.GetInstanceID().ID, typeof(IRoundTexasHoldem)), self.UnsubscribeDelegate));
                LastRound = null;
            }
        }

        if (tableID == null)
            Table = null;
        else
            Table = new SYNETORProxy<ITable>(tableID);

        if (Table != null)
        {
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(Table.GetInstanceID().ID, typeof(ITable)), self.SubscribeDelegate));
        }
    }

    public static string GetTableName()
    {
        return Table.GetInstanceID().Alias;
    }

    public static bool GetPokerTablePaused()
    {
        return PokerTable.GetCached(t => t.IsPaused);
    }

    /// <summary>
    /// Chooses the table to show. Outside a tournament it is the selected Table. In spectator mode
    /// it is the spectator table's underlying table. Otherwise it is the player's registration
    /// CurrentTable, or null when the player is unregistered or Waiting, the state
    /// IsTournamentRedistributing reports.
    /// </summary>
    private static InstanceID<ITable> GetTable()
    {
        if (Tournament == null)
        {
            if (Table == null)
            {
                return null;
            }
            return Table.GetInstanceID();
        }
        else
        {
            if (SpectatorMode)
            {
                if (SpectatorTable != null)
                {
                    return GetSpectatorTableTable();
                }
                return null;
            }

            IDictionary<InstanceID<IPlayer>, PokerTournamentRegistration> registrations = GetTournamentRegistrations();
            if (Player == null || registrations == null || !registrations.ContainsKey(Player.GetInstanceID()))
            {
                return null;
            }

            if (registrations[Player.GetInstanceID()].Status == TournamentPlayerStatus.Waiting)
            {
                return null;
            }
            return registrations[Player.GetInstanceID()].CurrentTable;
        }
    }

    /// <summary>
    /// Follows GetTable. The same ID returns early, so repeated calls send nothing. A change
    /// unsubscribes the old poker table and both rounds, then subscribes an IPokerTable proxy built
    /// from the ITable ID and alias.
    /// </summary>
    public static void UpdatePokerTable()
    {
        InstanceID<ITable> tableID = GetTable();
        if (PokerTable != null)
        {
            if (tableID != null)
                if (PokerTable.GetInstanceID().ID.Equals(tableID.ID))
                    return;

            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(PokerTable.GetInstanceID().ID, typeof(IPokerTable)), self.UnsubscribeDelegate));
            if (CurrentRound != null)
            {
                SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(CurrentRound.GetInstanceID().ID, typeof(IRoundTexasHoldem)), self.UnsubscribeDelegate));
                CurrentRound = null;
            }
            if (LastRound != null)
            {
                SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(LastRound.GetInstanceID().ID, typeof(IRoundTexasHoldem)), self.UnsubscribeDelegate));
                LastRound = null;
            }
        }

        if (tableID == null)
            PokerTable = null;
        else
            PokerTable = new SYNETORProxy<IPokerTable>(tableID.ID, tableID.Alias);

        if (PokerTable != null)
        {
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(PokerTable.GetInstanceID().ID, typeof(IPokerTable)), self.SubscribeDelegate));
        }
    }

    /// <summary>
    /// Prefers CurrentRound once it has been pushed, and otherwise falls back to LastRound unless
    /// currentRoundOnly is set. A newly started round therefore shows the previous round until its
    /// data arrives. Returns null when neither has data, and many callers dereference the result
    /// directly.
    /// </summary>
    private static SYNETORProxy<IRoundTexasHoldem> GetCurrentRound(bool currentRoundOnly = false)
    {
        if (CurrentRound != null && CurrentRound.HasCachedObject())
            return CurrentRound;

        if (!currentRoundOnly && (LastRound != null && LastRound.HasCachedObject()))
            return LastRound;

        return null;
    }

    /// <summary>
    /// Reads the round ID from the poker table's push. The same round returns early. Otherwise
    /// LastRound is unsubscribed, CurrentRound becomes LastRound and keeps its subscription, and
    /// the new ID gets a fresh subscription. When the table has no round, one call moves the
    /// current round into LastRound and a second call drops it.
    /// </summary>
    public static void UpdateCurrentRound()
    {
        InstanceID<IRound> roundID = null;
        if (PokerTable != null)
            roundID = PokerTable.GetCached(t => t.CurrentRound);

        if (CurrentRound != null)
        {
            if (roundID != null)
                if (CurrentRound.GetInstanceID().ID.Equals(roundID.ID))
                    return;
        }

        if (LastRound != null)
        {
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(LastRound.GetInstanceID().ID, typeof(IRoundTexasHoldem)), self.UnsubscribeDelegate));
        }

        LastRound = CurrentRound;

        if (roundID == null)
            CurrentRound = null;
        else
            CurrentRound = new SYNETORProxy<IRoundTexasHoldem>(roundID.ID, roundID.Alias);

        if (CurrentRound != null)
        {
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(CurrentRound.GetInstanceID().ID, typeof(IRoundTexasHoldem)), self.SubscribeDelegate));
        }
    }

    public static bool HasPokerTable()
    {
        return PokerTable != null && PokerTable.HasCachedObject();
    }

    public static bool HasPokerTableRound()
    {
        if (HasCurrentRound())
            return true;

        // Also true when the poker table already names a round whose own push has not arrived.
        return HasPokerTable() && PokerTable.GetCached(t => t.CurrentRound) != null;
    }

    private static bool GetPokerTableCompleted()
    {
        return PokerTable.GetCached(t => t.Completed);
    }

    public static bool IsPokerTableCompleted()
    {
        return HasPokerTable() && GetPokerTableCompleted();
    }

    public static string GetPokerTableName()
    {
        return PokerTable.GetInstanceID().Alias;
    }

    private static RoundPokerState GetRoundPokerState()
    {
        return GetCurrentRound().GetCached(r => r.PokerState);
    }

    private static PokerTableConfiguration GetPokerTableConfiguration()
    {
        return PokerTable.GetCached(t => t.Configuration);
    }

    /// <summary>
    /// Peeking needs a round that has left the None state and a configuration whose SmallestChip is
    /// above 0. A round must exist, because GetRoundPokerState dereferences it.
    /// </summary>
    public static bool IsSafeToPeekAtCards()
    {
        PokerTableConfiguration config = GetPokerTableConfiguration();
        return GetRoundPokerState() != RoundPokerState.None && config != null && config.SmallestChip > 0;
    }

    /// <summary>
    /// Converts the TimeSpans to float seconds; for example, a 1.5 s TurnTransitionTime becomes
    /// 1.5f. Play timeout is reported as 0 when the table has none. The delegate is not called at
    /// all while no configuration has arrived.
    /// </summary>
    public static void GetPokerTableConfiguration(ConfigurationDelegate configurationDelegate)
    {
        PokerTableConfiguration config = GetPokerTableConfiguration();
        if (config != null)
        {
            float stackSlideTime = (float)config.TurnTransitionTime.TotalSeconds;
            float potSlideTime = (float)config.RoundTransitionTime.TotalSeconds;
            float playTimeout = 0.0f;
            if (config.HasPlayTimeout)
            {
                playTimeout = (float)config.PlayTimeout.TotalSeconds;
            }
            configurationDelegate(stackSlideTime, potSlideTime, playTimeout);
        }
    }

    public static int GetPokerTableBigBlind()
    {
        return PokerTable.GetCached(t => t.BigBlind);
    }

    private static IDictionary<InstanceID<IPlayer>, PokerTablePlayer> GetPokerTablePlayers()
    {
        return PokerTable.GetCached(t => t.Players);
    }

    /// <summary>
    /// Returns -1 rather than 0 while the player map is missing, so an unknown table can be told
    /// apart from an empty one.
    /// </summary>
    public static int GetPokerTableTotalPlayers()
    {
        IDictionary<InstanceID<IPlayer>, PokerTablePlayer> players = GetPokerTablePlayers();
        if (players == null)
            return -1;

        return players.Keys.Count;
    }

    public static string GetTournamentName()
    {
        return Tournament == null ? string.Empty : Tournament.GetInstanceID().Alias;
    }

    public static DateTime GetTournamentStartTime()
    {
        return Tournament.GetCached(t => t.StartTime);
    }

    public static int GetTournamentRegisterTimeInMinutes()
    {
        // The cast drops partial minutes: 90.5 minutes becomes 90.
        return (int)Tournament.GetCached(t => t.RegisterTime).TotalMinutes;
    }

    public static TimeSpan GetTournamentTime()
    {
        return Tournament.GetCached(t => t.TournamentTime);
    }

    public static string GetTournamentLocation()
    {
        return Tournament.GetCached(t => t.Location);
    }

    public static string GetTournamentWelcomeMessage()
    {
        return Tournament.GetCached(t => t.WelcomeMessage);
    }

    private static IDictionary<TimeSpan, Blind> GetTournamentBlinds()
    {
        return Tournament.GetCached(t => t.Blinds);
    }

    public static TimeSpan GetTournamentLastBlindRaise()
    {
        return Tournament.GetCached(t => t.LastBlindRaise);
    }

    public static TimeSpan GetTournamentNextBlindRaise()
    {
        return Tournament.GetCached(t => t.NextBlindRaise);
    }

    public static int GetTournamentCurrentSmallBlind()
    {
        // Current blinds are looked up by the LastBlindRaise key, and the Next* getters use
        // NextBlindRaise. Either key must be present in the Blinds dictionary.
        return GetTournamentBlinds()[GetTournamentLastBlindRaise()].SmallBlind;
    }

    public static int GetTournamentCurrentBigBlind()
    {
        return GetTournamentBlinds()[GetTournamentLastBlindRaise()].BigBlind;
    }

    public static int GetTournamentCurrentAnte()
    {
        return GetTournamentBlinds()[GetTournamentLastBlindRaise()].Ante;
    }

    public static int GetTournamentNextSmallBlind()
    {
        return GetTournamentBlinds()[GetTournamentNextBlindRaise()].SmallBlind;
    }

    public static int GetTournamentNextBigBlind()
    {
        return GetTournamentBlinds()[GetTournamentNextBlindRaise()].BigBlind;
    }

    public static int GetTournamentNextAnte()
    {
        return GetTournamentBlinds()[GetTournamentNextBlindRaise()].Ante;
    }

    public static bool GetTournamentAnte()
    {
        return Tournament.GetCached(t => t.Ante);
    }

    public static bool GetTournamentAutoBreak()
    {
        return Tournament.GetCached(t => t.AutoBreak);
    }

    public static bool GetTournamentAutoResume()
    {
        return Tournament.GetCached(t => t.AutoResume);
    }

    public static TimeSpan GetTournamentAutoBreakDuration()
    {
        return Tournament.GetCached(t => t.AutoBreakDuration);
    }

    public static TimeSpan GetTournamentNextBreak()
    {
        // Time left until the next break, using the estimated server clock. It turns negative once
        // that moment has passed.
        return Tournament.GetCached(t => t.AutoBreakNext) - GetServerTime();
    }

    public static int GetTournamentMaxStack()
    {
        return Tournament.GetCached(t => t.MaxStack);
    }

    public static int GetTournamentMinStack()
    {
        return Tournament.GetCached(t => t.MinStack);
    }

    public static int GetTournamentMinStackRank()
    {
        return Tournament.GetCached(t => t.MinStackRank);
    }

    public static int GetTournamentAverageChips()
    {
        return Tournament.GetCached(t => t.AverageChips);
    }

    public static int GetTournamentForfeitedChips()
    {
        return Tournament.GetCached(t => t.ForfeitedChips);
    }

    private static IDictionary<InstanceID<IPlayer>, PokerTournamentRegistration> GetTournamentRegistrations()
    {
        return Tournament.GetCached(t => t.Registrations);
    }

    public static bool IsSelfRegistered()
    {
        return GetTournamentRegistrations().ContainsKey(Player.GetInstanceID());
    }

    public static int GetTournamentSelfRank()
    {
        // Spectators get rank 0. Everyone else must be registered, because the registration is
        // indexed directly.
        if (!IsSpectatorMode())
        {
            return GetTournamentRegistrations()[Player.GetInstanceID()].Ranking;
        }
        return 0;
    }

    public static bool IsTournamentRedistributing()
    {

        IDictionary<InstanceID<IPlayer>, PokerTournamentRegistration> registrations = GetTournamentRegistrations();
        // Registered with Waiting status, the same case in which GetTable returns null and no
        // table is shown.
        return (registrations != null && Player != null && registrations.ContainsKey(Player.GetInstanceID()) && registrations[Player.GetInstanceID()].Status == TournamentPlayerStatus.Waiting);
    }

    public static bool IsTournamentRegistering()
    {
        return GetTournamentStatus() == TournamentStatus.Registering;
    }

    public static bool IsTournamentWaiting()
    {
        return GetTournamentStatus() == TournamentStatus.Live;
    }

    public static bool IsTournamentPaused()
    {
        return GetTournamentStatus() == TournamentStatus.Pause;
    }

    public static bool IsTournamentCancelled()
    {
        return GetTournamentStatus() == TournamentStatus.Cancelled;
    }

    public static bool HasPlayerID()
    {
        return Player != null;
    }

    public static bool HasPlayer()
    {
        // HasPlayerID only checks that a player is selected. This also requires that its push has
        // arrived, which the username and avatar getters depend on.
        return (Player != null && Player.HasCachedObject());
    }

    public static string GetPlayerAlias()
    {
        return Player != null ? Player.GetInstanceID().Alias : string.Empty;
    }

    public static string GetPlayerName()
    {
        return HasPlayer() ? Player.GetCached(p => p.Username) : string.Empty;
    }

    public static bool IsMyself(InstanceID<IPlayer> player)
    {
        return player == Player.GetInstanceID();
    }

    public static bool IsMyself(string playerName)
    {
        // Compares by username, and returns false until the player's own push has arrived.
        return HasPlayer() && playerName.Equals(Player.GetCached(p => p.Username));
    }

    public static string GetAvatar()
    {
        if (HasPlayer() == false)
            return string.Empty;

        return Player.GetCached(p => p.Avatar);
    }

    public static string GetAvatarColor()
    {
        if (HasPlayer() == false)
            return string.Empty;

        return Player.GetCached(p => p.AvatarColor);
    }

    /// <summary>
    /// Two separate property sets share one delegate, so it can be called once per property.
    /// </summary>
    public static void SetAvatar(string avatarName, string avatarColorName, Action<IError> genericSetDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(Player.SetProperty(p => p.Avatar, avatarName, genericSetDelegate));
        SYNETORMessageQueue.AddToOutbox(Player.SetProperty(p => p.AvatarColor, avatarColorName, genericSetDelegate));
    }

    public static void TournamentChat(string message, Action<bool, IError> genericCallDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(Tournament.Call(t => t.Chat(message), genericCallDelegate));
    }

    public static void RoundChat(string message, Action<bool, IError> genericCallDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(GetCurrentRound().Call(r => r.Chat(message), genericCallDelegate));
    }

    public static void Fold(Action<bool, IError> foldDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(GetCurrentRound().Call(r => r.Fold(), foldDelegate));
    }

    public static void Bet(int betAmount, Action<bool, IError> betDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(GetCurrentRound().Call(r => r.Bet(betAmount), betDelegate));
    }

    public static bool GetSitOut()
    {
        // For the first 5 seconds after SetSitOut, the locally chosen value wins over the pushed
        // one.
        if (cachedSitOutTime > 0.0f)
        {
            return cachedSitOut;
        }

        return Player.GetCached(p => p.SitOut);
    }

    public static void SetSitOut(bool sitOut, Action<IError> genericSetDelegate)
    {
        cachedSitOut = sitOut;
        // Opens the 5-second window that Update counts down.
        cachedSitOutTime = 5.0f;
        SYNETORMessageQueue.AddToOutbox(Player.SetProperty(p => p.SitOut, sitOut, genericSetDelegate));
    }

    /// <summary>
    /// Called when the user presses the button to peek at their hole cards
    /// </summary>
    public static void PeekCards(Action<PlayingCard[], IError> callback)
    {
        SYNETORMessageQueue.AddToOutbox(GetCurrentRound().Call(r => r.PeekCards(), callback));
    }

    /// <summary>
    /// Called when the user presses the button to flip their cards.
    /// </summary>
    public static void FlipCards(Action<bool, IError> callback)
    {
        SYNETORMessageQueue.AddToOutbox(GetCurrentRound().Call(r => r.FlipCards(), callback));
    }

    /// <summary>
    /// Stored in PlayerPrefs, so the count persists between sessions until ResetConfirmationCount.
    /// </summary>
    public static int GetConfirmationCount()
    {
        return PlayerPrefs.GetInt("ConfirmationCount", 0);
    }

    public static void IncrementConfirmationCount()
    {
        PlayerPrefs.SetInt("ConfirmationCount", GetConfirmationCount() + 1);
    }

    public static void ResetConfirmationCount()
    {
        PlayerPrefs.SetInt("ConfirmationCount", 0);
    }

    public static bool GetAutoHideCardsEnabled()
    {
        // These toggles default to 1, so they count as enabled until the user turns them off. The
        // auto-login and auto-play ones below default to 0.
        return PlayerPrefs.GetInt("AutoHideCardsEnabled", 1) == 1;
    }

    public static void SetAutoHideCardsEnabled(bool enabled)
    {
        PlayerPrefs.SetInt("AutoHideCardsEnabled", enabled ? 1 : 0);
    }

    public static bool GetConfirmationsEnabled()
    {
        return PlayerPrefs.GetInt("ConfirmationsEnabled", 1) == 1;
    }

    public static void SetConfirmationsEnabled(bool enabled)
    {
        PlayerPrefs.SetInt("ConfirmationsEnabled", enabled ? 1 : 0);
    }

    public static bool GetShowCardsEnabled()
    {
        return PlayerPrefs.GetInt("ShowCardsEnabled", 1) == 1;
    }

    public static void SetShowCardsEnabled(bool enabled)
    {
        PlayerPrefs.SetInt("ShowCardsEnabled", enabled ? 1 : 0);
    }

    public static bool GetAutoLogin()
    {
        return PlayerPrefs.GetInt("AutoLoginEnabled", 0) == 1;
    }

    public static void SetAutoLogin(bool enabled)
    {
        PlayerPrefs.SetInt("AutoLoginEnabled", enabled ? 1 : 0);
    }

    public static bool GetAutoJoin()
    {
        // A live server ignores the stored preference and always reports false.
        if (IsLiveServer)
            return false;

        return PlayerPrefs.GetInt("AutoJoinEnabled", 0) == 1;
    }

    public static void SetAutoJoin(bool enabled)
    {
        PlayerPrefs.SetInt("AutoJoinEnabled", enabled ? 1 : 0);
    }

    public static string GetAutoTournament()
    {
        if (IsLiveServer)
            return string.Empty;

        return PlayerPrefs.GetString("AutoTournament", string.Empty);
    }

    public static void SetAutoTournament(string tournamentName)
    {
        PlayerPrefs.SetString("AutoTournament", tournamentName);
    }

    // The remembered password is kept encrypted with the user's key (a value saved in plain text
    // before is still read).
    public static string GetPassword()
    {
        string stored = PlayerPrefs.GetString("Password", string.Empty);
        try
        {
            return Encoding.UTF8.GetString(System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(stored), null, System.Security.Cryptography.DataProtectionScope.CurrentUser));
        }
        catch (Exception)
        {
            return stored;
        }
    }

    public static void SetPassword(string val)
    {
        // A null or empty password is stored as an empty string instead of being encrypted.
        PlayerPrefs.SetString("Password", string.IsNullOrEmpty(val) ? string.Empty : Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(Encoding.UTF8.GetBytes(val), null, System.Security.Cryptography.DataProtectionScope.CurrentUser)));
    }

    public static bool GetRememberPassword()
    {
        return PlayerPrefs.GetInt("RememberPassword", 0) == 1;
    }

    public static void SetRememberPassword(bool val)
    {
        PlayerPrefs.SetInt("RememberPassword", val ? 1 : 0);

        // Turning off remembering also erases any stored password.
        if (!val)
        {
            SetPassword(string.Empty);
        }
    }

    public static bool GetAutoPlay()
    {
        if (IsLiveServer)
            return false;

        return PlayerPrefs.GetInt("AutoPlayEnabled", 0) == 1;
    }

    public static void SetAutoPlay(bool enabled)
    {
        PlayerPrefs.SetInt("AutoPlayEnabled", enabled ? 1 : 0);
    }

    public static int GetAutoPlayDelay()
    {
        if (IsLiveServer)
            return 0;

        return PlayerPrefs.GetInt("AutoPlayDelay", 0);
    }

    public static void SetAutoPlayDelay(int autoPlayDelay)
    {
        PlayerPrefs.SetInt("AutoPlayDelay", autoPlayDelay);
    }

    public static string GetDeviceID()
    {
        if (IsLiveServer)
        {
            return string.Empty;
        }

        return PlayerPrefs.GetString("DeviceID", string.Empty);
    }

    public static void SetDeviceID(string deviceID)
    {
        PlayerPrefs.SetString("DeviceID", deviceID);
    }

    public static void LoadAssets()
    {
        // The flag is set before loading, so only the first call does any work.
        if (AssetsLoaded == false)
        {
            AssetsLoaded = true;
        }
        else
        {
            return;
        }

        Alerts = new List<string>();
        AlertMap = new Dictionary<string, AudioClip>();

        var asset = (TextAsset)Resources.Load("Interfaces/Skins/Alerts/alertlist", typeof(TextAsset));
        // Splitting on both CR and LF while dropping empty entries accepts either line ending and
        // skips blank lines.
        var lines = asset.text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            // Each line is a file name. The ".ogg" part is stripped to get the resource name, and
            // the key adds an "internal:" prefix; for example, "chime.ogg" loads "chime" under
            // "internal:chime".
            string alertName = line.Replace(".ogg", string.Empty);
            AudioClip clip = Resources.Load("Interfaces/Skins/Alerts/" + alertName, typeof(AudioClip)) as AudioClip;
            Alerts.Add("internal:" + alertName);
            // Names must be unique, because Dictionary.Add throws on a repeated key.
            AlertMap.Add("internal:" + alertName, clip);
        }

        // Uses the saved PokerAlert, or the first listed alert when none is saved. The list must
        // have at least one line, and a saved name must be one of the listed alerts.
        Alert = AlertMap[PlayerPrefs.GetString("PokerAlert", Alerts[0])];

        AvatarManager.LoadAssets();
    }

    /// <summary>
    /// Only acts when no preference is saved: it stores the first alert and selects it. Otherwise
    /// it just records the saved name, leaving the clip LoadAssets picked. LoadAssets must have run
    /// first.
    /// </summary>
    public static void UpdateAlert()
    {
        AlertName = PlayerPrefs.GetString("PokerAlert", string.Empty);
        if (AlertName == string.Empty)
        {
            AlertName = Alerts[0];
            PlayerPrefs.SetString("PokerAlert", AlertName);
            Alert = AlertMap[AlertName];
        }
    }

    public static void DecrementAlert()
    {
        // An unknown current name selects index 0. Otherwise it steps back with wraparound; with
        // three alerts, index 0 goes to 2.
        int i = Alerts.IndexOf(AlertName);
        if (i == -1)
            i = 0;
        else
        {
            --i;
            if (i < 0)
                i = Alerts.Count - 1;
        }

        AlertName = Alerts[i];
        PlayerPrefs.SetString("PokerAlert", AlertName);
        Alert = AlertMap[AlertName];
    }

    public static void IncrementAlert()
    {
        // An unknown current name selects index 0. Otherwise it steps forward and wraps from the
        // last index to 0.
        int i = Alerts.IndexOf(AlertName);
        if (i == -1)
            i = 0;
        else
        {
            ++i;
            if (i >= Alerts.Count)
                i = 0;
        }

        AlertName = Alerts[i];
        PlayerPrefs.SetString("PokerAlert", AlertName);
        Alert = AlertMap[AlertName];
    }

    public static AudioClip GetAlert()
    {
        return Alert;
    }

    public static void PlayAlert()
    {
        // Volume is read again before every play. sfxAudioSource only exists once Start has run.
        sfxAudioSource.volume = PosPrefsManager.GetFullSFXVolume();
        sfxAudioSource.clip = Alert;
        sfxAudioSource.Play();
    }

    public static bool HasSpectatorTableID()
    {
        return SpectatorTable != null;
    }

    public static bool HasSpectatorTable()
    {
        return SpectatorTable != null && SpectatorTable.HasCachedObject();
    }

    public static bool IsSpectatorTableClosed()
    {
        return SpectatorTable.GetCached(t => t.Closed);
    }

    public static InstanceID<ITournamentTable> GetSpectatorTableID()
    {
        return SpectatorTable == null ? null : SpectatorTable.GetInstanceID();
    }

    public static string GetSpectatorTableName()
    {
        return SpectatorTable == null ? string.Empty : SpectatorTable.GetInstanceID().Alias;
    }

    /// <summary>
    /// Same swap pattern as SetCurrentPlayer, subscribing the spectator table as an
    /// ITournamentTable.
    /// </summary>
    public static void SetSpectatorTable(InstanceID<ITournamentTable> tournamentTableID)
    {
        if (SpectatorTable != null)
        {
            if (tournamentTableID != null)
                if (SpectatorTable.GetInstanceID().ID.Equals(tournamentTableID.ID))
                    return;

            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(SpectatorTable.GetInstanceID().ID, typeof(ITournamentTable)), self.UnsubscribeDelegate));
        }

        if (tournamentTableID == null)
            SpectatorTable = null;
        else
            SpectatorTable = new SYNETORProxy<ITournamentTable>(tournamentTableID);

        if (SpectatorTable != null)
        {
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(SpectatorTable.GetInstanceID().ID, typeof(ITournamentTable)), self.SubscribeDelegate));
        }
    }

    private static IList<string> GetTournamentChat()
    {
        return Tournament.GetCached(t => t.TournamentChat);
    }

    /// <summary>
    /// Appends only entries past chatMessages.Count, so the caller keeps one list across calls and
    /// gets back the number added. Each entry has CSV key/value pairs, then ",Text,", then free
    /// text that becomes LineID unsplit. For example, "Username,u1,Text,hi, all" gives columns
    /// [Username, u1] and LineID "hi, all".
    /// </summary>
    public static int UpdateTournamentChat(List<DealerMessage> chatMessages)
    {
        int updateCount = 0;

        IList<string> chat = GetTournamentChat();
        if (chat != null)
        {
            while (chatMessages.Count < chat.Count)
            {
                DealerMessage dealerMessage = new DealerMessage();

                string input = chat[chatMessages.Count];
                // Every entry must contain ",Text,", because a -1 index would make the Substring
                // call throw.
                int nameIndex = input.IndexOf(",Text,");

                List<string> columns = PosGuiLayers.CSVSplit(input.Substring(0, nameIndex));
                nameIndex += ",Text,".Length;
                int outputLength = input.Length - nameIndex;
                // An entry ending at ",Text," leaves LineID unset.
                if (outputLength > 0)
                    dealerMessage.LineID = input.Substring(nameIndex, outputLength);

                // Columns are read in key/value pairs. Time holds UTC ticks and is shown as local
                // HH:mm:ss. Username sets the sender. Any other key becomes a "{Key}" placeholder
                // in WordMap.
                for (int i = 0; i < columns.Count; i += 2)
                {
                    if (columns[i].Equals("Time"))
                    {
                        DateTime dt = new DateTime(long.Parse(columns[i + 1]), DateTimeKind.Utc);
                        dt = dt.ToLocalTime();
                        dealerMessage.TimeStamp = dt.ToString("HH:mm:ss");
                    }
                    else if (columns[i].Equals("Username"))
                    {
                        dealerMessage.Username = columns[i + 1];
                    }
                    else
                    {
                        dealerMessage.WordMap.Add("{" + columns[i] + "}", columns[i + 1]);
                    }
                }

                chatMessages.Add(dealerMessage);

                ++updateCount;
            }
        }
        return updateCount;
    }

    private static IList<string> GetServerChat()
    {
        return GetCurrentRound().GetCached(r => r.ServerChat);
    }

    /// <summary>
    /// Server chat entries are all CSV pairs. Action becomes LineID "DealerChat_" plus its value,
    /// which is translated with translatorPrefix and defaults to the LineID itself, and then every
    /// placeholder is substituted. For example, Action=Fold and Username=u1 look up the prefix plus
    /// "DealerChat_Fold" and put u1 in place of {Username}. Returns whether anything was added.
    /// </summary>
    public static bool UpdateServerChat(List<DealerMessage> dealerMessages, string translatorPrefix)
    {
        bool updated = false;
        IList<string> chat = GetServerChat();
        if (chat != null)
        {
            while (dealerMessages.Count < chat.Count)
            {
                string input = chat[dealerMessages.Count];
                List<string> columns = PosGuiLayers.CSVSplit(input);

                DealerMessage dealerMessage = new DealerMessage();
                for (int i = 0; i < columns.Count; i += 2)
                {
                    if (columns[i].Equals("Action"))
                    {
                        dealerMessage.LineID = "DealerChat_" + columns[i + 1];
                    }
                    else if (columns[i].Equals("Time"))
                    {
                        DateTime dt = new DateTime(long.Parse(columns[i + 1]), DateTimeKind.Utc);
                        dt = dt.ToLocalTime();
                        dealerMessage.TimeStamp = dt.ToString("HH:mm:ss");
                    }
                    else if (columns[i].Equals("UserIndex"))
                    {
                        dealerMessage.UserIndex = int.Parse(columns[i + 1]);
                    }
                    else
                    {
                        dealerMessage.WordMap.Add("{" + columns[i] + "}", columns[i + 1]);
                        // Username is also kept as a placeholder, so translated lines can include
                        // it.
                        if (columns[i].Equals("Username"))
                        {
                            dealerMessage.Username = columns[i + 1];
                        }
                    }
                }

                dealerMessage.TranslatedLine = PosTranslator.GetValue(translatorPrefix + dealerMessage.LineID, dealerMessage.LineID);
                foreach (string key in dealerMessage.WordMap.Keys)
                {
                    string value = dealerMessage.WordMap[key];
                    // Hand type values are translated as well, through their own "GUI_GameScreen_"
                    // keys.
                    if (key == "{HandType}")
                    {
                        value = PosTranslator.GetValue("GUI_GameScreen_" + value);
                    }
                    dealerMessage.TranslatedLine = dealerMessage.TranslatedLine.Replace(key, value);
                }

                dealerMessages.Add(dealerMessage);

                updated = true;
            }
        }
        return updated;
    }

    private static IList<string> GetPlayerChat()
    {
        return GetCurrentRound().GetCached(r => r.PlayerChat);
    }

    /// <summary>
    /// Same entry format as tournament chat, plus a UserIndex column for the sender's seat.
    /// </summary>
    public static int UpdatePlayerChat(List<DealerMessage> playerMessages)
    {
        int updateCount = 0;

        IList<string> chat = GetPlayerChat();
        if (chat != null)
        {
            while (playerMessages.Count < chat.Count)
            {
                DealerMessage dealerMessage = new DealerMessage();

                string input = chat[playerMessages.Count];
                int nameIndex = input.IndexOf(",Text,");

                List<string> columns = PosGuiLayers.CSVSplit(input.Substring(0, nameIndex));
                nameIndex += ",Text,".Length;
                int outputLength = input.Length - nameIndex;
                if (outputLength > 0)
                    dealerMessage.LineID = input.Substring(nameIndex, outputLength);

                for (int i = 0; i < columns.Count; i += 2)
                {
                    if (columns[i].Equals("Time"))
                    {
                        DateTime dt = new DateTime(long.Parse(columns[i + 1]), DateTimeKind.Utc);
                        dt = dt.ToLocalTime();
                        dealerMessage.TimeStamp = dt.ToString("HH:mm:ss");
                    }
                    else if (columns[i].Equals("UserIndex"))
                    {
                        dealerMessage.UserIndex = int.Parse(columns[i + 1]);
                    }
                    else if (columns[i].Equals("Username"))
                    {
                        dealerMessage.Username = columns[i + 1];
                    }
                    else
                    {
                        dealerMessage.WordMap.Add("{" + columns[i] + "}", columns[i + 1]);
                    }
                }

                playerMessages.Add(dealerMessage);

                ++updateCount;
            }
        }
        return updateCount;
    }

    public static bool IsPlayerInList(List<InstanceID<IPlayer>> playerList)
    {
        return playerList.Contains(Player.GetInstanceID());
    }

    public static bool HasCurrentRound(bool currentRoundOnly = false)
    {
        // GetCurrentRound only returns proxies that already have data, so this amounts to checking
        // that some round is available.
        return GetCurrentRound(currentRoundOnly) != null && GetCurrentRound(currentRoundOnly).HasCachedObject();
    }

    public static bool IsPlayerInRound(bool currentRoundOnly = false)
    {
        // False without any round, since GetCurrentRoundPlayers then returns an empty map.
        return GetCurrentRoundPlayers(currentRoundOnly).ContainsKey(Player.GetInstanceID());
    }

    public static bool IsPlayerFolded()
    {
        // These per-player getters index the round's players by the player's own ID, so they need
        // IsPlayerInRound to be true.
        return GetCurrentRoundPlayers()[Player.GetInstanceID()].Status == RoundPokerPlayerStatus.Folded;
    }

    public static bool IsPlayerBetting()
    {
        return GetCurrentRoundPlayers()[Player.GetInstanceID()].Status == RoundPokerPlayerStatus.Betting;
    }

    public static int GetPlayerIndex()
    {
        return GetCurrentRoundPlayers()[Player.GetInstanceID()].Index;
    }

    private static InstanceID<IPlayer> GetCurrentRoundCurrentPlayer()
    {
        return GetCurrentRound().GetCached(r => r.CurrentPlayer);
    }

    public static int GetCurrentPlayerIndex()
    {
        // Needs the round to name a current player; see GetCurrentRoundHasCurrentPlayer.
        return GetCurrentRoundPlayers()[GetCurrentRoundCurrentPlayer()].Index;
    }

    public static int GetPlayerBets()
    {
        return GetCurrentRoundPlayers()[Player.GetInstanceID()].Bets;
    }

    public static int GetPlayerTurnBets()
    {
        return GetCurrentRoundPlayers()[Player.GetInstanceID()].TurnBets;
    }

    public static int GetPlayerChips()
    {
        return GetCurrentRoundPlayers()[Player.GetInstanceID()].Chips;
    }

    private static InstanceID<IPlayer> GetCurrentRoundDealer()
    {
        return GetCurrentRound().GetCached(r => r.Dealer);
    }

    public static bool IsDealer(RoundTexasHoldemPlayer player)
    {
        InstanceID<IPlayer> dealerID = GetCurrentRoundDealer();
        IDictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> players = GetCurrentRoundPlayers();
        // Matches by seat Index rather than by ID, so any RoundTexasHoldemPlayer value for the
        // dealer's seat counts.
        return (dealerID != null && players.ContainsKey(dealerID) && players[dealerID].Index == player.Index);
    }

    private static RoundPokerState GetCurrentRoundState()
    {
        return GetCurrentRound().GetCached(r => r.PokerState);
    }

    public static bool IsCurrentRoundNewTurn()
    {
        return HasCurrentRound() && GetCurrentRoundState() == RoundPokerState.NewTurn;
    }

    public static bool IsCurrentRoundFinalized()
    {
        return HasCurrentRound() && GetCurrentRoundState() == RoundPokerState.Finalized;
    }

    public static bool IsCurrentRoundBetting()
    {
        return HasCurrentRound() && GetCurrentRoundState() == RoundPokerState.Betting;
    }

    public static bool CurrentRoundHasTurnBets()
    {
        IDictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> players = GetCurrentRoundPlayers();
        // True as soon as any player has a positive TurnBets.
        foreach (var player in players.Values)
        {
            if (player.TurnBets > 0)
                return true;
        }
        return false;
    }

    private static IDictionary<int, RoundTexasHoldemActionEntry> GetCurrentRoundActions()
    {
        return GetCurrentRound().GetCached(r => r.Actions);
    }

    public static int GetCurrentRoundLastActionIndex()
    {
        // Treats the action keys as running from 0, so an empty action map gives -1.
        return GetCurrentRoundActions().Count - 1;
    }

    public static string GetCurrentRoundID()
    {
        return GetCurrentRound().GetInstanceID().ID;
    }

    public static DateTime GetCurrentPlayerTimeout()
    {
        return GetCurrentRound().GetCached(r => r.CurrentPlayerTimeout);
    }

    public static int GetMinimumBet()
    {
        return GetCurrentRound().GetCached(r => r.MinimumBet);
    }

    public static int GetMaximumBet()
    {
        return GetCurrentRound().GetCached(r => r.MaximumBet);
    }

    public static int GetCurrentBet()
    {
        return GetCurrentRound().GetCached(r => r.CurrentBet);
    }

    /// <summary>
    /// Fires the callback when the state differs from the one seen by the previous call, then
    /// records the new state. LastRoundState is shared, so separate callers see each other's
    /// updates. A round must exist.
    /// </summary>
    public static void CheckIfRoundStateChanged(ChangedRoundStateDelegate changedRoundStateDelegate)
    {
        RoundPokerState state = GetCurrentRoundState();
        if (LastRoundState != state)
        {
            changedRoundStateDelegate();
        }
        LastRoundState = state;
    }

    private static IList<PlayingCard> GetCurrentRoundRiver()
    {
        return GetCurrentRound().GetCached(r => r.River);
    }

    public static void UpdateRiver(RiverDelegate riverDelegate)
    {
        IList<PlayingCard> river = GetCurrentRoundRiver();
        // Always makes five callbacks, one per board slot. Dealt cards are reported flipped with
        // their ID, and empty slots unflipped with -1. A flop of three cards gives slots 0 to 2
        // flipped and slots 3 and 4 as (false, -1).
        for (int i = 0; i < 5; i++)
        {
            if (river != null && i < river.Count)
            {
                riverDelegate(i, true, river[i].ID);
            }
            else
            {
                riverDelegate(i, false, -1);
            }
        }
    }

    /// <summary>
    /// Adds only dealt cards, with their slot numbers. A river list must exist.
    /// </summary>
    public static void GetRiverList(List<int> riverIndices, List<int> riverList)
    {
        IList<PlayingCard> river = GetCurrentRoundRiver();
        for (int i = 0; i < 5; i++)
        {
            if (i < river.Count)
            {
                riverIndices.Add(i);
                riverList.Add(river[i].ID);
            }
        }
    }

    /// <summary>
    /// Always appends five entries, -1 for undealt slots, and returns the dealt cards as readable
    /// text for logging.
    /// </summary>
    public static string GetRiverList(List<int> riverList)
    {
        StringBuilder sb = new StringBuilder(string.Empty);
        IList<PlayingCard> river = GetCurrentRoundRiver();
        for (int i = 0; i < 5; i++)
        {
            if (i < river.Count)
            {
                riverList.Add(river[i].ID);
                sb.Append(river[i].ToFriendlyString() + " ");
            }
            else
            {
                riverList.Add(-1);
            }
        }
        sb.Append("\n");
        return sb.ToString();
    }

    /// <summary>
    /// Adds one name and two card IDs per player, in the same order. Revealed cards are used when
    /// exactly two are known. The caller's own cards are used for the local player. Otherwise both
    /// IDs are -1. When both lists start empty, player i's cards sit at 2i and 2i+1.
    /// </summary>
    public static string GetPlayerCards(List<string> playerNames, List<int> playerCards, int yourCard1, int yourCard2)
    {
        StringBuilder debugSB = new StringBuilder(string.Empty);
        IDictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> players = GetCurrentRoundPlayers();
        foreach (InstanceID<IPlayer> playerID in players.Keys)
        {
            string username = GetUsername(playerID);
            playerNames.Add(username);
            debugSB.Append(username + " ");

            RoundTexasHoldemPlayer player = players[playerID];
            if (player.Cards != null && player.Cards.Count == 2)
            {
                playerCards.Add(player.Cards[0].ID);
                playerCards.Add(player.Cards[1].ID);
                debugSB.Append(player.Cards[0].ToFriendlyString() + " " + player.Cards[1].ToFriendlyString() + " ");
            }
            else if (IsMyself(playerID))
            {
                playerCards.Add(yourCard1);
                playerCards.Add(yourCard2);
                debugSB.Append(yourCard1 + " " + yourCard2 + " ");
            }
            else
            {
                playerCards.Add(-1);
                playerCards.Add(-1);
                debugSB.Append("NULL NULL ");
            }
        }

        debugSB.Append("\n");
        return debugSB.ToString();
    }

    /// <summary>
    /// For each pot, potDelegate runs first, then one card callback per winning card, then one
    /// winner callback per winner. The caller can therefore attach cards and winners to the pot
    /// last reported. The returned text mirrors the same walk for logging.
    /// </summary>
    public static string IterateOverCurrentRoundPots(PotDelegate potDelegate, PotCardDelegate potCardDelegate, PotWinnerDelegate potWinnerDelegate)
    {
        StringBuilder debugSB = new StringBuilder(string.Empty);
        IList<PokerPot> pots = GetCurrentRoundPots();
        foreach (var pot in pots)
        {
            debugSB.Append("Pot: " + pot.HandType + " " + pot.Amount + "Winning Cards: ");
            potDelegate(pot.HandType, pot.Amount);

            foreach (PlayingCard playingCard in pot.WinningCards)
            {
                debugSB.Append(playingCard.ToFriendlyString() + " ");
                potCardDelegate(playingCard.ID);
            }

            debugSB.Append("Winners: ");
            foreach (InstanceID<IPlayer> playerID in pot.Winners)
            {
                string username = GetUsername(playerID);
                debugSB.Append(username + " ");
                potWinnerDelegate(username);
            }
            debugSB.Append("\n");
        }
        debugSB.Append("\n");
        return debugSB.ToString();
    }

    public static bool GetCurrentRoundHasCurrentPlayer()
    {
        return GetCurrentRoundCurrentPlayer() != null;
    }

    public static bool GetCurrentRoundFirstRaiseOccurred()
    {
        return GetCurrentRound().GetCached(r => r.FirstRaiseOccurred);
    }

    public static RoundPokerPlayerActionType GetRoundAction(int actionIndex)
    {
        return GetCurrentRoundActions()[actionIndex].Action;
    }

    public static DateTime GetRoundActionTime(int actionIndex)
    {
        return GetCurrentRoundActions()[actionIndex].Date;
    }

    public static RoundTexasHoldemActionEntry GetRoundActionEntry(RoundTexasHoldemPlayer player)
    {
        return GetCurrentRoundActions()[player.LastActionIndex];
    }

    /// <summary>
    /// When no action has been added past forceNotYourTurnIndex, it returns true. Otherwise it
    /// reports whether the newest action is the player's own. With an index of 4, a last action
    /// index of 4 returns true, while index 5 by another player returns false.
    /// </summary>
    public static bool WasLastPlayerMyself(int forceNotYourTurnIndex)
    {
        int index = GetCurrentRoundLastActionIndex();
        if (index > forceNotYourTurnIndex)
        {
            RoundTexasHoldemActionEntry ae = GetCurrentRoundActions()[index];
            return ae.Player != null && IsMyself(ae.Player);
        }
        return true;
    }

    public static IList<PokerPot> GetCurrentRoundPots()
    {
        return GetCurrentRound().GetCached(r => r.Pots);
    }

    public static IDictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> GetCurrentRoundPlayers(bool currentRoundOnly = false)
    {
        var roundProxy = GetCurrentRound(currentRoundOnly);
        // An empty map rather than null when no round is available, so callers can iterate or test
        // keys safely.
        if (roundProxy == null)
            return new Dictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer>();

        return roundProxy.GetCached(r => r.Players);
    }

    /// <summary>
    /// The player's own name comes from Player. Others come from SubscribedPlayers once their push
    /// has arrived. Unknown or not-yet-pushed players give an empty string, and Player must be set.
    /// </summary>
    public static string GetUsername(InstanceID<IPlayer> otherPlayerID)
    {
        if (otherPlayerID == Player.GetInstanceID())
        {
            return Player.GetCached(p => p.Username);
        }
        else if (SubscribedPlayers.ContainsKey(otherPlayerID))
        {
            var otherPlayer = SubscribedPlayers[otherPlayerID];

            if (otherPlayer.HasCachedObject())
            {
                return otherPlayer.GetCached(p => p.Username);
            }
        }
        return string.Empty;
    }

    public static string GetAvatar(InstanceID<IPlayer> otherPlayerID)
    {
        if (otherPlayerID == Player.GetInstanceID())
        {
            return Player.GetCached(p => p.Avatar);
        }
        else if (SubscribedPlayers.ContainsKey(otherPlayerID))
        {
            var otherPlayer = SubscribedPlayers[otherPlayerID];

            if (otherPlayer.HasCachedObject())
            {
                return otherPlayer.GetCached(p => p.Avatar);
            }
        }
        return string.Empty;
    }

    public static string GetAvatarColor(InstanceID<IPlayer> otherPlayerID)
    {
        if (otherPlayerID == Player.GetInstanceID())
        {
            return Player.GetCached(p => p.AvatarColor);
        }
        else if (SubscribedPlayers.ContainsKey(otherPlayerID))
        {
            var otherPlayer = SubscribedPlayers[otherPlayerID];

            if (otherPlayer.HasCachedObject())
            {
                return otherPlayer.GetCached(p => p.AvatarColor);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Subscribe and unsubscribe replies are only checked for errors, which are logged.
    /// </summary>
    public void SubscribeDelegate(IError e)
    {
        if (e != null)
            Debug.LogError(e);
    }

    public void UnsubscribeDelegate(IError e)
    {
        if (e != null)
            Debug.LogError(e);
    }

    /// <summary>
    /// Full-object push: the JSON is deserialized, possibly from cache, and queued for Update to
    /// apply on the component's own loop.
    /// </summary>
    public void PushDelegate(PushEvent pushEvent)
    {
        object o = PushJsonToObject(pushEvent.Json, pushEvent.ObjectID, pushEvent.TypeName);
        AddPushToQueue(o, pushEvent.ObjectID, pushEvent.TypeName, false);
    }

    public void AddPushToQueue(object o, string objectID, string typeName, bool isPatch)
    {

        var pushUpdate = new PushUpdate()
        {
            ObjectID = objectID,
            Object = o,
            TypeName = typeName,
            IsPatch = isPatch
        };
        using (new Lock(pushUpdateQueueLock))
        {
            pushUpdateQueue.Enqueue(pushUpdate);
        }
    }


    /// <summary>
    /// Convert a push object into a C# object
    /// </summary>
    public object PushJsonToObject(string json, string objectID, string typeName)
    {
        using (new ProcessingScope(ProcessingCounter.Get(typeof(SYNETORGlobals), "HandlePush")))
        {
            try
            {
                object result;
                string hash;
                using (new ProcessingScope(ProcessingCounter.Get(typeof(SYNETORGlobals), "HandlePush.Hash")))
                {
                    // The hash is taken on the JSON as received, before the namespace rewrite
                    // below. Later patches, which name their base by this hash, are therefore
                    // applied to the exact stored text.
                    hash = Patch.Hash(json);
                }
                using (new Lock(hashJsonCacheLock))
                {
                    hashJsonCache.Set(hash, json);
                }

                //For on-premise "SYNETOR.Actors."
                json = json.Replace("SYNETOR.Actors", "SYNETOR.Online2");
                // Identical JSON hands back the very object deserialized earlier, so proxies fed
                // the same content share one instance.
                using (new Lock(hashObjectCacheLock))
                {
                    hashObjectCache.TryGetValue(hash, out result);
                }
                if (result != null)
                    return result;
                using (new ProcessingScope(ProcessingCounter.Get(typeof(SYNETORGlobals), "HandlePushDeserialize")))
                {
                    result = ClientJsonHelper.Instance.DeserializeObject(json);
                    using (new Lock(hashObjectCacheLock))
                    {
                        hashObjectCache.Set(hash, result);
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                // Failures are logged with the object ID and type, then thrown again to the
                // caller. From PushPatchDelegate, that leads to a resubscribe.
                Debug.LogError("Exception processing push event for " + objectID + " " + typeName +
                               "! " + e);

                throw e;
            }
        }
    }

    /// <summary>
    /// A patch names its base JSON by hash O and its result by hash R. A cached object for R is
    /// reused directly. Otherwise the base JSON is looked up, patched and deserialized, which also
    /// stores the new JSON under its own hash for later patches, and the object is cached under R.
    /// Any failure logs and asks to subscribe again, to get a full push.
    /// </summary>
    public void PushPatchDelegate(PushPatchEvent pushPatchEvent)
    {
        try
        {
            using (new ProcessingScope(ProcessingCounter.Get(typeof(SYNETORGlobals), "PushPatchDelegate")))
            {
                var patch = pushPatchEvent.Patch;
                object result;
                using (new Lock(hashObjectCacheLock))
                {
                    hashObjectCache.TryGetValue(patch.R, out result);
                }
                if (result == null)
                {
                    string json;
                    using (new Lock(hashJsonCacheLock))
                    {
                        // Fails when no JSON is stored under the base hash, for example a base
                        // never received in this session.
                        if (!hashJsonCache.TryGetValue(patch.O, out json))
                            throw new Exception("Error deserializing patch - could not find json! " + pushPatchEvent);
                    }
                    using (new ProcessingScope(ProcessingCounter.Get(typeof(SYNETORGlobals), "PushPatchDelegate.Apply")))
                    {
                        json = patch.Apply(json);
                    }
                    result = PushJsonToObject(json, pushPatchEvent.ObjectID, pushPatchEvent.TypeName);
                    using (new Lock(hashObjectCacheLock))
                    {
                        hashObjectCache.Set(patch.R, result);
                    }
                }
                AddPushToQueue(result, pushPatchEvent.ObjectID, pushPatchEvent.TypeName, true);
            }
        }
        catch (Exception e)
        {

            Debug.LogError("Exception processing push patched event for {" + pushPatchEvent.ObjectID + " " + pushPatchEvent.TypeName + "! Resubscribing. " + e);
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(pushPatchEvent), SubscribeDelegate));
        }
    }

    /// <summary>
    /// Runs from Update. It picks the target by comparing TypeName with the interface's full name,
    /// then stores the object only into the proxy whose ID matches. Pushes for objects no longer
    /// selected are thus dropped, and unlisted types are ignored unless Debugging is on.
    /// </summary>
    private void ProcessPushEvent(PushUpdate pushUpdate)
    {
        var populatedOrPatched = "Populated";
        if (pushUpdate.IsPatch) populatedOrPatched = "Patched";

        if (pushUpdate.TypeName.Equals(typeof(IPlayer).ToString()))
        {

            if (Player != null && Player.GetInstanceID().ID.Equals(pushUpdate.ObjectID))
            {
                Player.SetObject(pushUpdate.Object);
                if (Debugging) Debug.Log(populatedOrPatched + " self");
                // The first push of the player's own object switches pinging on, and every later
                // one counts as a sign of life.
                lastPongDateTime = DateTime.UtcNow;
                pingServer = true;
            }
            else
            {
                var otherPlayerID = new InstanceID<IPlayer>(pushUpdate.ObjectID);
                if (SubscribedPlayers.ContainsKey(otherPlayerID))
                {
                    SubscribedPlayers[otherPlayerID].SetObject(pushUpdate.Object);
                    if (Debugging) Debug.Log(populatedOrPatched + " " + GetUsername(otherPlayerID));
                }
            }
        }
        else if (pushUpdate.TypeName.Equals(typeof(IOrganization).ToString()))
        {
            if (Organization != null && Organization.GetInstanceID().ID.Equals(pushUpdate.ObjectID))
            {
                Organization.SetObject(pushUpdate.Object);
                if (Debugging) Debug.Log("Populated organization");
            }
            else if (TemplateOrg != null && TemplateOrg.GetInstanceID().ID.Equals(pushUpdate.ObjectID))
            {
                TemplateOrg.SetObject(pushUpdate.Object);
                if (Debugging) Debug.Log("Populated template organization");
            }
        }
        else if (pushUpdate.TypeName.Equals(typeof(IPokerTournament).ToString()))
        {
            if (Tournament != null && Tournament.GetInstanceID().ID.Equals(pushUpdate.ObjectID))
            {
                Tournament.SetObject(pushUpdate.Object);
                if (Debugging) Debug.Log(DateTime.UtcNow.ToString("o") + " " + populatedOrPatched + " tournament");
                IDictionary<InstanceID<IPlayer>, PokerTournamentRegistration> registrations = GetTournamentRegistrations();
                // Every registered player other than the local one gets a player subscription the
                // first time they appear, so their names and avatars can be resolved.
                foreach (InstanceID<IPlayer> otherPlayerID in registrations.Keys)
                {
                    if (otherPlayerID != Player.GetInstanceID()
                        && !SubscribedPlayers.ContainsKey(otherPlayerID))
                    {
                        SubscribedPlayers.Add(otherPlayerID, new SYNETORProxy<IPlayer>(otherPlayerID));
                        SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(otherPlayerID.ID, typeof(IPlayer)), self.SubscribeDelegate));
                    }
                }
            }
        }
        else if (pushUpdate.TypeName.Equals(typeof(ITournamentTable).ToString()))
        {
            if (SpectatorTable != null && SpectatorTable.GetInstanceID().ID.Equals(pushUpdate.ObjectID))
            {
                SpectatorTable.SetObject(pushUpdate.Object);
                if (Debugging) Debug.Log(DateTime.UtcNow.ToString("o") + " " + populatedOrPatched + " spectator table");
            }
        }
        else if (pushUpdate.TypeName.Equals(typeof(ITable).ToString()))
        {
            if (Table != null && Table.GetInstanceID().ID.Equals(pushUpdate.ObjectID))
            {
                Table.SetObject(pushUpdate.Object);
                if (Debugging) Debug.Log(populatedOrPatched + " table");
            }
        }
        else if (pushUpdate.TypeName.Equals(typeof(IPokerTable).ToString()))
        {
            if (PokerTable != null && PokerTable.GetInstanceID().ID.Equals(pushUpdate.ObjectID))
            {
                PokerTable.SetObject(pushUpdate.Object);
                if (Debugging) Debug.Log(populatedOrPatched + " poker table");
            }
        }
        else if (pushUpdate.TypeName.Equals(typeof(IRoundTexasHoldem).ToString()))
        {
            if (CurrentRound != null && CurrentRound.GetInstanceID().ID.Equals(pushUpdate.ObjectID))
            {
                CurrentRound.SetObject(pushUpdate.Object);
                if (Debugging) Debug.Log(populatedOrPatched + " current round");

                // Outside tournaments, round players are the only source of other players to
                // subscribe.
                if (Tournament == null)
                {
                    IDictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> players = GetCurrentRoundPlayers();
                    foreach (InstanceID<IPlayer> playerID in players.Keys)
                    {
                        if (playerID != Player.GetInstanceID()
                            && !SubscribedPlayers.ContainsKey(playerID))
                        {
                            SubscribedPlayers.Add(playerID, new SYNETORProxy<IPlayer>(playerID));
                            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(playerID.ID, typeof(IPlayer)), self.SubscribeDelegate));
                        }
                    }
                }
            }
            else if (LastRound != null && LastRound.GetInstanceID().ID.Equals(pushUpdate.ObjectID))
            {
                LastRound.SetObject(pushUpdate.Object);
                if (Debugging) Debug.Log(populatedOrPatched + " last round");

                if (Tournament == null)
                {
                    IDictionary<InstanceID<IPlayer>, RoundTexasHoldemPlayer> players = LastRound.GetCached(r => r.Players);
                    foreach (InstanceID<IPlayer> playerID in players.Keys)
                    {
                        if (playerID != Player.GetInstanceID()
                            && !SubscribedPlayers.ContainsKey(playerID))
                        {
                            SubscribedPlayers.Add(playerID, new SYNETORProxy<IPlayer>(playerID));
                            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(playerID.ID, typeof(IPlayer)), self.SubscribeDelegate));
                        }
                    }
                }
            }
        }
        else if (Debugging)
        {
            if (pushUpdate.IsPatch)
                Debug.LogWarning("Got push patch event of type: " + pushUpdate.TypeName);
            else
                Debug.LogWarning("Got push event of type: " + pushUpdate.TypeName);
            Debug.LogWarning(pushUpdate.Object);
        }
    }

    public void Update()
    {
        if (cachedSitOutTime > 0.0f)
        {
            cachedSitOutTime = Mathf.Max(cachedSitOutTime - Time.deltaTime, 0);
        }

        if (pingServer)
        {
            double timeSinceLastPong = GetTimeSinceLastPong();
            // Pings every 15 s while the last pong is at most 60 s old, and every 5 s after that.
            // At 70 s of silence, a ping goes out every 5 s.
            float pingTime = (timeSinceLastPong <= 60.0) ? 15.0f : 5.0f;
            lastPingTime += Time.deltaTime;
            if (lastPingTime >= pingTime)
            {
                lastPingTime = 0.0f;
                PingServer();
            }
        }

        // Each item is dequeued under the lock but processed outside it, so push handlers can keep
        // enqueueing meanwhile. The loop runs until the queue is empty, including items added
        // during the loop.
        while (true)
        {
            PushUpdate pushUpdate;
            using (new Lock(pushUpdateQueueLock))
            {
                if (pushUpdateQueue.Count == 0)
                    break;

                pushUpdate = pushUpdateQueue.Dequeue();
            }

            ProcessPushEvent(pushUpdate);
        }
    }

    public void PingServer()
    {
        var ping = new SYNETOR.Online2.RPCTypes.Ping();
        SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(ping, PingDelegate));
    }

    /// <summary>
    /// Each sample is local UTC minus the server time in the pong. The first sample after a reset
    /// becomes the delta directly. Later ones go into a window of the last five, whose mean becomes
    /// the delta; samples of 100, 120 and 110 ms give 110 ms. Errors are logged and leave the
    /// estimate unchanged.
    /// </summary>
    public void PingDelegate(Pong pong, IError e)
    {
        if (e != null)
        {
            Lanlavel.Base.Logger.Error("Error Deserializing Ping: {0}", e);
            return;
        }
        var serverDiff = (DateTime.UtcNow) - (pong.ServerTime);

        if (!serverDeltaSet)
        {
            serverDelta = serverDiff;
            pingTicks.Clear();
            pingTicks.Enqueue(serverDiff.Ticks);
            serverDeltaSet = true;
        }
        else
        {
            pingTicks.Enqueue(serverDiff.Ticks);

            if (pingTicks.Count > 5)
            {
                pingTicks.Dequeue();
            }

            long delta = 0;
            foreach (var val in pingTicks)
            {
                delta += val;
            }
            delta /= pingTicks.Count;

            serverDelta = System.TimeSpan.FromTicks(delta);
        }


        var finishTime = DateTime.UtcNow;

        // Round trip in milliseconds from Stopwatch ticks. At a frequency of 10,000,000, a
        // difference of 25,000,000 ticks is 2500 ms, which is over the 2000 ms threshold and gets
        // logged.
        var time = (System.Diagnostics.Stopwatch.GetTimestamp() - pong.Ping.StartTicks) * 1000L / System.Diagnostics.Stopwatch.Frequency;

        lastPongDateTime = DateTime.UtcNow;

        if (time > 2000)
        {
            Debug.LogError("Slow pong: " + pong.Ping.ID + " " + finishTime.ToString() + " with time=" + time + "ms");
        }
    }

    private static double GetTimeSinceLastPong()
    {
        // Returns 0 while pinging is off, which keeps Update on the slower interval.
        if (!pingServer)
            return 0.0;

        return (DateTime.UtcNow - lastPongDateTime).TotalSeconds;
    }


    /// <summary>
    /// Set by SetTournament and kept through ClearConnection, so the name is still there after
    /// logging out. loadLastTournament is a plain flag that only its setter changes.
    /// </summary>
    private static string lastTournamentName = string.Empty;
    public static string GetLastTournamentName()
    {
        return lastTournamentName;
    }
    public static void ClearLastTournamentName()
    {
        lastTournamentName = string.Empty;
    }

    private static bool loadLastTournament = false;
    public static void SetLoadLastTournament(bool value)
    {
        loadLastTournament = value;
    }
    public static bool GetLoadLastTournament()
    {
        return loadLastTournament;
    }




    public static void GetPlayableOrganizations(Action<IList<InstanceID<IOrganization>>, IError> getPlayableOrganizationsDelegate)
    {
        // A fresh proxy for the global world object is built on every call; it is not stored or
        // subscribed.
        var world = new SYNETORProxy<IWorld>(ID.Global<IWorld>());

        SYNETORMessageQueue.AddToOutbox(world.Call(w => w.GetPlayableOrganizations(), getPlayableOrganizationsDelegate));
    }

    private static SYNETORProxy<IOrganization> Organization;

    public static bool HasOrganization()
    {
        return Organization != null;
    }

    public static void SetOrganizationFromTournament()
    {
        // Needs the tournament's push, because the organization ID is read from it.
        SetOrganization(Tournament.GetCached(t => t.Organization));
    }

    public static void SetOrganization(InstanceID<IOrganization> organizationID)
    {
        // Makes sure the template organization is subscribed before the chosen one; the rest
        // follows the same swap pattern as SetCurrentPlayer.
        SetTemplateOrganization();

        if (Organization != null)
        {
            if (organizationID != null)
                if (Organization.GetInstanceID().ID.Equals(organizationID.ID))
                    return;

            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new UnsubscribePushRequest(Organization.GetInstanceID().ID, typeof(IOrganization)), self.UnsubscribeDelegate));
        }

        if (organizationID == null)
            Organization = null;
        else
            Organization = new SYNETORProxy<IOrganization>(organizationID.ID, organizationID.Alias);

        if (Organization != null)
        {
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(Organization.GetInstanceID().ID, typeof(IOrganization)), self.SubscribeDelegate));
        }
    }

    private static SYNETORProxy<IOrganization> TemplateOrg;

    /// <summary>
    /// Subscribes the organization with ID and alias "Template" once. It stays until
    /// ClearConnection.
    /// </summary>
    public static void SetTemplateOrganization()
    {
        if (TemplateOrg != null)
        {
            return;
        }

        TemplateOrg = new SYNETORProxy<IOrganization>("Template", "Template");

        if (TemplateOrg != null)
        {
            SYNETORMessageQueue.AddToOutbox(new SYNETORMessage(new SubscribePushRequest(TemplateOrg.GetInstanceID().ID, typeof(IOrganization)), self.SubscribeDelegate));
        }
    }

    public static string GetOrganizationName()
    {
        return Organization == null ? string.Empty : Organization.GetInstanceID().Alias;
    }

    /// <summary>
    /// Needs the template organization, the organization and the tournament to be set. For each of
    /// the five skin kinds, the tournament names a skin. A "Template: " prefix means looking it up,
    /// without the prefix, in the template organization's map, and otherwise the organization's map
    /// is used. For example, "Template: Green" selects the template's "Green". Unknown names leave
    /// that skin null.
    /// </summary>
    public static void ApplySkins(ETPGSkins skins)
    {
        if (applyingSkins)
            return;

        const string templatePrefix = "Template: ";

        if (TemplateOrg != null && Organization != null && Tournament != null)
        {
            ImageDTO logoSkin = null;
            string currentLogoSkin = Tournament.GetCached(t => t.LogoSkin);
            IDictionary<string, ImageDTO> logoSkins;
            if (currentLogoSkin.StartsWith(templatePrefix))
            {
                logoSkins = TemplateOrg.GetCached(o => o.LogoSkins);
                currentLogoSkin = currentLogoSkin.Replace(templatePrefix, string.Empty);
            }
            else
            {
                logoSkins = Organization.GetCached(o => o.LogoSkins);
            }
            if (logoSkins.ContainsKey(currentLogoSkin))
            {
                logoSkin = logoSkins[currentLogoSkin];
            }

            ImageDTO floorSkin = null;
            string currentFloorSkin = Tournament.GetCached(t => t.FloorSkin);
            IDictionary<string, ImageDTO> floorSkins;
            if (currentFloorSkin.StartsWith(templatePrefix))
            {
                floorSkins = TemplateOrg.GetCached(o => o.FloorSkins);
                currentFloorSkin = currentFloorSkin.Replace(templatePrefix, string.Empty);
            }
            else
            {
                floorSkins = Organization.GetCached(o => o.FloorSkins);
            }
            if (floorSkins.ContainsKey(currentFloorSkin))
            {
                floorSkin = floorSkins[currentFloorSkin];
            }

            ImageDTO tableSkin = null;
            string currentTableSkin = Tournament.GetCached(t => t.TableSkin);
            IDictionary<string, ImageDTO> tableSkins;
            if (currentTableSkin.StartsWith(templatePrefix))
            {
                tableSkins = TemplateOrg.GetCached(o => o.TableSkins);
                currentTableSkin = currentTableSkin.Replace(templatePrefix, string.Empty);
            }
            else
            {
                tableSkins = Organization.GetCached(o => o.TableSkins);
            }
            if (tableSkins.ContainsKey(currentTableSkin))
            {
                tableSkin = tableSkins[currentTableSkin];
            }

            ImageDTO cardBackSkin = null;
            string currentCardBackSkin = Tournament.GetCached(t => t.CardBackSkin);
            IDictionary<string, ImageDTO> cardBackSkins;
            if (currentCardBackSkin.StartsWith(templatePrefix))
            {
                cardBackSkins = TemplateOrg.GetCached(o => o.CardBackSkins);
                currentCardBackSkin = currentCardBackSkin.Replace(templatePrefix, string.Empty);
            }
            else
            {
                cardBackSkins = Organization.GetCached(o => o.CardBackSkins);
            }
            if (cardBackSkins.ContainsKey(currentCardBackSkin))
            {
                cardBackSkin = cardBackSkins[currentCardBackSkin];
            }

            ImageDTO cardFrontSkin = null;
            string currentCardFrontSkin = Tournament.GetCached(t => t.CardFrontSkin);
            IDictionary<string, ImageDTO> cardFrontSkins;
            if (currentCardFrontSkin.StartsWith(templatePrefix))
            {
                cardFrontSkins = TemplateOrg.GetCached(o => o.CardFrontSkins);
                currentCardFrontSkin = currentCardFrontSkin.Replace(templatePrefix, string.Empty);
            }
            else
            {
                cardFrontSkins = Organization.GetCached(o => o.CardFrontSkins);
            }
            if (cardFrontSkins.ContainsKey(currentCardFrontSkin))
            {
                cardFrontSkin = cardFrontSkins[currentCardFrontSkin];
            }

            // The lookups are done here, and the downloads run as a coroutine on the shared
            // instance.
            self.StartCoroutine(self.ApplySkins(skins, logoSkin, floorSkin, tableSkin, cardBackSkin, cardFrontSkin));
        }
    }

    /// <summary>
    /// Downloads the chosen skins one after another in a fixed order, skipping null ones.
    /// applyingSkins stays set until the last one finishes.
    /// </summary>
    private IEnumerator ApplySkins(ETPGSkins skins, ImageDTO logoSkin, ImageDTO floorSkin, ImageDTO tableSkin, ImageDTO cardBackSkin, ImageDTO cardFrontSkin)
    {
        applyingSkins = true;

        if (logoSkin != null)
        {
            yield return StartCoroutine(DownloadSkin(logoSkin, delegate (Texture2D skinTex) { skins.SetLogoSkin(skinTex, logoSkin.CheckSum); }));
        }

        if (floorSkin != null)
        {
            yield return StartCoroutine(DownloadSkin(floorSkin, delegate (Texture2D skinTex) { skins.SetFloorSkin(skinTex, floorSkin.CheckSum); }));
        }

        if (tableSkin != null)
        {
            yield return StartCoroutine(DownloadSkin(tableSkin, delegate (Texture2D skinTex) { skins.SetTableSkin(skinTex, tableSkin.CheckSum); }));
        }

        if (cardBackSkin != null)
        {
            yield return StartCoroutine(DownloadSkin(cardBackSkin, delegate (Texture2D skinTex) { skins.SetCardBackSkin(skinTex, cardBackSkin.CheckSum); }));
        }

        if (cardFrontSkin != null)
        {
            yield return StartCoroutine(DownloadSkin(cardFrontSkin, delegate (Texture2D skinTex) { skins.SetCardFrontSkin(skinTex, cardFrontSkin.CheckSum); }));
        }

        applyingSkins = false;
    }

    /// <summary>
    /// A cached texture is used when its checksum is known. Otherwise a form with the image path is
    /// posted, its text reply is used as the address to fetch the image, and a texture that
    /// downloads without error is cached. The path starts at "Uploads" and is unescaped;
    /// "x/Uploads/a%20b.png" becomes "Uploads/a b.png". The callback runs only when a texture was
    /// obtained.
    /// </summary>
    private IEnumerator DownloadSkin(ImageDTO imageDTO, Action<Texture2D> skinDelegate)
    {
        Texture2D skinTex = null;
        if (imageMap.ContainsKey(imageDTO.CheckSum))
        {
            skinTex = imageMap[imageDTO.CheckSum];
        }
        else
        {
            WWWForm postData = new WWWForm();
            postData.AddField("Key", "<skin-service-key>");
            postData.AddField("URL", WWW.UnEscapeURL(imageDTO.ImageURL.Substring(imageDTO.ImageURL.IndexOf("Uploads")).Trim()));

            WWW wwwTempURL = new WWW("https://www.skinhost.example/as3m/as3d.php", postData);
            yield return wwwTempURL;
            if (string.IsNullOrEmpty(wwwTempURL.error))
            {
                WWW www = new WWW(wwwTempURL.text);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    skinTex = www.texture;
                }

                www.Dispose();

                if (skinTex != null)
                {
                    imageMap.Add(imageDTO.CheckSum, skinTex);
                }
            }
            wwwTempURL.Dispose();
        }

        if (skinTex != null)
        {
            skinDelegate(skinTex);
        }
    }

    public static Texture2D GetTexture(ImageDTO imageDTO)
    {
        // Falls back to a new 4x4 clamped texture when the skin has not been downloaded. It is not
        // cached, so each such call makes a new one.
        if (imageMap.ContainsKey(imageDTO.CheckSum))
        {
            return imageMap[imageDTO.CheckSum];
        }
        Texture2D t = new Texture2D(4, 4);
        t.wrapMode = TextureWrapMode.Clamp;
        return t;
    }

    public static void GetViewableTournaments(int month, int year, Action<IList<TournamentDTO>, IError> getDataDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(Player.Call(p => p.GetViewableTournaments(month, year), getDataDelegate));
    }

    public static void GetReservedTournaments(Action<IList<TournamentDTO>, IError> getDataDelegate)
    {
        SYNETORMessageQueue.AddToOutbox(Player.Call(p => p.GetReservedTournaments(), getDataDelegate));
    }

    public static void TournamentReserveSelf(InstanceID<ITournament> tournamentID, Action<bool, IError> actionDelegate)
    {
        var tournament = new SYNETORProxy<ITournament>(tournamentID);
        SYNETORMessageQueue.AddToOutbox(tournament.Call(t => t.ReserveSelf(), actionDelegate));
    }

    public static void TournamentReserveSelfRemove(InstanceID<ITournament> tournamentID, Action<bool, IError> actionDelegate)
    {
        var tournament = new SYNETORProxy<ITournament>(tournamentID);
        SYNETORMessageQueue.AddToOutbox(tournament.Call(t => t.ReserveSelfRemove(), actionDelegate));
    }

    public static void GetTournamentDTO(InstanceID<ITournament> tournamentID, Action<TournamentDTO, IError> actionDelegate)
    {
        // The player's ID is read before the call is built and passed along, so the tournament
        // data is requested for this player.
        InstanceID<IPlayer> playerID = Player.GetInstanceID();
        var tournament = new SYNETORProxy<ITournament>(tournamentID);
        SYNETORMessageQueue.AddToOutbox(tournament.Call(t => t.GetTournamentDTO(playerID), actionDelegate));
    }
}
