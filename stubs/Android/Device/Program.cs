// The device (stand-in of the Android host): starts the installed app as Android does and plays a user's actions, one text line each.
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.OS;
using Environment = System.Environment;
using Android.Views;
using Android.Widget;
using AndroidStandIn;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Navigation;
using Google.Android.Material.Tabs;

namespace AndroidDevice;

static class Program
{
    static readonly TextWriter Out = Console.Out;
    static int errors;
    static View? touched;
    static long downTime, eventTime;
    static int toastsSeen, intentsSeen;
    static string top = "";
    static int pace = 600;
    static long lastAction;
    static UsageLog.UsageLogReceiver? receiver;
    static Machine.EmbroideryMachine? machine;

    public static int Main(string[] args)
    {
        var options = new Dictionary<string, string>();
        string? script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--no-machine") options["no-machine"] = "";
            else if (args[i].StartsWith("--") && i + 1 < args.Length) options[args[i][2..]] = args[++i];
            else script = args[i];
        }
        // a folder left out is a new one in the temp folder (the data root stays there after the run, the others go)
        var made = new List<string>();
        string Folder(string key)
        {
            if (options.TryGetValue(key, out var given)) return Directory.CreateDirectory(given).FullName;
            var temp = Directory.CreateTempSubdirectory("device-" + key).FullName;
            if (key != "data") made.Add(temp);
            return temp;
        }

        // the device: the app's private data, the pictures, the camera
        Device.DataRoot = Folder("data");
        Device.GalleryFolder = Folder("gallery");
        if (options.TryGetValue("pace", out var ms)) pace = int.Parse(ms);
        if (options.TryGetValue("camera", out var camera)) Device.CameraPhoto = Path.GetFullPath(camera);
        foreach (var permission in options.GetValueOrDefault("deny", "").Split(',', StringSplitOptions.RemoveEmptyEntries)) Device.DeniedPermissions.Add(permission);
        Out.WriteLine($"device: data {Device.DataRoot}, gallery {Device.GalleryFolder}");

        // the machine on the network and the usage-log server, for this run; the app's two settings point at them
        if (!options.ContainsKey("no-machine"))
        {
            machine = Machine.EmbroideryMachine.Start(options.GetValueOrDefault("machine", "Machine"), options.GetValueOrDefault("machine-mac", "02005E000001"),
                int.Parse(options.GetValueOrDefault("machine-total", "1048576")), int.Parse(options.GetValueOrDefault("machine-free", "1048576")), Folder("machine-folder"),
                options.TryGetValue("machine-address", out var address) ? System.Net.IPAddress.Parse(address) : null);
            Environment.SetEnvironmentVariable("EMB_SEARCH_ADDRESS", machine.Address.ToString());
            Out.WriteLine($"machine: \"{options.GetValueOrDefault("machine", "Machine")}\" at {machine.Address}");
        }
        // none: the search goes to a loopback address where no machine answers, never to a broadcast address
        else Environment.SetEnvironmentVariable("EMB_SEARCH_ADDRESS", "127.0.0.1");
        receiver = UsageLog.UsageLogReceiver.Start(0, options.GetValueOrDefault("usage-folder"));
        Environment.SetEnvironmentVariable("USAGE_LOG_URL", receiver.Url);
        Out.WriteLine($"usage-log receiver: {receiver.Url}");

        try
        {
            Start();
            using var input = script != null ? new StreamReader(script) : Console.In;
            while (Device.Activities.Count > 0 && input.ReadLine() is { } line)
            {
                var words = Split(line);
                if (words.Count == 0 || words[0].StartsWith('#')) continue;
                Out.WriteLine("> " + line.Trim());
                if (words[0] == "quit") break;
                try { Run(words); }
                catch (UserError e) { errors++; Out.WriteLine("error: " + e.Message); }
                Settle(100, 3000);
                // a user acts on what the screen shows: the pace counts from when it went quiet
                if (UserActions.Contains(words[0]) || words[0] == "wait") lastAction = Environment.TickCount64;
                ShowTop();
            }
        }
        catch (Exception e)
        {
            Out.WriteLine($"crash: {e.GetType().Name}: {e.Message}");
            Console.Error.WriteLine(e);
            return 2;
        }
        finally
        {
            machine?.Stop();
            receiver.Stop();
            made.ForEach(folder => Directory.Delete(folder, true));
        }
        return errors > 0 ? 1 : 0;
    }

    /// <summary>What Android does at a tap on the app's icon: the main thread, the Application, then the launcher activity.</summary>
    static void Start()
    {
        var package = XDocument.Load(Device.ManifestPath).Root!.Attribute("package")!.Value;
        // Android runs the app from its installed package; here the app's code is taken from the
        // DLL beside this program whose name matches the manifest's package, compared without
        // regard to case.
        var file = Directory.GetFiles(AppContext.BaseDirectory, "*.dll").First(f => Path.GetFileNameWithoutExtension(f).Equals(package, StringComparison.OrdinalIgnoreCase));
        var types = Assembly.Load(Path.GetFileNameWithoutExtension(file)).GetTypes();
        // Android reads the Application class and launcher activity from the manifest; here they
        // are found by attributes. Single throws unless exactly one type of each is present,
        // whereas Android allows several launcher activities.
        var application = types.Single(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
        var launcher = types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        Looper.PrepareMainLooper();
        ((Application)Activator.CreateInstance(application)!).OnCreate();
        Device.Launch(launcher);
        Settle(100, 10000);
        lastAction = Environment.TickCount64;
        ShowTop();
    }

    static readonly HashSet<string> UserActions = ["tap", "nav", "type", "choose", "tab", "menu", "seek", "answer", "down", "stroke", "pinch", "back"];

    static void Run(List<string> w)
    {
        // a user's hand: one action at least the pace after the screen settled from the last (the device runs on meanwhile)
        if (UserActions.Contains(w[0]))
        {
            long due = lastAction + pace - Environment.TickCount64;
            if (due > 0) Looper.MainLooper.RunUntil(() => false, TimeSpan.FromMilliseconds(due));
        }
        switch (w[0])
        {
            case "tap" when w.Count is 2 or 3:
                if (w.Count == 2 && Links(Device.Screen).FirstOrDefault(l => l.Text == w[1]) is { View: not null } link) link.Span.OnClick(link.View);
                else Tap(Find(w[1], w.Count == 3 ? Int(w[2]) : 0));
                break;
            case "nav" when w.Count == 1:
                var bar = Shown(Device.Screen).OfType<Toolbar>().FirstOrDefault(t => t.GetChildAt(0) is ImageButton { Id: View.NoId })
                    ?? throw new UserError("no title bar with a back button");
                Tap(bar.GetChildAt(0)!);
                break;
            case "type" when w.Count >= 2:
                var field = Find(w[1], 0) as EditText ?? throw new UserError($"{w[1]} is not a text field");
                Tap(field);
                field.RequestFocus();
                field.Text = string.Join(' ', w.Skip(2));
                field.SetSelection(field.Text.Length);
                break;
            case "choose" when w.Count == 3:
                var list = w[1] == "-" ? Shown(Device.Screen).OfType<RecyclerView>().FirstOrDefault() ?? throw new UserError("no list on screen") : Find(w[1], 0);
                Tap(Item(list as ViewGroup ?? throw new UserError($"{w[1]} is not a list"), w[2]));
                break;
            case "tab" when w.Count == 3:
                Tap(Item(Find(w[1], 0) as TabLayout ?? throw new UserError($"{w[1]} is not a tab bar"), w[2]));
                break;
            case "menu" when w.Count == 2:
                Menu(w[1]);
                break;
            case "seek" when w.Count == 3:
                var seek = Find(w[1], 0) as SeekBar ?? throw new UserError($"{w[1]} is not a seek bar");
                float x = seek.Width * (float)(Int(w[2]) - seek.Min) / Math.Max(1, seek.Max - seek.Min);
                Touch(seek, MotionEventActions.Down, x, seek.Height / 2f);
                Touch(seek, MotionEventActions.Up, x, seek.Height / 2f);
                break;
            case "answer" when w.Count == 2:
                var button = w[1] switch { "positive" => "button1", "negative" => "button2", "neutral" => "button3", _ => throw new UserError("answer positive, negative or neutral") };
                if (Device.Dialogs.Count == 0) throw new UserError("no dialog on screen");
                Tap(Find(button, 0));
                break;
            case "down" when w.Count == 4:
                touched = Find(w[1], 0);
                Touch(touched, MotionEventActions.Down, Float(w[2]), Float(w[3]));
                break;
            case "move" when w.Count >= 3 && w.Count % 2 == 1:
                for (int i = 1; i < w.Count; i += 2) Touch(touched ?? throw new UserError("move comes after down"), MotionEventActions.Move, Float(w[i]), Float(w[i + 1]));
                break;
            case "up" when w.Count == 3:
                Touch(touched ?? throw new UserError("up comes after down"), MotionEventActions.Up, Float(w[1]), Float(w[2]));
                touched = null;
                break;
            case "stroke" when w.Count >= 6 && w.Count % 2 == 0:
                // a finger's path: moves of at most 10 px between the given points
                var canvas = Find(w[1], 0);
                float x0 = Float(w[2]), y0 = Float(w[3]);
                Touch(canvas, MotionEventActions.Down, x0, y0);
                for (int i = 4; i < w.Count; i += 2)
                {
                    float x1 = Float(w[i]), y1 = Float(w[i + 1]);
                    int steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(x1 - x0), Math.Abs(y1 - y0)) / 10));
                    for (int k = 1; k <= steps; k++) Touch(canvas, MotionEventActions.Move, x0 + (x1 - x0) * k / steps, y0 + (y1 - y0) * k / steps);
                    (x0, y0) = (x1, y1);
                }
                Touch(canvas, MotionEventActions.Up, x0, y0);
                break;
            case "pinch" when w.Count == 10:
                // two fingers: the first down, the second down, both moved together in steps of at most 10 px, the second up, the first up
                var pinched = Find(w[1], 0);
                var at = w.Skip(2).Select(Float).ToArray();
                int n = Math.Max(1, (int)Math.Ceiling(Enumerable.Range(0, 4).Max(i => Math.Abs(at[i + 4] - at[i])) / 10));
                float[] Xs(int k) => [at[0] + (at[4] - at[0]) * k / n, at[2] + (at[6] - at[2]) * k / n];
                float[] Ys(int k) => [at[1] + (at[5] - at[1]) * k / n, at[3] + (at[7] - at[3]) * k / n];
                Touch(pinched, MotionEventActions.Down, at[0], at[1]);
                Touch(pinched, MotionEventActions.Pointer2Down, Xs(0), Ys(0));
                for (int k = 1; k <= n; k++) Touch(pinched, MotionEventActions.Move, Xs(k), Ys(k));
                Touch(pinched, MotionEventActions.Pointer2Up, Xs(n), Ys(n));
                Touch(pinched, MotionEventActions.Up, at[4], at[5]);
                break;
            case "back" when w.Count == 1:
                Device.PressBack();
                break;
            case "wait" when w.Count == 2 && !int.TryParse(w[1], out _):
                // until a view with that name is shown on top (what the app loads in the background), at most 10 s
                Looper.MainLooper.RunUntil(() => Shown(Device.Screen).Any(v => IdName(v) == w[1] || IdName(v) == "android:" + w[1] || v is TextView t && t.Text == w[1]), TimeSpan.FromSeconds(10));
                Find(w[1], 0);
                break;
            case "wait" when w.Count is 1 or 2:
                if (w.Count == 2) Looper.MainLooper.RunUntil(() => false, TimeSpan.FromMilliseconds(Int(w[1])));
                Settle(500, 30000);
                break;
            case "screen" when w.Count == 1:
                Out.WriteLine(top);
                if (Device.Screen?.FindViewById(Android.Resource.Id.Content) is ViewGroup content)
                    for (int i = 0; i < content.ChildCount; i++) Print(content.GetChildAt(i)!, 1);
                break;
            case "toasts" when w.Count == 1:
                var toasts = Device.Toasts.ToList();
                foreach (var t in toasts.Skip(toastsSeen)) Out.WriteLine("toast: " + Text(t));
                toastsSeen = toasts.Count;
                break;
            case "intents" when w.Count == 1:
                var intents = Device.StartedIntents.ToList();
                foreach (var i in intents.Skip(intentsSeen)) Out.WriteLine($"intent: {i.Action} {i.Data}");
                intentsSeen = intents.Count;
                break;
            case "png" when w.Count == 3:
                var view = Find(w[1], 0);
                var save = view.GetType().GetMethod("SavePng", [typeof(string)]) ?? throw new UserError($"{w[1]} ({view.GetType().Name}) is not a canvas");
                save.Invoke(view, [Path.GetFullPath(w[2])]);
                Out.WriteLine($"saved {w[2]} ({view.Width}x{view.Height})");
                break;
            case "uploads" when w.Count is 1 or 2:
                int count = w.Count == 2 ? Int(w[1]) : 0;
                for (long end = Environment.TickCount64 + 10000; receiver!.Uploads.Count < count && Environment.TickCount64 < end;)
                    Looper.MainLooper.RunUntil(() => false, TimeSpan.FromMilliseconds(50));
                foreach (var u in receiver!.Uploads) Out.WriteLine($"upload: {u.Body}");
                break;
            case "machine" when w.Count == 2 && w[1] == "off":
                // the machine leaves the network (switched off): no more answers to searches or uploads
                machine?.Stop();
                machine = null;
                break;
            default:
                throw new UserError("unknown command (see README: tap, nav, type, choose, tab, menu, seek, answer, down, move, up, stroke, pinch, back, wait, screen, toasts, intents, png, uploads, machine off, quit)");
        }
    }

    /// <summary>Runs the main loop until it has run nothing for the quiet time (or the cap is reached).</summary>
    static void Settle(int quietMs, int capMs)
    {
        var loop = Looper.MainLooper;
        long end = Environment.TickCount64 + capMs;
        while (true)
        {
            loop.RunUntilIdle();
            long before = loop.Dispatched;
            loop.RunUntil(() => false, TimeSpan.FromMilliseconds(quietMs));
            if (loop.Dispatched == before || Environment.TickCount64 >= end) return;
        }
    }

    /// <summary>Tells when what is on top changes: another activity or dialog, or the app closed.</summary>
    static void ShowTop()
    {
        var activity = Device.Activities.LastOrDefault();
        var dialog = Device.Dialogs.LastOrDefault();
        var now = activity == null ? "app closed" : dialog != null ? $"dialog {dialog.GetType().Name} over {activity.GetType().Name}" : "activity " + activity.GetType().Name;
        if (now != top) Out.WriteLine("= " + now);
        top = now;
    }

    static void Tap(View view)
    {
        if (!view.Enabled) throw new UserError($"{IdName(view)} is disabled");
        Device.Tap(view);
    }

    static void Touch(View view, MotionEventActions action, float x, float y)
    {
        // Later events advance the time by a fixed 16 ms rather than reading the clock as a real
        // touch screen does, so a gesture's speed depends only on its number of steps.
        if (action == MotionEventActions.Down) downTime = eventTime = SystemClock.UptimeMillis();
        else eventTime += 16;
        view.DispatchTouchEvent(MotionEvent.Obtain(downTime, eventTime, action, x, y, 0));
    }

    static void Touch(View view, MotionEventActions action, float[] xs, float[] ys)
    {
        eventTime += 16;
        view.DispatchTouchEvent(MotionEvent.Obtain(downTime, eventTime, action, xs, ys));
    }

    /// <summary>A toolbar's or navigation bar's menu item, by id name or title.</summary>
    static void Menu(string name)
    {
        foreach (var v in Shown(Device.Screen))
        {
            var menu = v switch { Toolbar t => t.Menu, NavigationBarView n => n.Menu, _ => null };
            for (int i = 0; i < (menu?.Size() ?? 0); i++)
                if (menu!.GetItem(i) is var item && (IdName(v, item.ItemId) == name || item.Title == name))
                {
                    if (!menu.PerformIdentifierAction(item.ItemId, 0)) Out.WriteLine($"({name} did nothing)");
                    return;
                }
        }
        throw new UserError($"no menu item {name} on screen");
    }

    /// <summary>The shown item of a list or tab bar at an index (from 0), or the one showing the text.</summary>
    static View Item(ViewGroup list, string which)
    {
        var items = Enumerable.Range(0, list.ChildCount).Select(i => list.GetChildAt(i)!).Where(c => c.Visibility == ViewStates.Visible).ToList();
        if (int.TryParse(which, out int index))
            return index >= 0 && index < items.Count ? items[index] : throw new UserError($"{IdName(list)} has {items.Count} items");
        return items.FirstOrDefault(i => Shown(i).OfType<TextView>().Any(t => t.Text == which)) ?? throw new UserError($"no item \"{which}\" in {IdName(list)}");
    }

    /// <summary>The n-th (from 0) shown view on top with the id name (android:... ids also without the prefix), else with the text.</summary>
    static View Find(string name, int n)
    {
        var shown = Shown(Device.Screen).ToList();
        var found = shown.Where(v => IdName(v) == name || IdName(v) == "android:" + name).ToList();
        if (found.Count == 0) found = shown.Where(v => v is TextView t && t.Text == name).ToList();
        return n < found.Count ? found[n] : throw new UserError(found.Count == 0 ? $"no view {name} on screen" : $"only {found.Count} views {name} on screen");
    }

    /// <summary>The linked pieces (ClickableSpan) of the shown texts: what a tap on that piece of text clicks.</summary>
    static IEnumerable<(TextView View, Android.Text.Style.ClickableSpan Span, string Text)> Links(View? root) =>
        from t in Shown(root).OfType<TextView>()
        let spanned = t.TextFormatted as Android.Text.ISpanned
        where t.MovementMethod is Android.Text.Method.LinkMovementMethod && spanned != null
        from span in spanned.GetSpans(0, spanned.Length(), null).OfType<Android.Text.Style.ClickableSpan>()
        select (t, span, t.Text[spanned.GetSpanStart(span)..spanned.GetSpanEnd(span)]);

    static IEnumerable<View> Shown(View? view)
    {
        if (view == null || view.Visibility != ViewStates.Visible) yield break;
        yield return view;
        if (view is ViewGroup g)
            for (int i = 0; i < g.ChildCount; i++)
                foreach (var v in Shown(g.GetChildAt(i))) yield return v;
    }

    /// <summary>One line a view: id, type, text, state; its shown children below it, indented.</summary>
    static void Print(View view, int depth)
    {
        if (view.Visibility != ViewStates.Visible) return;
        var parts = new List<string> { IdName(view), view.GetType().Name };
        if (view is TextView t) parts.Add(t.Text.Length > 0 ? Text(t.Text) : t.Hint != null ? "hint " + Text(t.Hint) : "\"\"");
        if (view is CompoundButton c) parts.Add(c.Checked ? "checked" : "unchecked");
        if (view is ProgressBar p) parts.Add($"{p.Progress} of {p.Min}..{p.Max}");
        if (view is Toolbar bar) parts.Add(Text(bar.Title ?? "") + Items(view, bar.Menu, -1));
        if (view is NavigationBarView nav) parts.Add(Items(view, nav.Menu, nav.SelectedItemId).TrimStart());
        if (view is TabLayout tabs) parts.Add($"tab {tabs.SelectedTabPosition} selected");
        if (view is RecyclerView list) parts.Add($"{list.ChildCount} items");
        if (view is ImageView { ImageBitmap: { } bitmap }) parts.Add($"image {bitmap.Width}x{bitmap.Height}");
        if (!view.Enabled) parts.Add("disabled");
        if (view.Selected) parts.Add("selected");
        Out.WriteLine(new string(' ', depth * 2 - 2) + string.Join(' ', parts));
        if (view is TextView) foreach (var link in Links(view)) Out.WriteLine(new string(' ', depth * 2) + "link " + Text(link.Text));
        if (view is ViewGroup g)
            for (int i = 0; i < g.ChildCount; i++) Print(g.GetChildAt(i)!, depth + 1);
    }

    static string Items(View view, IMenu menu, int selected) => menu.Size() == 0 ? "" :
        " menu " + string.Join(',', Enumerable.Range(0, menu.Size()).Select(i => menu.GetItem(i)).Where(m => m.IsVisible)
            .Select(m => IdName(view, m.ItemId) + (m.Title is { Length: > 0 } title ? $"({title})" : "") + (m.ItemId == selected ? "*" : "")));

    static string IdName(View view) => view.Id == View.NoId ? "-" : IdName(view, view.Id);

    static string IdName(View view, int id)
    {
        try { return view.Resources.GetResourceEntryName(id); }
        catch (Android.Content.Res.Resources.NotFoundException) { return $"#{id:x}"; }
    }

    static string Text(string s)
    {
        s = s.Replace("\n", "\\n");
        return "\"" + (s.Length > 80 ? s[..80] + "..." : s) + "\"";
    }

    static int Int(string s) => int.TryParse(s, out int v) ? v : throw new UserError($"{s} is not a whole number");
    static float Float(string s) => float.TryParse(s, CultureInfo.InvariantCulture, out float v) ? v : throw new UserError($"{s} is not a number");

    /// <summary>Words of a command line; "double quotes" keep spaces in one word.</summary>
    static List<string> Split(string line)
    {
        var words = new List<string>();
        for (int i = 0; i < line.Length;)
        {
            if (char.IsWhiteSpace(line[i])) { i++; continue; }
            int end;
            if (line[i] == '"') { end = line.IndexOf('"', i + 1); if (end < 0) end = line.Length; words.Add(line[(i + 1)..end]); i = end + 1; continue; }
            end = i;
            while (end < line.Length && !char.IsWhiteSpace(line[end])) end++;
            words.Add(line[i..end]);
            i = end;
        }
        return words;
    }

    sealed class UserError(string message) : Exception(message);
}
