// Stand-in for FairyGUI's UIPackage, UIObjectFactory and NAudioClip: reads the plain packages
// Resources/UI/<package>.json on first use and builds object trees from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FairyGUI
{
    public class NAudioClip
    {
        public AudioClip nativeClip;
    }

    public class UIObjectFactory
    {
        internal static readonly Dictionary<string, Type> extensions = new Dictionary<string, Type>();

        public static void SetPackageItemExtension(string url, Type type)
        {
            extensions[url] = type;
        }
    }

    public class UIPackage
    {
        private static readonly Dictionary<string, JObject> _packages = new Dictionary<string, JObject>();

        internal static void Reset() { _packages.Clear(); }

        public static string GetItemURL(string pkgName, string resName)
        {
            return "ui://" + pkgName + "/" + resName;
        }

        // Returns null for a component the package does not have.
        public static GObject CreateObject(string pkgName, string resName)
        {
            var def = Load(pkgName)?["components"]?[resName] as JObject;
            if (def == null)
            {
                Debug.LogWarning("FairyGUI: no component " + GetItemURL(pkgName, resName));
                return null;
            }
            Type ext;
            var obj = UIObjectFactory.extensions.TryGetValue(GetItemURL(pkgName, resName), out ext)
                ? (GObject)Activator.CreateInstance(ext) : New((string)def["type"]);
            obj.name = resName;
            obj.SetSize(100, 100);
            Setup(obj, def, pkgName);
            (obj as GComponent)?.ConstructFromXML(null);
            return obj;
        }

        public static GObject CreateObjectFromURL(string url)
        {
            var parts = (url ?? "").Replace("ui://", "").Split('/');
            return parts.Length == 2 ? CreateObject(parts[0], parts[1]) : null;
        }

        // Sounds listed in the package's "sounds" give a clip with blank audio.
        public static object GetItemAsset(string pkgName, string resName)
        {
            var sounds = Load(pkgName)?["sounds"] as JArray;
            if (sounds == null || !sounds.Values<string>().Contains(resName)) return null;
            return new NAudioClip { nativeClip = new AudioClip() };
        }

        private static JObject Load(string pkgName)
        {
            JObject pkg;
            if (_packages.TryGetValue(pkgName ?? "", out pkg)) return pkg;
            var path = Path.Combine(EngineLoop.ResourcesRoot, "UI", pkgName + ".json");
            if (File.Exists(path)) pkg = JObject.Parse(File.ReadAllText(path));
            else Debug.LogWarning("FairyGUI: no package " + path);
            return _packages[pkgName ?? ""] = pkg;
        }

        private static GObject New(string type)
        {
            switch (type)
            {
                case "button": return new GButton();
                case "text": return new GTextField();
                case "loader": return new GLoader();
                case "progress": return new GProgressBar();
                case "list": return new GList();
                case "group": return new GGroup();
                case "image": return new GImage();
                case "graph": return new GGraph();
                default: return new GComponent();
            }
        }

        // A child with "src" is built from that component, then its own keys apply over it.
        private static GObject BuildChild(JObject node, string pkgName)
        {
            var src = (string)node["src"];
            GObject obj = null;
            if (src != null)
            {
                var parts = src.Split('/');
                obj = parts.Length == 2 ? CreateObject(parts[0], parts[1]) : CreateObject(pkgName, src);
            }
            if (obj == null)
            {
                obj = New((string)node["type"]);
                obj.SetSize(100, 100);
            }
            Setup(obj, node, pkgName);
            return obj;
        }

        private static void Setup(GObject obj, JObject node, string pkgName)
        {
            foreach (var p in node.Properties())
            {
                var v = p.Value;
                switch (p.Name)
                {
                    case "name": obj.name = (string)v; break;
                    case "x": obj.x = (float)v; break;
                    case "y": obj.y = (float)v; break;
                    case "width": obj.width = (float)v; break;
                    case "height": obj.height = (float)v; break;
                    case "size": obj.SetSize((float)v[0], (float)v[1]); break;
                    case "visible": obj.visible = (bool)v; break;
                    case "touchable": obj.touchable = (bool)v; break;
                    case "grayed": obj.grayed = (bool)v; break;
                    case "text": obj.text = (string)v; break;
                    case "icon": obj.icon = (string)v; break;
                    case "value": if (obj is GProgressBar pv) pv.value = (double)v; break;
                    case "max": if (obj is GProgressBar pm) pm.max = (double)v; break;
                    case "fillAmount": if (obj is GImage im) im.fillAmount = (float)v; break;
                    case "mode": if (obj is GButton b) b.checkMode = (string)v == "check"; break;
                    case "selected": if (obj is GButton bs) bs.selected = (bool)v; break;
                    case "defaultItem": if (obj is GList l) l.defaultItem = (string)v; break;
                }
            }
            var com = obj as GComponent;
            if (com == null) return;
            foreach (JObject c in node["controllers"] ?? new JArray())
                com.controllers.Add(new Controller((string)c["name"], (int?)c["pages"] ?? 2));
            foreach (JObject t in node["transitions"] ?? new JArray())
                com.transitions.Add(new Transition(com, (string)t["name"], (float?)t["duration"] ?? 0));
            foreach (JObject child in node["children"] ?? new JArray())
            {
                var obj2 = com.AddChild(BuildChild(child, pkgName));
                // "gearDisplay":["c1",0]: shown only on those pages of this component's controller.
                var gear = child["gearDisplay"] as JArray;
                var ctl = gear != null ? com.GetController((string)gear[0]) : null;
                if (ctl == null) continue;
                ctl.gears.Add(new KeyValuePair<GObject, int[]>(obj2, gear.Skip(1).Select(t => (int)t).ToArray()));
                ctl.selectedIndex = ctl.selectedIndex;
            }
            // Text and icon set before the title and icon children existed go to them now.
            if (com is GButton btn)
            {
                if (btn.text != null) btn.text = btn.text;
                if (btn.icon != null) btn.icon = btn.icon;
            }
        }
    }
}
