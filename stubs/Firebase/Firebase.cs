// Stand-in for the Firebase SDK (Firebase, Firebase.Database, Firebase.RemoteConfig,
// Firebase.Analytics). The database and the config server are small working replacements that
// read JSON files named by MAZE_DATABASE_FILE and MAZE_REMOTE_CONFIG_FILE; analytics only logs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using System.Text.Json;
using UnityEngine;

namespace Firebase
{
    public class FirebaseApp
    {
        public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
        public string DatabaseUrl;
    }
}

namespace Firebase.Unity.Editor
{
    public static class FirebaseEditorExtensions
    {
        public static void SetEditorDatabaseUrl(this FirebaseApp app, string url)
        {
            app.DatabaseUrl = url;
        }
    }
}

namespace Firebase.Database
{
    public class FirebaseDatabase
    {
        public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
        public DatabaseReference GetReference(string path) => new DatabaseReference { path = path };
    }

    public class DatabaseReference
    {
        internal string path;

        /// <summary>The node at this slash-separated path; with no database file the request fails.</summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            string file = Environment.GetEnvironmentVariable("MAZE_DATABASE_FILE");
            if (file == null || !File.Exists(file)) return Task.FromException<DataSnapshot>(new IOException("The database can't be reached"));
            JsonElement node = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
            foreach (string key in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                if (node.ValueKind != JsonValueKind.Object || !node.TryGetProperty(key, out node)) return Task.FromResult(new DataSnapshot());
            }
            return Task.FromResult(new DataSnapshot { node = node });
        }
    }

    public class DataSnapshot
    {
        internal JsonElement? node;

        public object Value => node == null ? null : Convert(node.Value);

        public string GetRawJsonValue() => node == null ? null : JsonSerializer.Serialize(node.Value);

        static object Convert(JsonElement e) => e.ValueKind switch
        {
            JsonValueKind.Number => e.TryGetInt64(out long whole) ? whole : e.GetDouble(),
            JsonValueKind.String => e.GetString(),
            JsonValueKind.True => true,
            JsonValueKind.False => false,
            JsonValueKind.Object => e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value)),
            JsonValueKind.Array => e.EnumerateArray().Select(Convert).ToList(),
            _ => null
        };
    }
}

namespace Firebase.RemoteConfig
{
    public static class FirebaseRemoteConfig
    {
        static Dictionary<string, string> defaults = new Dictionary<string, string>();
        static Dictionary<string, string> active = new Dictionary<string, string>();
        static Dictionary<string, string> fetched;

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults = values.ToDictionary(v => v.Key, v => System.Convert.ToString(v.Value, CultureInfo.InvariantCulture));
        }

        public static Task FetchAsync() => FetchAsync(TimeSpan.FromHours(12));

        /// <summary>Takes the server's values from the config file; with none the fetch fails.</summary>
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            string file = Environment.GetEnvironmentVariable("MAZE_REMOTE_CONFIG_FILE");
            if (file == null || !File.Exists(file)) return Task.FromException(new IOException("The config server can't be reached"));
            fetched = JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject()
                .ToDictionary(p => p.Name, p => p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
            return Task.CompletedTask;
        }

        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key) => new ConfigValue
        {
            StringValue = active.TryGetValue(key, out string value) || defaults.TryGetValue(key, out value) ? value : ""
        };
    }

    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal string text;
        public Parameter(string parameterName, long parameterValue) { text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, string parameterValue) { text = parameterName + "=" + parameterValue; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("Analytics: " + name + " " + string.Join(", ", parameters.Select(p => p.text)));
        }
    }
}
