// Stands in for the web API of the loader (the real service can't be had here): one small
// HttpListener server on 127.0.0.1, seeded from data.json and the files in files/, keeping
// sign-ins, links, parcels, orders, events and returns in memory. Routes, auth and JSON shapes
// follow the "Web API" section of the working contract and what the loader's code reads.
// Usage: mono Api.exe PORT [data folder] [path of Updater360.exe]
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Api
{
    public class Reply
    {
        public int Status = 200;
        public JToken Json;
        public byte[] Bytes;
        public string Note = "";

        public static Reply Ok(JToken json, string note = "") => new Reply { Json = json, Note = note };
        public static Reply Error(int status, string note = "") => new Reply { Status = status, Json = new JObject { ["error"] = note }, Note = note };
    }

    public static class Program
    {
        static readonly object sync = new object();
        static readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
        static JObject data;
        static string baseUrl;
        static int parcelCounter = 1;

        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.WriteLine("usage: mono Api.exe PORT [data folder] [Updater360.exe]");
                return 1;
            }
            string exeDir = AppDomain.CurrentDomain.BaseDirectory;
            string dataDir = args.Length > 1 ? args[1] : Path.GetFullPath(Path.Combine(exeDir, "../../.."));
            string updater = args.Length > 2 ? args[2] : Path.GetFullPath(Path.Combine(exeDir, "../../../../Updater360/bin/Debug/net48/Updater360.exe"));
            baseUrl = "http://127.0.0.1:" + port + "/";

            using (JsonTextReader reader = new JsonTextReader(new StreamReader(Path.Combine(dataDir, "data.json"))) { DateParseHandling = DateParseHandling.None })
            {
                data = JObject.Load(reader);
            }
            string filesDir = Path.Combine(dataDir, "files");
            if (Directory.Exists(filesDir))
            {
                foreach (string path in Directory.GetFiles(filesDir))
                {
                    files[Path.GetFileName(path)] = File.ReadAllBytes(path);
                }
            }
            BuildFiles(updater);

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            Console.WriteLine("Web API stand-in listening on " + baseUrl + " (data " + dataDir + ")");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        // APKs, the ADB zip and the loader update are made here rather than kept as binaries.
        static void BuildFiles(string updater)
        {
            foreach (JObject package in data["packages"])
            {
                string manifest = "<manifest package=\"" + ((string)package["package"] ?? Assembly_CSharp.Config.package_name) + "\" android:versionName=\"" + package["appVersion"] + "\"/>\n";
                files[(string)package["file"]] = Zip(new Dictionary<string, byte[]> { { "AndroidManifest.xml", Encoding.UTF8.GetBytes(manifest) } });
            }
            string adb = new[] { "/usr/lib/android-sdk/platform-tools/adb" }
                .Concat((Environment.GetEnvironmentVariable("PATH") ?? "").Split(':').Select(dir => Path.Combine(dir, "adb")))
                .FirstOrDefault(File.Exists);
            if (adb != null)
            {
                files["ninox.zip"] = Zip(new Dictionary<string, byte[]> { { "platform-tools/adb.exe", File.ReadAllBytes(adb) } });
            }
            else
            {
                Console.WriteLine("warning: no adb binary found, ninox.zip is not served");
            }
            if (File.Exists(updater))
            {
                // Zip tools write a folder as an entry of its own, as "lib/" here.
                files[(string)data["loader"]["file"]] = Zip(new Dictionary<string, byte[]> { { "lib/", new byte[0] }, { "Updater360.exe", File.ReadAllBytes(updater) } });
            }
            else
            {
                Console.WriteLine("warning: " + updater + " not found (build stubs/Updater360), update.zip is not served");
            }
            foreach (string name in data.SelectTokens("$..['thumbnail','background','introBackground','outroBackground','video']")
                .Concat(data.SelectTokens("$.videos[*].formats.*")).Concat(data.SelectTokens("$.videos[*].subtitles.*"))
                .Where(t => t.Type == JTokenType.String).Select(t => (string)t).Distinct())
            {
                if (!files.ContainsKey(name))
                {
                    Console.WriteLine("warning: file " + name + " named in data.json is missing");
                }
            }
        }

        static byte[] Zip(Dictionary<string, byte[]> entries)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (ZipArchive zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (KeyValuePair<string, byte[]> entry in entries)
                    {
                        using (Stream stream = zip.CreateEntry(entry.Key).Open())
                        {
                            stream.Write(entry.Value, 0, entry.Value.Length);
                        }
                    }
                }
                return memory.ToArray();
            }
        }

        static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.RawUrl.Split('?')[0];
            Reply reply;
            try
            {
                string[] parts = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (sync)
                {
                    reply = Route(request, parts, body);
                }
            }
            catch (Exception ex)
            {
                reply = Reply.Error(400, ex.GetType().Name + ": " + ex.Message);
            }
            try
            {
                HttpListenerResponse response = context.Response;
                response.StatusCode = reply.Status;
                byte[] bytes = reply.Bytes ?? Encoding.UTF8.GetBytes(reply.Json.ToString(Formatting.None));
                response.ContentType = reply.Bytes != null ? "application/octet-stream" : "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                if (request.HttpMethod != "HEAD")
                {
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                response.Close();
            }
            catch (Exception ex)
            {
                reply.Note += " (answer failed: " + ex.Message.Replace("\n", " ") + ")";
            }
            Console.WriteLine(request.HttpMethod + " " + path + " " + reply.Status + (reply.Note != "" ? " " + reply.Note : ""));
        }

        static Reply Route(HttpListenerRequest request, string[] p, string bodyText)
        {
            string m = request.HttpMethod;
            string route = string.Join("/", p);
            if (p[0] == "files" && p.Length == 2 && (m == "GET" || m == "HEAD"))
            {
                return files.TryGetValue(p[1], out byte[] bytes) ? new Reply { Bytes = bytes, Note = bytes.Length + " bytes" } : Reply.Error(404, "no such file");
            }
            if (p[0] == "loader" && p.Length == 3 && m == "GET" && (p[1] == "logistic" || p[1] == "client"))
            {
                JArray list = new JArray();
                if ((int)data["loader"]["build"] > int.Parse(p[2]))
                {
                    list.Add("files/" + data["loader"]["file"]);
                }
                return Reply.Ok(list, "newest build " + data["loader"]["build"]);
            }
            JObject body = ParseBody(bodyText);
            if (route == "login" && m == "POST")
            {
                JObject account = Accounts().FirstOrDefault(a => (string)a["username"] == (string)body["username"] && (string)a["password"] == (string)body["password"]);
                if (account == null)
                {
                    return Reply.Error(401, "wrong username or password for " + body["username"]);
                }
                string token = Guid.NewGuid().ToString("N");
                sessions[token] = (string)account["username"];
                return Reply.Ok(new JObject { ["token"] = token, ["apiKey"] = account["apiKey"] }, "session for " + account["username"] + " (device " + body["device"]?.ToString(Formatting.None) + ")");
            }

            JObject caller = Caller(request);
            if (caller == null)
            {
                return Reply.Error(401, "missing or wrong key or session");
            }
            bool logistic = caller["apiKey"].Type != JTokenType.Null;
            string who = "[" + caller["username"] + "] ";

            if (m == "GET" && p.Length == 1)
            {
                switch (p[0])
                {
                    case "videoformats": return Reply.Ok(data["videoFormats"]);
                    case "devicetypes": return Reply.Ok(data["deviceTypes"]);
                    case "deliveryservices": return Reply.Ok(data["deliveryServices"]);
                    case "packages": return Reply.Ok(new JArray(data["packages"].Select(Package)));
                    case "groups": return Reply.Ok(Content(logistic ? null : Subscriptions(caller), "groups", false));
                    case "quizzes": return Reply.Ok(Content(logistic ? null : Subscriptions(caller), "quizzes", false));
                    case "videos": return Reply.Ok(Content(logistic ? null : Subscriptions(caller), "videos", false));
                    case "orders":
                        if (!logistic) return Reply.Error(401, who + "not a logistic account");
                        return Reply.Ok(new JArray(Orders().Where(o => (string)o["statusValue"] != "confirmed")));
                }
            }
            if (m == "GET" && route == "account/devices")
            {
                return Reply.Ok(new JArray(AccountDevices(logistic ? null : caller).Values));
            }
            if (m == "GET" && (p[0] == "devices" || p[0] == "subscriptions") && (p.Length == 3 || p.Length == 4 && p[2] == "quizzes"))
            {
                JObject subscription;
                if (p[0] == "devices")
                {
                    if (!logistic && !AccountDevices(caller).ContainsKey(p[1]))
                    {
                        return Reply.Error(404, who + "headset " + p[1] + " is not one of this account's");
                    }
                    subscription = SubscriptionOfSerial(p[1]) ?? (logistic ? (JObject)data["subscriptions"].First : null);
                }
                else
                {
                    subscription = data["subscriptions"].Cast<JObject>().FirstOrDefault(s => (string)s["uniqueId"] == p[1]);
                    if (subscription != null && !logistic && !Subscriptions(caller).Contains(subscription))
                    {
                        return Reply.Error(404, who + "subscription " + p[1] + " is not this account's");
                    }
                }
                if (subscription == null)
                {
                    return Reply.Error(404, "no subscription for " + p[1]);
                }
                List<JObject> subscriptions = new List<JObject> { subscription };
                string note = "subscription " + subscription["uniqueId"];
                switch (p[2])
                {
                    case "account":
                        return Reply.Ok(new JObject
                        {
                            ["subscriptionEnd"] = subscription["subscriptionEnd"],
                            ["links"] = new JObject { ["background"] = Url(subscription["background"]) }
                        }, note);
                    case "groups":
                    case "videos":
                        return Reply.Ok(new JObject { [p[2]] = Content(subscriptions, p[2], true) }, note);
                    case "quizzes":
                        JArray quizzes = Content(subscriptions, "quizzes", true);
                        if (p.Length == 3)
                        {
                            return Reply.Ok(new JObject { ["quizzes"] = quizzes }, note);
                        }
                        JToken quiz = quizzes.FirstOrDefault(q => (string)q["id"] == p[3]);
                        return quiz != null ? Reply.Ok(quiz, note) : Reply.Error(404, "no quiz " + p[3]);
                }
            }
            if (m == "POST" && (p[0] == "events" || p[0] == "ping") && p.Length == 2 || m == "POST" && route == "returns")
            {
                return Reply.Ok(new JObject(), who + "recorded " + route + " " + body.ToString(Formatting.None));
            }
            if (m == "POST" && route == "ninox")
            {
                return Reply.Ok(new JObject { ["data"] = baseUrl + "files/ninox.zip" });
            }

            if (p[0] == "orders" || p[0] == "parcels")
            {
                if (!logistic)
                {
                    return Reply.Error(401, who + "not a logistic account");
                }
                return OrderRoute(m, p, body);
            }
            return Reply.Error(404, "no such route");
        }

        static Reply OrderRoute(string m, string[] p, JObject body)
        {
            if (p[0] == "parcels" && p.Length >= 2)
            {
                JObject parcel = Orders().SelectMany(o => o["parcels"]).Cast<JObject>().FirstOrDefault(x => (string)x["uniqueId"] == p[1]);
                if (parcel == null)
                {
                    return Reply.Error(404, "no parcel " + p[1]);
                }
                if (m == "DELETE" && p.Length == 2)
                {
                    parcel.Remove();
                    return Reply.Ok(new JObject(), "deleted parcel " + p[1]);
                }
                if (m == "POST" && p.Length == 3 && p[2] == "ship")
                {
                    parcel["statusValue"] = "shipped";
                    parcel["trackingNumber"] = body["trackingNumber"];
                    return Reply.Ok(parcel, "shipped parcel " + p[1] + " tracking " + body["trackingNumber"]);
                }
                return Reply.Error(404, "no such route");
            }
            JObject order = p.Length >= 3 ? Orders().FirstOrDefault(o => (string)o["uniqueId"] == p[1] && (string)o["statusValue"] != "confirmed") : null;
            if (order == null)
            {
                return Reply.Error(404, "no open order " + (p.Length > 1 ? p[1] : ""));
            }
            JArray headsets = (JArray)order["headsets"];
            if (m == "POST" && p.Length == 3 && p[2] == "devices")
            {
                string serial = (string)body["serial"];
                JObject headset = headsets.Cast<JObject>().FirstOrDefault(h => (string)h["serial"] == serial);
                if (headset == null)
                {
                    JObject known = Accounts().SelectMany(a => a["devices"]).Cast<JObject>().FirstOrDefault(d => (string)d["serial"] == serial);
                    headset = new JObject { ["serial"] = serial, ["type"] = null, ["name"] = known?["name"], ["clientNumber"] = null };
                    headsets.Add(headset);
                }
                headset["type"] = body["type"];
                headset["clientNumber"] = body["clientNumber"];
                return Reply.Ok(new JObject(), "linked " + serial + " (" + body["type"] + ", client number " + body["clientNumber"] + ") to " + p[1]);
            }
            if (m == "DELETE" && p.Length == 4 && p[2] == "devices")
            {
                JToken headset = headsets.FirstOrDefault(h => (string)h["serial"] == p[3]);
                if (headset == null)
                {
                    return Reply.Error(404, p[3] + " is not linked to " + p[1]);
                }
                headset.Remove();
                return Reply.Ok(new JObject(), "unlinked " + p[3] + " from " + p[1]);
            }
            if (m == "POST" && p.Length == 3 && p[2] == "confirm")
            {
                order["statusValue"] = "confirmed";
                return Reply.Ok(new JObject(), "confirmed " + p[1]);
            }
            if (m == "POST" && p.Length == 3 && p[2] == "parcels")
            {
                string id;
                do
                {
                    id = "par-" + (++parcelCounter);
                } while (Orders().SelectMany(o => o["parcels"]).Any(x => (string)x["uniqueId"] == id));
                JObject parcel = new JObject
                {
                    ["uniqueId"] = id,
                    ["deliveryServiceUniqueId"] = body["deliveryServiceUniqueId"],
                    ["trackingNumber"] = null,
                    ["orderNumber"] = body["orderNumber"],
                    ["statusValue"] = "preparation",
                    ["deliveryLines"] = body["deliveryLines"] ?? new JArray()
                };
                ((JArray)order["parcels"]).Add(parcel);
                return Reply.Ok(parcel, "added parcel " + id + " to " + p[1] + " " + parcel["deliveryLines"].ToString(Formatting.None));
            }
            return Reply.Error(404, "no such route");
        }

        static JObject ParseBody(string text)
        {
            text = text.Trim();
            if (text.StartsWith("{"))
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                {
                    return JObject.Load(reader);
                }
            }
            JObject form = new JObject();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
            }
            return form;
        }

        static IEnumerable<JObject> Accounts() => data["accounts"].Cast<JObject>();

        static IEnumerable<JObject> Orders() => data["orders"].Cast<JObject>();

        static JObject Caller(HttpListenerRequest request)
        {
            string key = request.Headers["X-Api-Key"];
            if (!string.IsNullOrEmpty(key))
            {
                return Accounts().FirstOrDefault(a => a["apiKey"].Type != JTokenType.Null && (string)a["apiKey"] == key);
            }
            string auth = request.Headers["Authorization"] ?? "";
            if (auth.StartsWith("Bearer ") && sessions.TryGetValue(auth.Substring(7).Trim(), out string username))
            {
                return Accounts().FirstOrDefault(a => (string)a["username"] == username);
            }
            return null;
        }

        static List<JObject> Subscriptions(JObject account)
        {
            return data["subscriptions"].Cast<JObject>().Where(s => account["subscriptions"].Any(id => (string)id == (string)s["uniqueId"])).ToList();
        }

        // Headsets of an account (all of them for null): its own, and those linked to orders of
        // its subscriptions.
        static Dictionary<string, JObject> AccountDevices(JObject account)
        {
            Dictionary<string, JObject> devices = new Dictionary<string, JObject>();
            foreach (JObject a in Accounts().Where(a => account == null || a == account))
            {
                foreach (JObject device in a["devices"])
                {
                    devices[(string)device["serial"]] = new JObject { ["serial"] = device["serial"], ["type"] = device["type"], ["name"] = device["name"] };
                }
            }
            List<string> subscriptions = account == null ? null : Subscriptions(account).Select(s => (string)s["uniqueId"]).ToList();
            foreach (JObject order in Orders().Where(o => subscriptions == null || subscriptions.Contains((string)o["subscriptionUniqueId"])))
            {
                foreach (JObject headset in order["headsets"])
                {
                    if (!devices.ContainsKey((string)headset["serial"]))
                    {
                        devices[(string)headset["serial"]] = new JObject { ["serial"] = headset["serial"], ["type"] = headset["type"], ["name"] = headset["name"] };
                    }
                }
            }
            return devices;
        }

        static JObject SubscriptionOfSerial(string serial)
        {
            string id = Orders().Where(o => o["headsets"].Any(h => (string)h["serial"] == serial)).Select(o => (string)o["subscriptionUniqueId"]).FirstOrDefault();
            if (id == null)
            {
                JObject owner = Accounts().FirstOrDefault(a => a["devices"].Any(d => (string)d["serial"] == serial));
                id = owner != null ? (string)owner["subscriptions"].FirstOrDefault() : null;
            }
            return data["subscriptions"].Cast<JObject>().FirstOrDefault(s => (string)s["uniqueId"] == id);
        }

        // The groups, quizzes or videos of the given subscriptions (all of them for null), in the
        // shape the loader reads; device (per-headset) video lists always carry video_files.
        static JArray Content(List<JObject> subscriptions, string kind, bool device)
        {
            JArray list = new JArray();
            foreach (JObject item in data[kind])
            {
                if (subscriptions != null && !subscriptions.Any(s => s[kind].Any(id => (int)id == (int)item["id"])))
                {
                    continue;
                }
                JObject o = new JObject
                {
                    ["id"] = item["id"],
                    ["name"] = item["name"],
                    ["lastUpdated"] = item["lastUpdated"],
                    ["hash"] = Sha1(kind + "/" + item["id"] + "/" + item["lastUpdated"]),
                    ["links"] = new JObject { ["thumbnail"] = Url(item["thumbnail"]) }
                };
                if (kind == "groups")
                {
                    o["displayOrder"] = item["displayOrder"];
                    o["links"]["background"] = Url(item["background"]);
                    o["thumbnail"] = new JObject { ["links"] = Url(item["thumbnail"]) };
                    o["background"] = new JObject { ["links"] = Url(item["background"]) };
                }
                else if (kind == "quizzes")
                {
                    o["links"]["introBackground"] = Url(item["introBackground"]);
                    o["links"]["outroBackground"] = Url(item["outroBackground"]);
                    foreach (string field in new[] { "introText", "outroText", "introColor", "outroColor", "groups" })
                    {
                        o[field] = item[field];
                    }
                    o["questions"] = new JArray(item["questions"].Select(q => new JObject
                    {
                        ["id"] = q["id"],
                        ["caption"] = q["caption"],
                        ["color"] = q["color"],
                        ["links"] = new JObject { ["background"] = Url(q["background"]) },
                        ["answers"] = q["answers"]
                    }));
                }
                else
                {
                    o["links"]["video"] = Url(item["video"]);
                    o["links"]["subtitles"] = item["subtitles"].Type == JTokenType.Object
                        ? new JObject(((JObject)item["subtitles"]).Properties().Select(s => new JProperty(s.Name, Url(s.Value))))
                        : null;
                    o["fileSize"] = Size(item["video"]);
                    o["isAlwaysVisible"] = item["isAlwaysVisible"];
                    o["groups"] = item["groups"];
                    if (item["formats"].Type == JTokenType.Object)
                    {
                        o["video_files"] = new JArray(((JObject)item["formats"]).Properties().Select(f => new JObject
                        {
                            ["type"] = f.Name,
                            ["link"] = Url(f.Value),
                            ["fileSize"] = Size(f.Value)
                        }));
                    }
                    else if (device)
                    {
                        // The headset load loops over video_files without a null check.
                        o["video_files"] = new JArray();
                    }
                }
                list.Add(o);
            }
            return list;
        }

        static JObject Package(JToken package)
        {
            return new JObject
            {
                ["appDevice"] = package["appDevice"],
                ["isKioskMode"] = package["isKioskMode"],
                ["appVersion"] = package["appVersion"],
                ["appPackage"] = new JObject { ["url"] = Url(package["file"]), ["appFilesize"] = Size(package["file"]) }
            };
        }

        static JToken Url(JToken name) => name == null || name.Type == JTokenType.Null ? JValue.CreateNull() : new JValue(baseUrl + "files/" + Uri.EscapeDataString((string)name));

        static long Size(JToken name) => files.TryGetValue((string)name, out byte[] bytes) ? bytes.Length : 0;

        static string Sha1(string text)
        {
            using (SHA1 sha = SHA1.Create())
            {
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
            }
        }
    }
}
