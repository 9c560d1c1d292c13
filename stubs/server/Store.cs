// Server stand-in: what the server holds — accounts from users.json, sign-in sessions, and kept uploads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Server
{
    public sealed class Account
    {
        public string User { get; set; } = "";
        /// <summary>
        /// Null: any non-empty password is taken (the client's is encrypted with a key only the real
        /// server can read). Otherwise the posted value must equal it as sent.
        /// </summary>
        public string Password { get; set; }
        public int Uid { get; set; }
        public string Nickname { get; set; } = "";
        public int CompanyId { get; set; }
        public string CompanyName { get; set; } = "";
        public int Admin { get; set; }
        public int Official { get; set; }
        public string Avatar { get; set; } = "";
        public string Logo { get; set; } = "";
    }

    public sealed class Session
    {
        public int Uid { get; set; }
        public string TokenKey { get; set; } = "";
    }

    public sealed class Store
    {
        internal static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            PropertyNameCaseInsensitive = true,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            WriteIndented = true
        };

        private sealed class State
        {
            public Dictionary<string, Session> Sessions { get; set; } = new Dictionary<string, Session>();
            public Dictionary<string, List<Dictionary<string, string>>> Records { get; set; } = new Dictionary<string, List<Dictionary<string, string>>>();
        }

        private readonly string m_DataDir;
        private readonly string m_StoreDir;
        private readonly State m_State;

        internal Store(string dataDir, string storeDir)
        {
            m_DataDir = dataDir;
            m_StoreDir = storeDir;
            string path = StatePath;
            m_State = File.Exists(path) ? JsonSerializer.Deserialize<State>(File.ReadAllText(path), Json) : new State();
        }

        private string StatePath
        {
            get { return Path.Combine(m_StoreDir, "state.json"); }
        }

        /// <summary>
        /// Read afresh each time, so a test may change the file while the server runs.
        /// </summary>
        public List<Account> Accounts()
        {
            string path = Path.Combine(m_DataDir, "users.json");
            if (!File.Exists(path))
            {
                return new List<Account>();
            }
            return JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(path), Json);
        }

        public Account FindAccount(string user)
        {
            return Accounts().Find(a => a.User == user);
        }

        public Account FindAccount(int uid)
        {
            return Accounts().Find(a => a.Uid == uid);
        }

        /// <summary>
        /// A new token and token key for the account; the session outlives a restart.
        /// </summary>
        public string SignIn(Account account, out string tokenKey)
        {
            string token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16));
            tokenKey = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(8));
            lock (m_State)
            {
                m_State.Sessions[token] = new Session { Uid = account.Uid, TokenKey = tokenKey };
                Save();
            }
            return token;
        }

        public Session FindSession(string token)
        {
            lock (m_State)
            {
                Session session;
                return !string.IsNullOrEmpty(token) && m_State.Sessions.TryGetValue(token, out session) ? session : null;
            }
        }

        public void SignOut(string token)
        {
            lock (m_State)
            {
                if (m_State.Sessions.Remove(token))
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Keeps one record of kind for the user: its fields, and each file saved under
        /// store/&lt;uid&gt;/&lt;kind&gt;/ with the field holding the saved path.
        /// </summary>
        public Dictionary<string, string> Add(int uid, string kind, Dictionary<string, string> fields, List<UploadedFile> files)
        {
            Dictionary<string, string> record = new Dictionary<string, string>(fields);
            string dir = Path.Combine(m_StoreDir, uid.ToString(), kind);
            foreach (UploadedFile file in files)
            {
                Directory.CreateDirectory(dir);
                string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(file.FileName));
                File.WriteAllBytes(path, file.Data);
                record[file.Field] = path;
            }
            lock (m_State)
            {
                string key = uid + "/" + kind;
                List<Dictionary<string, string>> list;
                if (!m_State.Records.TryGetValue(key, out list))
                {
                    list = new List<Dictionary<string, string>>();
                    m_State.Records[key] = list;
                }
                list.Add(record);
                Save();
            }
            return record;
        }

        public List<Dictionary<string, string>> Records(int uid, string kind)
        {
            lock (m_State)
            {
                List<Dictionary<string, string>> list;
                return m_State.Records.TryGetValue(uid + "/" + kind, out list) ? new List<Dictionary<string, string>>(list) : new List<Dictionary<string, string>>();
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(m_StoreDir);
            File.WriteAllText(StatePath, JsonSerializer.Serialize(m_State, Json));
        }
    }
}
