// Stand-in for the document-management SDK's sessions. The server is a JSON store file on this
// machine (see server.json), and sign-in is a plain stand-in: it signs in the user running the
// program.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace iManage.Work.Tools.Host
{
    public interface IWHostSession
    {
        string Url { get; }
        string AuthToken { get; set; }
        string UserId { get; set; }
        string Domain { get; set; }
        int LastErrorCode { get; }
        string LastError { get; }
        bool Connect();
        void Disconnect();
    }

    public interface IWHostSession2 : IWHostSession
    {
        bool IsServerReachable { get; }
        string CustomerRestEndPoint { get; }
    }

    public interface IWPickerServerList
    {
        IWHostSession CurrentSession { get; set; }
    }

    public static class WHostFactory
    {
        public static IWHostSession CreateSession(string url)
        {
            return new Session(url, false);
        }

        public static IWHostSession CreateEmptySession()
        {
            return new Session(null, false);
        }

        public static IWHostSession2 CreateSession2(string url)
        {
            return new Session(url, false);
        }

        public static IWHostSession2 CreateEmptySession2()
        {
            return new Session(null, false);
        }

        public static IWHostSession2 CreateOAuth2CacheableSession(Guid sessionType, string url, string clientId)
        {
            return new Session(url, true);
        }

        public static IWHostSession2 CreateEmptyOAuth2CacheableSession(Guid sessionType, string clientId)
        {
            return new Session(null, true);
        }

        public static IWPickerServerList CreatePickerServerList(IWHostSession[] sessions)
        {
            return new ServerList { CurrentSession = sessions.FirstOrDefault() };
        }
    }

    class ServerList : IWPickerServerList
    {
        public IWHostSession CurrentSession { get; set; }
    }

    class Session : IWHostSession2
    {
        readonly bool OAuth;

        public Session(string url, bool oauth)
        {
            Url = url;
            OAuth = oauth;
        }

        public string Url { get; private set; }
        public string AuthToken { get; set; }
        public string UserId { get; set; }
        public string Domain { get; set; }
        public int LastErrorCode { get; private set; }
        public string LastError { get; private set; }
        public string CustomerRestEndPoint { get; private set; }

        public bool IsServerReachable
        {
            get
            {
                string path = Store.PathOf(Url);
                return path != null && File.Exists(path);
            }
        }

        public bool Connect()
        {
            JObject store;
            try
            {
                store = Store.Load(Url);
            }
            catch (Exception e)
            {
                return Fail(1, e.Message);
            }
            // A store without "oauth" takes OAuth2 sign-in.
            if (OAuth && !((bool?)store["oauth"] ?? true))
            {
                return Fail(501, "the server does not take OAuth2 sign-in");
            }
            UserId = Environment.UserName;
            AuthToken = Guid.NewGuid().ToString("N");
            Domain = (string)store["domain"];
            CustomerRestEndPoint = (string)store["rest_endpoint"] ?? "";
            return true;
        }

        bool Fail(int code, string reason)
        {
            LastErrorCode = code;
            LastError = reason;
            return false;
        }

        public void Disconnect()
        {
            AuthToken = null;
        }
    }

    static class Store
    {
        // The server URL names the store file: a file: URI or a plain path. Other URLs name no
        // store on this machine.
        public static string PathOf(string url)
        {
            Uri uri;
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return url;
            }
            return uri.IsFile ? uri.LocalPath : null;
        }

        public static JObject Load(string url)
        {
            string path = PathOf(url);
            if (path == null)
            {
                throw new InvalidOperationException("no server store at '" + url + "'");
            }
            return JObject.Parse(File.ReadAllText(path));
        }

        public static JObject Document(JObject store, string id)
        {
            return store["documents"].Cast<JObject>().FirstOrDefault(d => (string)d["id"] == id);
        }
    }
}
