// Stand-in for the device's screen (see HostSession.cs): the top page as text. Example:
//   Navigation: MainPage > Login_Page          (the navigation stack shown, bottom first)
//   Modal: (none)                              (modal stack)
//   Popups: (none)                             (popup stack; the last one is on top)
//   Page: Login_Page "Login"                   (the top page: its type and title)
//   Tabs: *Orders | Invoices                   (the TabbedPage shown; * marks the current tab)
//   Toolbar: [up] [tbSettings "Settings"]      (toolbar items: x:Name and text; [up] is the Up arrow
//                                              of a navigation page, [menu] opens a flyout page's menu)
//     Entry txtUserId: "" (placeholder "User ID")
//     CustButton btnLogin: "Login"
//     ListView lstCust: 2 rows
//       [0] SAMINC | Sample Inc
//   Alert: "Title" "Message" [OK] [Cancel]     (dialogs waiting for `answer`)
// Each visible element is shown with its type, x:Name (from the NameScopes of the page and its views)
// and value; layouts are not shown, views with a tap gesture are shown as "(tap)".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace SalesAnywhere.Host
{
    public sealed partial class HostSession
    {
        sealed class Seen
        {
            public Element Element;
            public string Name, Line;
            public List<Seen> Rows;
        }

        static readonly FieldInfo NamesField = typeof(NameScope).GetField("_names", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>The pages shown, outermost first: the top modal page (or MainPage) and the current
        /// pages inside it (navigation, tabs, the flyout when it is open, else the detail).</summary>
        static List<Page> Chain()
        {
            var chain = new List<Page>();
            var main = Application.Current?.MainPage;
            for (var p = main?.Navigation.ModalStack.LastOrDefault() ?? main; p != null;
                 p = p is FlyoutPage f ? (f.IsPresented ? f.Flyout : f.Detail) : (p as IPageContainer<Page>)?.CurrentPage)
                chain.Add(p);
            return chain;
        }

        static Page Top() => PopupNavigation.Instance.PopupStack.LastOrDefault() ?? Chain().LastOrDefault();

        static string PageName(Page p) => p is NavigationPage n ? "NavigationPage(" + PageName(n.CurrentPage) + ")" : p?.GetType().Name;

        static string Stack(IEnumerable<Page> pages) => pages.Any() ? string.Join(" > ", pages.Select(PageName)) : "(none)";

        static Dictionary<object, string> Names(IEnumerable<Element> owners)
        {
            var names = new Dictionary<object, string>();
            foreach (var owner in owners) AddNames(owner, names);
            return names;
        }

        static void AddNames(Element e, Dictionary<object, string> names)
        {
            if (NameScope.GetNameScope(e) is NameScope scope)
                foreach (var pair in (Dictionary<string, object>)NamesField.GetValue(scope))
                    if (!names.ContainsKey(pair.Value)) names[pair.Value] = pair.Key;
        }

        /// <summary>The navigation page whose toolbar shows the Up arrow (its stack is deeper than one page).</summary>
        static NavigationPage UpPage(List<Page> chain) => chain.OfType<NavigationPage>().LastOrDefault(n =>
            n.CurrentPage.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasNavigationBar(n.CurrentPage) && NavigationPage.GetHasBackButton(n.CurrentPage));

        static List<ToolbarItem> ToolbarItems() => Chain().SelectMany(p => p.ToolbarItems).ToList();

        string Render()
        {
            var top = Top();
            if (top == null) return "(no page)\n";
            var chain = Chain();
            var text = new StringBuilder();
            var nav = chain.OfType<NavigationPage>().LastOrDefault();
            text.AppendLine("Navigation: " + Stack(nav?.CurrentPage.Navigation.NavigationStack ?? new Page[0]));
            text.AppendLine("Modal: " + Stack(Application.Current.MainPage.Navigation.ModalStack));
            text.AppendLine("Popups: " + Stack(PopupNavigation.Instance.PopupStack));
            text.AppendLine("Page: " + PageName(top) + (string.IsNullOrEmpty(top.Title) ? "" : " " + Q(top.Title)) + (top.IsBusy ? " (busy)" : ""));
            if (!(top is Rg.Plugins.Popup.Pages.PopupPage))
            {
                if (chain.OfType<TabbedPage>().LastOrDefault() is TabbedPage tabs)
                    text.AppendLine("Tabs: " + string.Join(" | ", tabs.Children.Select(c => (c == tabs.CurrentPage ? "*" : "") + (string.IsNullOrEmpty(c.Title) ? c.GetType().Name : c.Title))));
                var names = Names(chain);
                var tools = ToolbarItems().Select(t => "[" + (names.TryGetValue(t, out var n) ? n + " " : "") + Q(t.Text) + (t.IsEnabled ? "" : " disabled") + "]").ToList();
                if (chain.OfType<FlyoutPage>().Any(f => !f.IsPresented)) tools.Insert(0, "[menu]");
                if (UpPage(chain) != null) tools.Insert(0, "[up]");
                if (tools.Count > 0) text.AppendLine("Toolbar: " + string.Join(" ", tools));
            }
            foreach (var item in Shown())
            {
                text.AppendLine("  " + item.Line);
                if (item.Rows != null)
                    for (int i = 0; i < item.Rows.Count; i++) text.AppendLine("    [" + i + "] " + item.Rows[i].Line);
            }
            foreach (var dialog in HeadlessPlatform.Dialogs)
                switch (dialog)
                {
                    case AlertArguments a: text.AppendLine("Alert: " + Q(a.Title) + " " + Q(a.Message) + " " + Buttons(a.Accept, a.Cancel)); break;
                    case ActionSheetArguments s: text.AppendLine("ActionSheet: " + Q(s.Title) + " " + Buttons(s.Buttons.Concat(new[] { s.Destruction, s.Cancel }).ToArray())); break;
                    case PromptArguments p: text.AppendLine("Prompt: " + Q(p.Title) + " " + Q(p.Message) + " (placeholder " + Q(p.Placeholder) + ", initial " + Q(p.InitialValue) + ") " + Buttons(p.Accept, p.Cancel)); break;
                }
            return text.ToString();
        }

        /// <summary>The visible elements of the top page, in order (a list's rows under it).</summary>
        List<Seen> Shown()
        {
            var items = new List<Seen>();
            Walk(Top(), new Dictionary<object, string>(), items);
            return items;
        }

        static void Walk(Element e, Dictionary<object, string> names, List<Seen> items)
        {
            if (e == null || e is VisualElement v && !v.IsVisible) return;
            AddNames(e, names);
            names.TryGetValue(e, out var name);
            if (e is ListView list)
            {
                var rows = HeadlessPlatform.Cells(list).Select(c => Row(c, names)).ToList();
                items.Add(new Seen { Element = e, Name = name, Line = Kind(e, name) + ": " + rows.Count + " rows", Rows = rows });
                return;
            }
            var line = Describe(e, name);
            if (line != null) items.Add(new Seen { Element = e, Name = name, Line = line });
            foreach (var child in ((IElementController)e).LogicalChildren) Walk(child, names, items);
        }

        static Seen Row(Cell cell, Dictionary<object, string> names)
        {
            var parts = new List<Seen>();
            AddNames(cell, names);
            if (cell is ViewCell viewCell) Walk(viewCell.View, names, parts);
            // The row's context actions (a long press on Android), found by `tap TEXT` but not shown.
            parts.AddRange(cell.ContextActions.Select(m => new Seen { Element = m, Line = Q(m.Text) }));
            return new Seen { Element = cell, Line = RowText(cell), Rows = parts };
        }

        static string RowText(Cell cell)
        {
            switch (cell)
            {
                case TextCell t: return string.IsNullOrEmpty(t.Detail) ? t.Text : t.Text + " | " + t.Detail;
                case SwitchCell s: return s.Text + " | " + (s.On ? "on" : "off");
                case EntryCell en: return en.Label + " | " + en.Text;
                case ViewCell v:
                    var parts = new List<Seen>();
                    Walk(v.View, new Dictionary<object, string>(), parts);
                    return string.Join(" | ", parts.Select(p => Value(p.Element)).Where(s => !string.IsNullOrEmpty(s)));
                default: return cell.GetType().Name;
            }
        }

        static string Kind(Element e, string name) => e.GetType().Name + (name == null ? "" : " " + name);

        static string Describe(Element e, string name)
        {
            var kind = Kind(e, name);
            var off = e is VisualElement v && !v.IsEnabled ? " [disabled]" : "";
            switch (e)
            {
                case Entry x: return kind + ": " + Q(x.Text) + (string.IsNullOrEmpty(x.Placeholder) ? "" : " (placeholder " + Q(x.Placeholder) + ")") + (x.IsPassword ? " (password)" : "") + (x.IsReadOnly ? " [read-only]" : "") + off;
                case InputView x: return kind + ": " + Q(x.Text) + (string.IsNullOrEmpty(x.Placeholder) ? "" : " (placeholder " + Q(x.Placeholder) + ")") + off;
                case Picker x: return kind + ": " + Q(Value(x)) + (string.IsNullOrEmpty(x.Title) ? "" : " (title " + Q(x.Title) + ")") + " of [" + string.Join(" | ", x.Items) + "]" + off;
                case Label _: case Button _: return kind + ": " + Q(Value(e)) + off;
                case Switch _: case CheckBox _: case DatePicker _: case TimePicker _: case Stepper _: case Slider _:
                    return kind + ": " + Value(e) + off;
                case ActivityIndicator x: return x.IsRunning ? kind + ": running" : null;
                case ImageButton _: return kind + off;
                case SignaturePad.Forms.SignaturePadView x: return kind + ": " + x.Strokes.Count + " strokes";
                case View x when x.GestureRecognizers.OfType<TapGestureRecognizer>().Any(): return kind + " (tap)" + off;
                case Image _ when name != null: return kind;
                default: return null;
            }
        }

        static string Value(Element e)
        {
            switch (e)
            {
                case Label x: return x.Text ?? x.FormattedText?.ToString();
                case MenuItem x: return x.Text;
                case Button x: return x.Text;
                case InputView x: return x.Text;
                case Switch x: return x.IsToggled ? "on" : "off";
                case CheckBox x: return x.IsChecked ? "checked" : "unchecked";
                case Picker x: return x.SelectedIndex >= 0 && x.SelectedIndex < x.Items.Count ? x.Items[x.SelectedIndex] : "";
                case DatePicker x: return x.Date.ToString("yyyy-MM-dd");
                case TimePicker x: return x.Time.ToString(@"hh\:mm");
                case Stepper x: return x.Value.ToString();
                case Slider x: return x.Value.ToString();
                default: return null;
            }
        }

        /// <summary>The element on the top page (or in a list row) with this x:Name, else with this text
        /// (or Entry placeholder), exact first, then ignoring case, then one line of a text, else the first of this type.
        /// KEY/TYPE is the first element of that type from the one KEY finds on (a row's entry, the box after a label).</summary>
        Element Find(string key)
        {
            var all = new List<Seen>();
            foreach (var item in Shown()) { all.Add(item); if (item.Rows != null) foreach (var row in item.Rows) { all.Add(row); all.AddRange(row.Rows); } }
            string Text(Seen i) => i.Element is Entry en && string.IsNullOrEmpty(en.Text) ? en.Placeholder : i.Element is Cell c ? RowText(c) : Value(i.Element);
            int slash = key.LastIndexOf('/');
            var type = slash > 0 ? key.Substring(slash + 1) : null;
            if (type != null && all.Any(i => i.Element.GetType().Name == type))
            {
                var from = Find(key.Substring(0, slash));
                return all.Skip(all.FindIndex(i => i.Element == from)).FirstOrDefault(i => i.Element.GetType().Name == type)?.Element
                    ?? throw new CommandError("no " + type + " from " + key.Substring(0, slash));
            }
            return (all.FirstOrDefault(i => i.Name == key)
                ?? all.FirstOrDefault(i => Text(i) == key)
                ?? all.FirstOrDefault(i => string.Equals(Text(i), key, StringComparison.OrdinalIgnoreCase))
                ?? all.FirstOrDefault(i => Text(i)?.Split('\n').Contains(key) == true)
                ?? all.FirstOrDefault(i => i.Element.GetType().Name == key))?.Element
                ?? throw new CommandError("nothing named or showing " + key);
        }

        string Who(Element e) => Kind(e, Names(new[] { Top() }).TryGetValue(e, out var n) ? n : null);

        static string Q(string s) => "\"" + (s ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";

        static string Buttons(params string[] buttons) => string.Join(" ", buttons.Where(b => b != null).Select(b => "[" + b + "]"));
    }
}
