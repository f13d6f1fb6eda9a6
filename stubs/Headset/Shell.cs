// Stands in for a VR headset (device side of ADB): the shell: commands the loader sends, answered as Android prints them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Headset {
    static class Shell {
        public static string Run(string line, AdbStream s) {
            line = line.Trim();
            Program.Log("shell: " + line);
            // The whole line is one command; unlike Android's sh, pipes, ';', '&&', redirections
            // and $ expansion are not interpreted here.
            List<string> a = Split(line);
            if (a.Count == 0) return "";
            switch (a[0]) {
                case "getprop": return GetProp(a);
                case "settings": return Settings(a);
                case "dumpsys": return Dumpsys(a);
                case "df": return Df();
                // Prints epoch seconds whatever the arguments, as date +%s would; plain date on
                // Android prints a formatted date.
                case "date": return ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds) + "\n";
                case "pm": return Pm(a.Skip(1).ToList(), s);
                case "cmd":
                    if (a.Count > 1 && a[1] == "package") return Pm(a.Skip(2).ToList(), s);
                    return "Can't find service: " + (a.Count > 1 ? a[1] : "") + "\n";
                case "am": return Am(a);
                case "appops": return "";
                case "rm": return Rm(a);
                case "mkdir": return Mkdir(a);
                // chmod changes nothing here and succeeds for any path, even a missing one, unlike
                // Android.
                case "chmod": return "";
                default: return "/system/bin/sh: " + a[0] + ": inaccessible or not found\n";
            }
        }

        // Splits like sh: '...' literal ('\'' closes, escapes a quote, reopens), "..." with \" \\ \$ \` escapes, \x outside.
        internal static List<string> Split(string s) {
            List<string> list = new List<string>();
            StringBuilder cur = new StringBuilder();
            bool has = false;
            for (int i = 0; i < s.Length; i++) {
                char c = s[i];
                if (c == '\'') {
                    int j = s.IndexOf('\'', i + 1);
                    if (j < 0) j = s.Length;
                    cur.Append(s, i + 1, j - i - 1);
                    i = j;
                    has = true;
                } else if (c == '"') {
                    for (i++; i < s.Length && s[i] != '"'; i++) {
                        if (s[i] == '\\' && i + 1 < s.Length && "\"\\$`".IndexOf(s[i + 1]) >= 0) i++;
                        cur.Append(s[i]);
                    }
                    has = true;
                } else if (c == '\\' && i + 1 < s.Length) {
                    cur.Append(s[++i]);
                    has = true;
                } else if (char.IsWhiteSpace(c)) {
                    if (has) list.Add(cur.ToString());
                    cur.Clear();
                    has = false;
                } else {
                    cur.Append(c);
                    has = true;
                }
            }
            if (has) list.Add(cur.ToString());
            return list;
        }

        static string GetProp(List<string> a) {
            Dictionary<string, string> props = new Dictionary<string, string> {
                { "ro.product.model", Program.Model }, { "ro.build.display.id", Program.Os },
            };
            string v;
            // Only these two properties are known; getprop with no name prints an empty line here,
            // while Android lists every property.
            return (a.Count > 1 && props.TryGetValue(a[1], out v) ? v : "") + "\n";
        }

        static string Settings(List<string> a) {
            if (a.Count < 3) return "Invalid command\n";
            string verb = a[1], ns = a[2];
            lock (Program.StateLock) {
                if (a.Count < 4) return "Invalid command\n";
                string key = ns + "/" + a[3], v;
                if (verb == "get") return (Program.Settings.TryGetValue(key, out v) ? v : "null") + "\n";
                if (verb == "put" && a.Count > 4) {
                    Program.Settings[key] = string.Join(" ", a.Skip(4));
                    Program.SaveState();
                    return "";
                }
            }
            return "Invalid command\n";
        }

        static string Dumpsys(List<string> a) {
            string what = a.Count > 1 ? a[1] : "";
            if (what == "battery")
                return "Current Battery Service state:\n  AC powered: false\n  USB powered: true\n  level: " + Program.Battery + "\n  scale: 100\n";
            if (what == "wifi")
                return "Wi-Fi is enabled\nmWifiInfo SSID: " + (Program.Wifi == "" ? "<unknown ssid>" : "\"" + Program.Wifi + "\"") + "\n";
            if (what == "package" && a.Count > 2) {
                string pkg = a[2], version;
                lock (Program.StateLock) {
                    if (!Program.Packages.TryGetValue(pkg, out version)) return "Unable to find package: " + pkg + "\n";
                    // versionCode is always 1 and minSdk/targetSdk always 23/29, whatever the
                    // installed APK declares.
                    return "Packages:\n  Package [" + pkg + "] (5f1e2d3):\n    userId=10057\n    pkg=Package{5f1e2d3 " + pkg + "}\n"
                        + "    codePath=/data/app/" + pkg + "-1\n    versionCode=1 minSdk=23 targetSdk=29\n    versionName=" + version + "\n"
                        + "    enabled=" + (Program.Disabled.Contains(pkg) ? "2" : "0") + "\n";
                }
            }
            return "";
        }

        static string Df() {
            long blocks = Program.SizeMb * 1024;
            long used = Directory.EnumerateFiles(Program.Storage, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) / 1024;
            long avail = Math.Max(0, blocks - used);
            long pct = blocks > 0 ? (used * 100 + blocks - 1) / blocks : 100;
            return "Filesystem     1K-blocks    Used Available Use% Mounted on\n"
                + string.Format("{0,-15}{1,9}{2,8}{3,10}{4,4}% {5}\n", "/dev/fuse", blocks, used, avail, pct, "/storage/emulated");
        }

        static string Pm(List<string> a, AdbStream s) {
            string verb = a.Count > 0 ? a[0] : "";
            List<string> rest = new List<string>();
            long streamSize = -1;
            for (int i = 1; i < a.Count; i++) {
                if (a[i] == "-S" && i + 1 < a.Count) streamSize = long.Parse(a[++i]);
                else if ((a[i] == "-i" || a[i] == "--user" || a[i] == "--install-location") && i + 1 < a.Count) i++;
                else if (!a[i].StartsWith("-")) rest.Add(a[i]);
            }
            string arg = rest.Count > 0 ? rest[rest.Count - 1] : "";
            switch (verb) {
                case "list":
                    string filter = rest.Count > 1 ? rest[1] : "";
                    lock (Program.StateLock)
                        return string.Concat(Program.Packages.Keys.Where(p => p.Contains(filter)).OrderBy(p => p).Select(p => "package:" + p + "\n"));
                case "install":
                    if (streamSize >= 0) {  // `adb install` streams the APK: exec:cmd package install -S SIZE
                        string tmp = Path.GetTempFileName();
                        try {
                            using (FileStream fs = File.Create(tmp))
                                for (long left = streamSize; left > 0;) {
                                    byte[] chunk = s.Read((int)Math.Min(left, 65536));
                                    fs.Write(chunk, 0, chunk.Length);
                                    left -= chunk.Length;
                                }
                            return Install(tmp, "(streamed " + streamSize + " bytes)");
                        } finally { File.Delete(tmp); }
                    }
                    return Install(Program.Host(arg), arg);
                case "uninstall":
                    lock (Program.StateLock) {
                        if (!Program.Packages.Remove(arg)) return "Failure [DELETE_FAILED_INTERNAL_ERROR]\n";
                        Program.Disabled.Remove(arg);
                        Program.SaveState();
                    }
                    Program.Log("uninstalled " + arg);
                    return "Success\n";
                case "enable":
                case "disable":
                    lock (Program.StateLock) {
                        if (verb == "enable") Program.Disabled.Remove(arg); else Program.Disabled.Add(arg);
                        Program.SaveState();
                    }
                    return "Package " + arg + " new state: " + (verb == "enable" ? "enabled" : "disabled") + "\n";
                case "set-home-activity":
                    lock (Program.StateLock) { Program.Home = arg; Program.SaveState(); }
                    Program.Log("home activity " + arg);
                    return "Success\n";
                default:
                    return "Error: unknown command '" + verb + "'\n";
            }
        }

        // Reads package and versionName from the plain-text AndroidManifest.xml entry of the APK (a zip).
        static string Install(string hostFile, string shown) {
            try {
                string text;
                using (ZipArchive zip = new ZipArchive(File.OpenRead(hostFile), ZipArchiveMode.Read)) {
                    ZipArchiveEntry entry = zip.GetEntry("AndroidManifest.xml");
                    if (entry == null) throw new InvalidDataException("no AndroidManifest.xml");
                    using (StreamReader r = new StreamReader(entry.Open())) text = r.ReadToEnd();
                }
                // The manifest inside a built APK is binary XML, which Android parses; such a file
                // fails here as an invalid APK.
                Match pkg = Regex.Match(text, "\\bpackage\\s*=\\s*\"([^\"]+)\"");
                Match ver = Regex.Match(text, "\\b(?:android:)?versionName\\s*=\\s*\"([^\"]*)\"");
                if (!pkg.Success) throw new InvalidDataException("no package attribute");
                lock (Program.StateLock) {
                    Program.Packages[pkg.Groups[1].Value] = ver.Success ? ver.Groups[1].Value : "";
                    Program.SaveState();
                }
                Program.Log("installed " + pkg.Groups[1].Value + " " + (ver.Success ? ver.Groups[1].Value : "") + " from " + shown);
                return "Success\n";
            } catch (Exception e) {
                Program.Log("install of " + shown + " failed: " + e.Message);
                return "Failure [INSTALL_FAILED_INVALID_APK]\n";
            }
        }

        static string Am(List<string> a) {
            string verb = a.Count > 1 ? a[1] : "";
            if (verb == "force-stop") return "";
            if (verb != "start") return "Error: unknown command '" + verb + "'\n";
            string component = "";
            Dictionary<string, string> extras = new Dictionary<string, string>();
            for (int i = 2; i < a.Count; i++) {
                if (a[i] == "-n" && i + 1 < a.Count) component = a[++i];
                else if ((a[i] == "-e" || a[i] == "--es") && i + 2 < a.Count) { extras[a[i + 1]] = a[i + 2]; i += 2; }
            }
            string output = "Starting: Intent { cmp=" + component + (extras.Count > 0 ? " (has extras)" : "") + " }\n";
            string pkg = component.Split('/')[0];
            lock (Program.StateLock) {
                if (!Program.Packages.ContainsKey(pkg))
                    return output + "Error type 3\nError: Activity class {" + component + "} does not exist.\n";
                if (pkg == "com.steinwurf.adbjoinwifi" && extras.ContainsKey("ssid")) {
                    Program.Wifi = extras["ssid"];
                    Program.SaveState();
                    Program.Log("joined Wi-Fi '" + Program.Wifi + "'" + (extras.ContainsKey("password") ? " with password '" + extras["password"] + "'" : " (open)"));
                }
            }
            return output;
        }

        static string Rm(List<string> a) {
            bool recursive = false, force = false;
            StringBuilder output = new StringBuilder();
            foreach (string arg in a.Skip(1)) {
                if (arg.StartsWith("-") && arg.Length > 1) {
                    recursive |= arg.IndexOfAny(new[] { 'r', 'R' }) > 0;
                    force |= arg.IndexOf('f') > 0;
                    continue;
                }
                string canon = Program.Canon(arg), host = Program.Host(arg);
                if (canon == "/" || canon == "/sdcard" || canon == "/data") output.Append("rm: " + arg + ": Permission denied\n");
                else if (Directory.Exists(host)) {
                    if (recursive) Directory.Delete(host, true); else output.Append("rm: " + arg + ": is a directory\n");
                } else if (File.Exists(host)) File.Delete(host);
                else if (!force) output.Append("rm: " + arg + ": No such file or directory\n");
            }
            return output.ToString();
        }

        static string Mkdir(List<string> a) {
            bool parents = a.Contains("-p");
            StringBuilder output = new StringBuilder();
            foreach (string arg in a.Skip(1).Where(x => !x.StartsWith("-"))) {
                string host = Program.Host(arg);
                if (Directory.Exists(host) || File.Exists(host)) { if (!parents) output.Append("mkdir: '" + arg + "': File exists\n"); }
                else if (!parents && !Directory.Exists(Path.GetDirectoryName(host))) output.Append("mkdir: '" + arg + "': No such file or directory\n");
                else Directory.CreateDirectory(host);
            }
            return output.ToString();
        }
    }
}
