// The launcher's input and output: finds an element on screen by its name (the x:Name of its XAML, or
// the field or property of a control or view that holds it), taps it, types text into it or toggles it,
// touches or holds it at a point, drags it, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Launcher
{
    public static class Screen
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The visible elements on screen, in tree order.</summary>
        public static List<Element> Shown(Element root)
        {
            var shown = new List<Element>();
            void Walk(Element e)
            {
                if (e is VisualElement v && !v.IsVisible) return;
                shown.Add(e);
                foreach (var child in ((IElementController)e).LogicalChildren) Walk(child);
            }
            if (root != null) Walk(root);
            return shown;
        }

        /// <summary>The names under which the elements on screen hold each other.</summary>
        static Dictionary<Element, string> Names(List<Element> shown)
        {
            var set = new HashSet<Element>(shown);
            var names = new Dictionary<Element, string>();
            foreach (var owner in shown)
                for (var type = owner.GetType(); type != null && type.Assembly != typeof(Element).Assembly; type = type.BaseType)
                {
                    foreach (var f in type.GetFields(Members).Where(f => typeof(Element).IsAssignableFrom(f.FieldType)))
                        if (f.GetValue(f.IsStatic ? null : owner) is Element e && set.Contains(e)) names.TryAdd(e, f.Name.TrimStart('_'));
                    foreach (var p in type.GetProperties(Members).Where(p => typeof(Element).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0 && p.GetMethod != null))
                        if (p.GetValue(p.GetMethod.IsStatic ? null : owner) is Element e && set.Contains(e)) names.TryAdd(e, p.Name.TrimStart('_'));
                }
            foreach (var e in shown.Where(e => !string.IsNullOrEmpty(e.StyleId) && !names.ContainsKey(e))) names[e] = e.StyleId;
            return names;
        }

        /// <summary>The element on screen of that name (a leading underscore of an x:Name may be left
        /// out), or else the button with that text.</summary>
        public static Element Find(Element root, string name)
        {
            var shown = Shown(root);
            name = name.TrimStart('_');
            return Names(shown).FirstOrDefault(n => n.Value == name).Key
                ?? shown.OfType<Button>().FirstOrDefault(b => b.Text == name);
        }

        public static void Tap(Element element, int index = 0)
        {
            switch (element)
            {
                case Button b: b.SendClicked(); return;
                case ImageButton b: b.SendClicked(); return;
                case ListView l: l.NotifyRowTapped(index, null); return;
            }
            for (Element e = element; e != null; e = e.Parent)
            {
                var tap = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
                if (tap == null) continue;
                tap.SendTapped((View)e);
                return;
            }
            throw new InvalidOperationException("nothing happens on a tap there");
        }

        public static void Type(Element element, string text)
        {
            switch (element)
            {
                case Entry e: e.Text = text; e.SendCompleted(); return;
                case SearchBar s: s.Text = text; s.OnSearchButtonPressed(); return;
                case Editor e: e.Text = text; e.SendCompleted(); return;
                case Picker p:
                    int i = p.Items.IndexOf(text);
                    if (i < 0) i = p.ItemsSource?.Cast<object>().Select(o => o?.ToString()).ToList().IndexOf(text) ?? -1;
                    if (i < 0) throw new InvalidOperationException("no item " + text);
                    p.SelectedIndex = i; return;
                case DatePicker d: d.Date = DateTime.Parse(text); return;
            }
            // A control that holds one entry or picker (such as the app's viwPicker) takes the text into it.
            var inner = Shown(element).Skip(1).Where(e => e is Entry || e is Picker || e is Editor || e is SearchBar).ToList();
            if (inner.Count == 1) { Type(inner[0], text); return; }
            throw new InvalidOperationException("no text can be typed there");
        }

        /// <summary>A touch or a hold at X, Y of the element, delivered as Android does: to the innermost
        /// control there that takes it (its SendTouch or SendHold), at the point in that control.</summary>
        public static void Touch(Element element, string gesture, double x, double y)
        {
            string send = "Send" + char.ToUpper(gesture[0]) + gesture.Substring(1);
            for (Element e = element; e != null; e = e.Parent)
            {
                var method = e.GetType().GetMethod(send, new[] { typeof(Point) });
                if (method != null) { method.Invoke(e, new object[] { new Point(x, y) }); return; }
                var scroll = e.Parent as ScrollView;
                x += ((e as VisualElement)?.X ?? 0) - (scroll?.ScrollX ?? 0);
                y += ((e as VisualElement)?.Y ?? 0) - (scroll?.ScrollY ?? 0);
            }
            throw new InvalidOperationException("nothing happens on a " + gesture + " there");
        }

        /// <summary>A drag of the element by DX, DY, through the pan gesture of the element or of one holding it.</summary>
        public static void Drag(Element element, double dx, double dy)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                IPanGestureController pan = (e as View)?.GestureRecognizers.OfType<PanGestureRecognizer>().FirstOrDefault();
                if (pan == null) continue;
                pan.SendPanStarted(e, 1);
                pan.SendPan(e, dx, dy, 1);
                pan.SendPanCompleted(e, 1);
                return;
            }
            throw new InvalidOperationException("nothing moves there");
        }

        public static void Toggle(Element element)
        {
            switch (element)
            {
                case Switch s: s.IsToggled = !s.IsToggled; return;
                case CheckBox c: c.IsChecked = !c.IsChecked; return;
            }
            var flag = element.GetType().GetProperties().FirstOrDefault(p => p.PropertyType == typeof(bool) && p.CanWrite
                && new[] { "isChecked", "IsChecked", "IsToggled" }.Contains(p.Name));
            if (flag == null) throw new InvalidOperationException("nothing toggles there");
            flag.SetValue(element, !(bool)flag.GetValue(element));
        }

        /// <summary>Prints the texts on screen, one element a line, with the name it goes by.</summary>
        public static void Print(Element root, TextWriter output)
        {
            var shown = Shown(root);
            var names = Names(shown);
            output.WriteLine("---- screen ----");
            foreach (var e in shown)
            {
                string text = e switch
                {
                    Label l => l.Text ?? l.FormattedText?.ToString(),
                    Button b => "[" + b.Text + "]",
                    Entry t => "<" + t.Text + ">",
                    Editor t => "<" + t.Text + ">",
                    SearchBar s => "<" + s.Text + ">",
                    Switch s => s.IsToggled ? "(on)" : "(off)",
                    CheckBox c => c.IsChecked ? "(x)" : "( )",
                    DatePicker d => "<" + d.Date.ToString(d.Format) + ">",
                    Picker p => "{" + (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : p.SelectedItem) + "}",
                    ListView l => string.Join(" | ", (l.ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>()).Select((o, i) => i + ": " + o)),
                    _ => null
                };
                if (string.IsNullOrEmpty(text)) continue;
                output.WriteLine(names.TryGetValue(e, out var name) ? Unique(e, name, names) + ": " + text : text);
            }
        }

        /// <summary>A name that several elements on screen share (such as the list of each picker) is
        /// replaced by that of the outermost named control holding that element alone.</summary>
        static string Unique(Element element, string name, Dictionary<Element, string> names)
        {
            if (names.Values.Count(n => n == name) == 1) return name;
            for (Element e = element.Parent; e != null; e = e.Parent)
                if (names.TryGetValue(e, out var holder))
                {
                    if (Shown(e).Count(i => i is Label || i is Button || i is Entry || i is Editor || i is SearchBar || i is Switch || i is CheckBox || i is Picker) > 1) break;
                    name = holder;
                }
            return name;
        }

        /// <summary>Runs one input line on the screen: tap NAME [ROW], type NAME TEXT, toggle NAME, touch NAME X Y,
        /// hold NAME X Y, drag NAME DX [DY], show.</summary>
        public static void Run(Element root, string line, TextWriter output)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            if (words[0] == "show") { Print(root, output); return; }
            if (words.Length < 2) throw new InvalidOperationException("usage: tap NAME [ROW] | type NAME TEXT | toggle NAME | touch NAME X Y | hold NAME X Y | drag NAME DX [DY] | show | back | quit");
            Element element = Find(root, words[1]) ?? throw new InvalidOperationException("no " + words[1] + " on screen");
            switch (words[0])
            {
                case "tap": Tap(element, words.Length > 2 ? int.Parse(words[2]) : 0); break;
                case "type": Type(element, words.Length > 2 ? words[2] : ""); break;
                case "toggle": Toggle(element); break;
                case "touch":
                case "hold":
                case "drag":
                    double[] at = (words.Length > 2 ? words[2] : "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => double.Parse(w, CultureInfo.InvariantCulture)).Concat(new[] { 0.0, 0.0 }).ToArray();
                    if (words[0] == "drag") Drag(element, at[0], at[1]); else Touch(element, words[0], at[0], at[1]);
                    break;
                default: throw new InvalidOperationException("unknown command " + words[0]);
            }
        }
    }
}
