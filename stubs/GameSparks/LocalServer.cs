// Stands in for the GameSparks cloud and its scripts: answers the client's requests from the data file
// GameSparks/server.json and keeps the local accounts in persistentDataPath/GameSparksUsers.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GameSparks.Core;
using GameSparks.Api.Messages;
using UnityEngine;

namespace GameSparks
{
    public static class LocalServer
    {
        // Tests may point these elsewhere; null means the default place.
        public static string DataPath;
        public static string UserFilePath;

        static JObject data, users, acc;

        static string DataFile => DataPath ?? Path.Combine(AppContext.BaseDirectory, "GameSparks", "server.json");
        static string UserFile => UserFilePath ?? Path.Combine(Application.persistentDataPath, "GameSparksUsers.json");
        static JObject Data => data ?? (data = Parse(File.ReadAllText(DataFile)));
        static JObject Users => users ?? (users = File.Exists(UserFile) ? Parse(File.ReadAllText(UserFile)) : new JObject());

        internal static bool LoggedIn => acc != null;
        internal static void LogOut() { acc = null; }

        // Forgets the session, pending answers and cached files (optionally deleting the accounts file).
        public static void Reset(bool deleteUserFile = false)
        {
            GS.Reset();
            data = users = null;
            if (deleteUserFile && File.Exists(UserFile)) File.Delete(UserFile);
        }

        internal static Dictionary<string, object> Handle(string type, string key, GSData req)
        {
            Console.Error.WriteLine("[GS] " + type + (key != null ? " " + key : "") + " " + req.JSON);
            string name = req.GetString("userName");
            JObject r;
            switch (type)
            {
                // Every device login shares the one account stored under "device". The service
                // gives each device its own.
                case "DeviceAuthenticationRequest": r = Login("device", ""); break;
                // The password is never checked, and an unknown name creates a new account. The
                // service answers an unknown name or a wrong password with an error instead.
                case "AuthenticationRequest": r = Login("user:" + name, name); break;
                case "RegistrationRequest":
                    r = Users["user:" + name] != null ? Error("USERNAME", "TAKEN") : Login("user:" + name, req.GetString("displayName"));
                    break;
                case "FacebookConnectRequest": r = Error("accessToken", "not available here"); break;
                default: r = acc == null ? Error("authentication", "NOTAUTHORIZED") : Answer(type, key, req); break;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(UserFile));
            File.WriteAllText(UserFile, Users.ToString());
            return (Dictionary<string, object>)Plain(r);
        }

        static JObject Answer(string type, string key, GSData req)
        {
            var r = new JObject();
            string lb = req.GetString("leaderboardShortCode");
            int count = req.GetInt("entryCount") ?? 0;
            switch (type)
            {
                case "LogEventRequest": r["scriptData"] = Event(key, req); break;
                case "ChangeUserDetailsRequest": acc["displayName"] = req.GetString("displayName"); break;
                case "ListMessageRequest":
                    r["messageList"] = new JArray(Messages().Where(m => ((bool?)m["push"] != true || Has("delivered", m)) && !Has("dismissed", m)).Select(Message));
                    break;
                case "DismissMessageRequest": Edit("dismissed", req.GetString("messageId"), true); break;
                case "LeaderboardsEntriesRequest":
                    bool social = req.BaseData.TryGetValue("social", out var s) && (bool)s;
                    foreach (var code in (List<string>)req.BaseData["leaderboards"])
                        r[code] = new JArray(Board(code, social).Where(e => (string)e["userId"] == (string)acc["userId"]));
                    break;
                case "SocialLeaderboardDataRequest": r["data"] = new JArray(Board(lb, true).Take(count)); break;
                case "AroundMeLeaderboardRequest": r["data"] = Around(lb, count); break;
            }
            return r;
        }

        static JObject Event(string key, GSData a)
        {
            var r = new JObject();
            switch (key)
            {
                case "GetFriendsList":
                    // The player's own row comes with the friends, as the client expects (it marks and skips it).
                    r["friendsList"] = new JArray(Friends().Append(acc).Select(p => { var row = Row(p); row["isFacebook"] = p["fb"] != null ? "1" : "0"; return row; }));
                    break;
                case "GetSuggestFriends": r["suggestList"] = new JArray(Ids(Data["suggestions"]).Select(Player).Where(p => p != null).Select(Row)); break;
                case "SearchFriendRequest": r["SearchResult"] = new JArray(All().Where(p => (long?)p["idNumber"] == a.GetLong("UserIdNumber")).Select(Row)); break;
                case "AddFriendsRequest": case "SendLifeRequest": break; // they go to other players, who are not run here
                case "AcceptFriendRequest": Edit("removed", a.GetString("UserId"), false); Edit("friends", a.GetString("UserId"), true); break;
                case "DeleteFriendRequest": Edit("friends", a.GetString("UserId"), false); Edit("removed", a.GetString("UserId"), true); break;
                case "DismissFriendRequest": Edit("dismissed", a.GetString("MsgId"), true); break;
                case "UpdateSavData": acc["savData"] = a.GetString("SavData"); acc["dataVersion"] = a.GetLong("DataVersion"); break;
                case "GetSaveData": if (acc["savData"] != null) r["SavData"] = acc["savData"]; break;
                case "UpdateAvatarID": acc["avatarId"] = a.GetLong("AvatarID"); break;
                case "UpdateWechatImg": acc["wechatImg"] = a.GetString("wechatImg"); break;
                case "TotalLV": acc["level"] = a.GetLong("LVNumber"); acc["stars"] = a.GetLong("totalStars"); Score("TotalLevel", a); break;
                case "CurrentLvScoreEvent": Score("CurrentLevelScoreL.Level." + a.GetLong("Level"), a); break;
                case "AroundValue": r["leaderboardData"] = Around(a.GetString("lbShortCode"), a.GetInt("numIterations") ?? 0); break;
                case "GetCurrentLevelLeaderboard": r["leaderboardData"] = new JArray(Board("CurrentLevelScoreL.Level." + a.GetLong("currentLevel"), true)); break;
                case "GetTime": r["Time"] = Now(); break;
                default: Console.Error.WriteLine("[GS] unknown event key " + key + ": empty answer"); break;
            }
            return r;
        }

        static JObject Login(string key, string displayName)
        {
            var a = Users[key] as JObject;
            bool isNew = a == null;
            if (isNew)
            {
                long id = All().Select(p => (long?)p["idNumber"] ?? 0).DefaultIfEmpty(0).Max() + 1;
                Users[key] = a = new JObject
                {
                    ["userId"] = Guid.NewGuid().ToString("N").Substring(0, 24), ["idNumber"] = id, ["displayName"] = displayName ?? "",
                    ["dataVersion"] = 0, ["friends"] = new JArray(), ["removed"] = new JArray(), ["dismissed"] = new JArray(),
                    ["delivered"] = new JArray(), ["scores"] = new JObject()
                };
            }
            acc = a;
            int frames = 5;
            foreach (var m in Messages().Where(m => (bool?)m["push"] == true && !Has("delivered", m) && !Has("dismissed", m)))
                GS.Later(frames++, () => Push(a, m));
            var sd = new JObject { ["IdNumber"] = a["idNumber"], ["Time"] = Now(), ["dataVersion"] = a["dataVersion"] };
            if (a["avatarId"] != null) sd["AvatarId"] = a["avatarId"];
            return new JObject { ["userId"] = a["userId"], ["displayName"] = a["displayName"], ["newPlayer"] = isNew, ["scriptData"] = sd };
        }

        // A pushed message arrives while the session lasts; from then on it is in the message list too.
        static void Push(JObject a, JObject m)
        {
            if (acc != a) return;
            Edit("delivered", (string)m["messageId"], true);
            File.WriteAllText(UserFile, Users.ToString());
            var msg = Message(m);
            Console.Error.WriteLine("[GS] ScriptMessage pushed " + msg.ToString(Formatting.None));
            if (ScriptMessage.Listener != null) ScriptMessage.Listener(new ScriptMessage(new GSData((Dictionary<string, object>)Plain(msg))));
        }

        static double Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
        static JObject Error(string k, string v) => new JObject { ["error"] = new JObject { [k] = v } };
        static IEnumerable<JObject> Messages() => (Data["messages"] as JArray ?? new JArray()).Children<JObject>();
        static IEnumerable<string> Ids(JToken t) => t == null ? Enumerable.Empty<string>() : t.Values<string>();
        static bool Has(string list, JObject m) => acc[list].Values<string>().Contains((string)m["messageId"]);

        static void Edit(string list, string id, bool add)
        {
            var arr = (JArray)acc[list];
            foreach (var t in arr.Where(t => (string)t == id).ToList()) t.Remove();
            if (add) arr.Add(id);
        }

        // Players of the data file, then the local accounts.
        static IEnumerable<JObject> All() =>
            (Data["players"] as JArray ?? new JArray()).Children<JObject>().Concat(Users.Properties().Select(p => (JObject)p.Value));

        static JObject Player(string id) => All().FirstOrDefault(p => (string)p["userId"] == id);

        static IEnumerable<JObject> Friends() => Ids(Data["friends"]).Concat(Ids(acc["friends"])).Distinct()
            .Where(id => !acc["removed"].Values<string>().Contains(id)).Select(Player).Where(p => p != null);

        static JObject Message(JObject m) => new JObject
        {
            ["messageId"] = m["messageId"], ["summary"] = m["summary"], ["data"] = m["data"] ?? Row(Player((string)m["from"]))
        };

        static JObject Row(JObject p)
        {
            var r = new JObject
            {
                ["userId"] = p["userId"], ["displayName"] = p["displayName"] ?? "", ["IDNumber"] = p["idNumber"] ?? 0, ["level"] = p["level"] ?? 0,
                ["stars"] = p["stars"] ?? 0, ["country"] = p["country"] ?? Data["country"], ["AvatarId"] = p["avatarId"] ?? 0
            };
            foreach (var k in new[] { "wechatImg", "fb" }) if (p[k] != null) r[k] = p[k];
            return r;
        }

        static void Score(string lb, GSData a)
        {
            var row = new JObject { ["userId"] = acc["userId"] };
            foreach (var kv in a.BaseData) row[kv.Key] = JToken.FromObject(kv.Value);
            acc["scores"][lb] = row;
        }

        // The board's rows (data file and accounts), best first, each joined with its player.
        static List<JObject> Board(string lb, bool social)
        {
            string scoreKey = lb == "TotalLevel" ? "LVNumber" : "Score";
            var rows = (Data["leaderboards"]?[lb] as JArray ?? new JArray()).Children<JObject>()
                .Concat(All().Select(p => p["scores"]?[lb] as JObject).Where(r => r != null));
            if (social)
            {
                var ids = Friends().Select(p => (string)p["userId"]).Append((string)acc["userId"]).ToList();
                rows = rows.Where(r => ids.Contains((string)r["userId"]));
            }
            return rows.OrderByDescending(r => (double?)r[scoreKey] ?? 0).Select((r, i) => Entry(r, i + 1)).ToList();
        }

        static JObject Entry(JObject row, int rank)
        {
            var p = Player((string)row["userId"]) ?? new JObject();
            var e = new JObject(row)
            {
                ["rank"] = rank, ["userName"] = p["displayName"] ?? "", ["country"] = p["country"] ?? Data["country"],
                ["externalIds"] = p["fb"] != null ? new JObject { ["FB"] = p["fb"] } : new JObject()
            };
            foreach (var k in new[] { "avatarId", "wechatImg" }) if (p[k] != null) e[k] = p[k];
            return e;
        }

        static JArray Around(string lb, int n)
        {
            var board = Board(lb, false);
            int me = board.FindIndex(e => (string)e["userId"] == (string)acc["userId"]);
            return new JArray(board.Skip(Math.Max(0, me - n)).Take(2 * n + 1));
        }

        static JObject Parse(string json) =>
            JObject.Load(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });

        // JSON as the SDK hands it over: objects as Dictionary, arrays as List<object>, whole numbers long.
        static object Plain(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object: return ((JObject)t).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JTokenType.Array: return t.Select(Plain).ToList();
                case JTokenType.Integer: return (long)t;
                case JTokenType.Float: return (double)t;
                default: return ((JValue)t).Value;
            }
        }
    }
}
