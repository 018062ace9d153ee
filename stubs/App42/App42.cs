// Stand-in for the App42 cloud SDK and its storage server: a small working replacement. The
// "server" keeps the inserted JSON documents in memory and really filters, orders and pages them;
// answers reach the callback on the next frame, as the SDK hands them back to Unity's thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public class App42Exception : Exception
    {
        public App42Exception(string message) : base(message) { }
    }

    public static class App42Log
    {
        public static bool debug;
        /// <summary>
        /// Only stores the flag, and nothing in this stub reads it or logs anything; in the App42
        /// SDK it turns on debug logging.
        /// </summary>
        public static void SetDebug(bool on) { debug = on; }
    }

    public interface App42CallBack
    {
        void OnSuccess(object response);
        void OnException(Exception e);
    }

    public static class App42API
    {
        public static storage.StorageService BuildStorageService() { return new storage.StorageService(); }
    }

    // Hands the answers to their callbacks in the frame loop.
    public class App42Dispatcher : MonoBehaviour
    {
        static App42Dispatcher instance;
        List<Action> answers = new List<Action>();

        public static void Answer(Action answer)
        {
            if (!instance)
            {
                GameObject go = new GameObject("App42Dispatcher");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<App42Dispatcher>();
            }
            instance.answers.Add(answer);
        }

        void Update()
        {
            List<Action> now = answers;
            answers = new List<Action>();
            foreach (Action answer in now) answer();
        }
    }
}

namespace com.shephertz.app42.paas.sdk.csharp.user
{
    /// <summary>
    /// Has no members in this stub, while the SDK's UserService offers the user calls, such as
    /// creating and authenticating users.
    /// </summary>
    public class UserService { }
}

namespace com.shephertz.app42.paas.sdk.csharp.upload
{
    /// <summary>
    /// Has no members in this stub, while the SDK's UploadService offers the file upload calls.
    /// </summary>
    public class UploadService { }
}

namespace com.shephertz.app42.paas.sdk.csharp.storage
{
    public enum Operator { EQUALS, AND }
    public enum OrderByType { ASCENDING, DESCENDING }

    public class Query
    {
        internal string key;
        internal object value;
        internal Operator op;
        internal Query left, right;

        internal bool Matches(JObject doc)
        {
            if (op == Operator.AND) return left.Matches(doc) && right.Matches(doc);
            JToken field = doc[key];
            return field != null && Convert.ToString(((JValue)field).Value, System.Globalization.CultureInfo.InvariantCulture) == Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    public static class QueryBuilder
    {
        public static Query Build(string key, object value, Operator op)
        {
            Query q = new Query();
            q.key = key;
            q.value = value;
            q.op = op;
            return q;
        }
        public static Query CompoundOperator(Query left, Operator op, Query right)
        {
            Query q = new Query();
            q.left = left;
            q.op = op;
            q.right = right;
            return q;
        }
    }

    public class Storage
    {
        public class JSONDocument
        {
            string json;
            string createdAt;
            public JSONDocument(string json, string createdAt) { this.json = json; this.createdAt = createdAt; }
            public string GetJsonDoc() { return json; }
            // When the server stored the document, as an ISO 8601 time in UTC.
            public string GetCreatedAt() { return createdAt; }
        }

        List<JSONDocument> docs = new List<JSONDocument>();
        public Storage(List<JSONDocument> docs) { this.docs = docs; }
        public IList<JSONDocument> GetJsonDocList() { return docs; }
    }

    public class StorageService
    {
        // The server's collections, by database and collection name.
        static Dictionary<string, List<Storage.JSONDocument>> collections = new Dictionary<string, List<Storage.JSONDocument>>();

        static List<Storage.JSONDocument> Collection(string db, string collection)
        {
            List<Storage.JSONDocument> docs;
            if (!collections.TryGetValue(db + "/" + collection, out docs)) collections[db + "/" + collection] = docs = new List<Storage.JSONDocument>();
            return docs;
        }

        public void InsertJSONDocument(string db, string collection, Dictionary<string, object> json, App42CallBack callBack)
        {
            Storage.JSONDocument doc = new Storage.JSONDocument(JObject.FromObject(json).ToString(), DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'"));
            Collection(db, collection).Add(doc);
            Storage answer = new Storage(new List<Storage.JSONDocument> { doc });
            App42Dispatcher.Answer(delegate { callBack.OnSuccess(answer); });
        }

        public void FindDocsWithQueryPagingOrderBy(string db, string collection, Query query, int max, int offset, string orderByKey, OrderByType type, App42CallBack callBack)
        {
            List<Storage.JSONDocument> found = Collection(db, collection).Where(d => query.Matches(JObject.Parse(d.GetJsonDoc()))).ToList();
            found.Sort(delegate (Storage.JSONDocument x, Storage.JSONDocument y)
            {
                int order = Compare(JObject.Parse(x.GetJsonDoc())[orderByKey], JObject.Parse(y.GetJsonDoc())[orderByKey]);
                return type == OrderByType.ASCENDING ? order : -order;
            });
            List<Storage.JSONDocument> page = found.Skip(offset).Take(max).ToList();
            if (page.Count == 0)
                App42Dispatcher.Answer(delegate { callBack.OnException(new App42Exception("No document found in " + collection + " for the query")); });
            else
                App42Dispatcher.Answer(delegate { callBack.OnSuccess(new Storage(page)); });
        }

        // Numbers as numbers, anything else as text; a missing value first.
        static int Compare(JToken a, JToken b)
        {
            if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            bool numbers = (a.Type == JTokenType.Integer || a.Type == JTokenType.Float) && (b.Type == JTokenType.Integer || b.Type == JTokenType.Float);
            if (numbers) return ((double)a).CompareTo((double)b);
            return string.CompareOrdinal((string)a, (string)b);
        }
    }
}
