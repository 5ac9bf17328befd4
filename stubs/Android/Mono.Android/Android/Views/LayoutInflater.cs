// Stand-in of Android.Views.LayoutInflater and MenuInflater: builds views and menus from the app's layout and menu XML;
// the element name gives the class (a stand-in widget, or the app's own view with its (Context, IAttributeSet) constructor).
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly Dictionary<string, Type> types = new();

        LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }

        /// <summary>
        /// A null context falls back to the application context here, while Android's From calls
        /// into the context and throws.
        /// </summary>
        public static LayoutInflater From(Context? context) => new(context ?? Android.App.Application.Context);

        public View Inflate(int resource, ViewGroup? root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup? root, bool attachToRoot)
        {
            var element = Load(resource);
            if (element.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                AddChildren(element, root);
                return root;
            }
            var view = Create(element);
            if (root != null && attachToRoot) { root.AddView(view); return root; }
            // With a root but attachToRoot false, Android still gives the view layout parameters
            // generated by that root; here the root is ignored.
            return view;
        }

        internal static XElement Load(int resource)
        {
            var path = Android.Content.Res.Resources.Shared.FilePath(resource) ?? throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{resource:x}");
            return XDocument.Load(path).Root!;
        }

        View Create(XElement element)
        {
            if (element.Name.LocalName == "include")
            {
                var layout = Android.Content.Res.Resources.Shared.IdOf((string)element.Attribute("layout")!);
                var included = Create(Load(layout));
                // Only the id carries over from the include tag here; Android also applies the
                // tag's visibility and layout_ attributes to the included view.
                var id = new XmlAttributeSet(element).GetAttributeResourceValue(XmlAttributeSet.AndroidNs, "id", View.NoId);
                if (id != View.NoId) included.Id = id;
                return included;
            }
            var name = element.Name.LocalName == "view" ? (string)element.Attribute("class")! : element.Name.LocalName;
            var type = FindType(name) ?? throw new InflateException($"Error inflating class {name}");
            var view = (View)Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, [Context, new XmlAttributeSet(element)], null)!;
            if (view is ViewGroup group) AddChildren(element, group);
            view.OnFinishInflate();
            return view;
        }

        void AddChildren(XElement element, ViewGroup parent)
        {
            // The requestFocus and tag elements are skipped without effect here; Android focuses
            // the parent or sets a tag on it.
            foreach (var child in element.Elements())
                if (child.Name.LocalName is not ("requestFocus" or "tag")) parent.AddView(Create(child));
        }

        static Type? FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var t)) return t;
                var simple = name[(name.LastIndexOf('.') + 1)..];
                // Android tries the android.view and android.widget prefixes for a bare name and
                // matches case-sensitively; here a full name matches in any case across the loaded
                // assemblies, and failing that, the last dotted part matches a public view type of
                // this library.
                t = AllAssemblies().SelectMany(Types).FirstOrDefault(x => typeof(View).IsAssignableFrom(x) && string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase))
                    ?? Types(typeof(View).Assembly).FirstOrDefault(x => typeof(View).IsAssignableFrom(x) && x.Name == simple && x.IsPublic);
                if (t != null) types[name] = t;
                return t;
            }
        }

        static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.OfType<Type>(); }
        }

        static IEnumerable<Assembly> AllAssemblies()
        {
            var seen = AppDomain.CurrentDomain.GetAssemblies().ToList();
            foreach (var a in seen.ToList())
                foreach (var r in a.GetReferencedAssemblies())
                    if (!seen.Any(s => s.GetName().Name == r.Name))
                        try { seen.Add(Assembly.Load(r)); } catch (Exception) { }
            return seen;
        }
    }

    public class InflateException(string message) : Exception(message);

    public class MenuInflater(Context context) : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu) => Add(LayoutInflater.Load(menuRes), (StandInMenu)menu);

        static void Add(XElement element, StandInMenu menu)
        {
            foreach (var e in element.Elements())
            {
                // Attributes on the group, such as visible or enabled, are not applied to its
                // items here, unlike Android.
                if (e.Name.LocalName == "group") { Add(e, menu); continue; }
                if (e.Name.LocalName != "item") continue;
                var a = new XmlAttributeSet(e);
                var item = new StandInMenu.Item(a.GetAttributeResourceValue(XmlAttributeSet.AndroidNs, "id", 0))
                {
                    Title = XmlAttributeSet.Text(a, "title"),
                    Icon = a.GetAttributeResourceValue(XmlAttributeSet.AndroidNs, "icon", 0),
                };
                item.SetEnabled(a.GetAttributeBooleanValue(XmlAttributeSet.AndroidNs, "enabled", true));
                item.SetVisible(a.GetAttributeBooleanValue(XmlAttributeSet.AndroidNs, "visible", true));
                item.SetChecked(a.GetAttributeBooleanValue(XmlAttributeSet.AndroidNs, "checked", false));
                // A menu nested inside the item is never read, so no submenu is made; Android
                // inflates it.
                menu.Items.Add(item);
            }
        }
    }

    public interface IMenu
    {
        IMenuItem? FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
        bool PerformIdentifierAction(int id, int flags);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string? Title { get; }
        bool IsEnabled { get; }
        bool IsVisible { get; }
        bool IsChecked { get; }
        IMenuItem SetTitle(string? title);
        IMenuItem SetTitle(int titleRes);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetChecked(bool isChecked);
    }

    /// <summary>A menu; the widget that shows it (tool bar, bottom navigation) handles its items' actions.</summary>
    internal sealed class StandInMenu : Java.Lang.Object, IMenu
    {
        internal readonly List<Item> Items = new();
        internal Func<IMenuItem, bool>? ItemAction;

        public IMenuItem? FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
        public void Clear() => Items.Clear();

        /// <summary>What a tap on the item does (the device calls it).</summary>
        public bool PerformIdentifierAction(int id, int flags) =>
            FindItem(id) is { IsEnabled: true, IsVisible: true } item && (ItemAction?.Invoke(item) ?? false);

        internal sealed class Item(int id) : Java.Lang.Object, IMenuItem
        {
            public int ItemId { get; } = id;
            public string? Title { get; set; }
            public int Icon { get; set; }
            public bool IsEnabled { get; private set; } = true;
            public bool IsVisible { get; private set; } = true;
            public bool IsChecked { get; private set; }
            public IMenuItem SetTitle(string? title) { Title = title; return this; }
            public IMenuItem SetTitle(int titleRes) { Title = Android.Content.Res.Resources.Shared.GetString(titleRes); return this; }
            public IMenuItem SetIcon(int iconRes) { Icon = iconRes; return this; }
            public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
            public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
            public IMenuItem SetChecked(bool isChecked) { IsChecked = isChecked; return this; }
            public override string ToString() => Title ?? "";
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
        int AttributeCount { get; }
        string? GetAttributeName(int index);
        string? GetAttributeValue(int index);
        string? GetAttributeValue(string? namespaceURI, string? name);
        int GetAttributeResourceValue(string? namespaceURI, string? attribute, int defaultValue);
        bool GetAttributeBooleanValue(string? namespaceURI, string? attribute, bool defaultValue);
        int GetAttributeIntValue(string? namespaceURI, string? attribute, int defaultValue);
    }

    /// <summary>The attributes of one element of a layout file; references (@id/..., @string/...) resolve through the app's resources.</summary>
    internal sealed class XmlAttributeSet(XElement element) : IAttributeSet
    {
        public const string AndroidNs = "http://schemas.android.com/apk/res/android";
        public const string AppNs = "http://schemas.android.com/apk/res-auto";
        static Android.Content.Res.Resources Res => Android.Content.Res.Resources.Shared;
        readonly XAttribute[] attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray();

        public int AttributeCount => attributes.Length;
        public string? GetAttributeName(int index) => attributes[index].Name.LocalName;
        public string? GetAttributeValue(int index) => attributes[index].Value;
        public string? GetAttributeValue(string? ns, string? name) => (string?)element.Attribute(XName.Get(name!, ns ?? ""));

        public int GetAttributeResourceValue(string? ns, string? attribute, int defaultValue)
        {
            var v = GetAttributeValue(ns, attribute);
            return v != null && v.StartsWith('@') && Res.IdOf(v) is var id && id != 0 ? id : defaultValue;
        }

        public bool GetAttributeBooleanValue(string? ns, string? attribute, bool defaultValue)
        {
            var v = GetAttributeValue(ns, attribute);
            return v == null ? defaultValue : Res.Resolve(v) == "true";
        }

        public int GetAttributeIntValue(string? ns, string? attribute, int defaultValue)
        {
            var v = GetAttributeValue(ns, attribute);
            return v != null && int.TryParse(Res.Resolve(v), out var n) ? n : defaultValue;
        }

        /// <summary>The text of an android: attribute, with a string reference resolved.</summary>
        public static string? Text(IAttributeSet? attrs, string name)
        {
            var v = attrs?.GetAttributeValue(AndroidNs, name);
            return v == null ? null : Res.Resolve(v);
        }
    }
}
