// Stand-in for the usage-analytics SDK: it keeps sessions, the user's consent and everything it is
// sent in memory, where the host side can read it back. No dialog is shown and nothing leaves the process.
using System.Collections.Generic;
using Autodesk.ADPDesktopSDK.Facets;

namespace Autodesk.ADPDesktopSDK
{
    /// <summary>
    /// A value handed to and from the SDK.
    /// </summary>
    public class JsonValue
    {
        public object Value { get; set; }

        public static JsonValue FromObject(object value)
        {
            return new JsonValue { Value = value };
        }
    }

    public class Product
    {
        public string ProductLineName { get; set; }
        public string ProductId { get; set; }
        public string ProductIdProvider { get; set; }
        public string ProductBuildId { get; set; }
        public string ProductReleaseId { get; set; }
        public string ProductMasterId { get; set; }

        /// <summary>Host side: the metadata set on the product.</summary>
        public Dictionary<string, string> Meta { get; } = new Dictionary<string, string>();

        public void SetProductMeta(string key, string value)
        {
            Meta[key] = value;
        }
    }

    public class User
    {
        public class UserInfoData
        {
            public string ProviderName { get; set; }
            public string UserId { get; set; }
            public bool LoggedIn { get; set; }
        }

        public List<UserInfoData> UserInfo { get; set; }
    }

    /// <summary>
    /// Host side: one session and what it was sent.
    /// </summary>
    public class Session
    {
        public string Id { get; set; }
        public Product Product { get; set; }
        public User User { get; set; }
        public bool IsOpen { get; set; }
        public List<Core> Events { get; } = new List<Core>();
        public List<ADPDesktopSDKAPI.HeartBeatType> HeartBeats { get; } = new List<ADPDesktopSDKAPI.HeartBeatType>();
        public List<uint> Crashes { get; } = new List<uint>();
    }

    public static class ADPDesktopSDKAPI
    {
        private const int Ok = 0;
        private const int Failed = 1;
        private const int OptedIn = 0;
        private const int OptedOut = 4;
        private const int NotAsked = 2;

        public enum HeartBeatType
        {
            heart_beat_type_user,
            heart_beat_type_machine
        }

        /// <summary>Host side: every session opened, in order.</summary>
        public static List<Session> Sessions { get; } = new List<Session>();

        /// <summary>Host side: how often the consent dialog was asked for.</summary>
        public static int DialogsShown { get; private set; }

        /// <summary>Host side: how often the consent was asked for.</summary>
        public static int ConsentQueries { get; private set; }

        /// <summary>Host side: the user's answer, null until the user gives one.</summary>
        public static bool? Consent { get; set; }

        public static bool Disabled { get; private set; }

        /// <summary>Host side: a new process, with nothing kept.</summary>
        public static void Reset()
        {
            Sessions.Clear();
            DialogsShown = 0;
            ConsentQueries = 0;
            Consent = null;
            Disabled = false;
        }

        public static int Initialize(Product product, out string sessionId)
        {
            sessionId = null;
            if (Disabled)
                return Failed;
            var session = new Session { Id = System.Guid.NewGuid().ToString(), Product = product, IsOpen = true };
            Sessions.Add(session);
            sessionId = session.Id;
            return Ok;
        }

        public static int UnInitialize(string sessionId)
        {
            var session = Open(sessionId);
            if (session == null)
                return Failed;
            session.IsOpen = false;
            return Ok;
        }

        public static int SetUserInformation(User user)
        {
            var session = Sessions.FindLast(s => s.IsOpen);
            if (session == null)
                return Failed;
            session.User = user;
            return Ok;
        }

        public static int TrackEvent(string sessionId, Core core, JsonValue options)
        {
            var session = Collecting(sessionId);
            if (session == null)
                return Failed;
            session.Events.Add(core);
            return Ok;
        }

        public static int OnCrash(string sessionId, uint crashCount, int upTime, int callUpTime, string userGUID)
        {
            var session = Collecting(sessionId);
            if (session == null)
                return Failed;
            session.Crashes.Add(crashCount);
            return Ok;
        }

        public static int HeartBeat(string sessionId, HeartBeatType type)
        {
            var session = Collecting(sessionId);
            if (session == null)
                return Failed;
            session.HeartBeats.Add(type);
            return Ok;
        }

        public static int DisplayDADialog(string lang, bool isDuringAppStartup, System.IntPtr? parentWindow)
        {
            DialogsShown++;
            return Ok;
        }

        public static int IsOptedIn(JsonValue value)
        {
            ConsentQueries++;
            value.Value = Consent;
            if (Consent == null)
                return NotAsked;
            return Consent.Value ? OptedIn : OptedOut;
        }

        public static int SetOptedIn(JsonValue value)
        {
            Consent = (bool)value.Value;
            return Ok;
        }

        public static int DisableADP()
        {
            Disabled = true;
            return Ok;
        }

        public static int IsCollectionEnabled(string sessionId, string key, string value, JsonValue options)
        {
            return Collecting(sessionId) != null && Consent != false ? Ok : Failed;
        }

        private static Session Open(string sessionId)
        {
            return Sessions.Find(s => s.Id == sessionId && s.IsOpen);
        }

        private static Session Collecting(string sessionId)
        {
            return Disabled ? null : Open(sessionId);
        }
    }
}
