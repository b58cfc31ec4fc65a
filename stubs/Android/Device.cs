// Stand-in for the Android device (no Android runtime can be had here): the host's part that runs the app,
// its main looper, activities, the image picker, dialogs, toasts and the input a user gives.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.StandIn
{
    public class Device
    {
        public const int ScreenWidth = 1080;
        public const int ScreenHeight = 1920;
        readonly Looper looper = new Looper();
        readonly List<Activity> activities = new List<Activity>();
        readonly List<AlertDialog> dialogs = new List<AlertDialog>();
        (Activity Caller, int Code)? picker;
        EditText focused;

        /// <summary>External storage is folder/sdcard; an app's cache is folder/data/app/cache. Both persist.</summary>
        public Device(string folder)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            Current = this;
        }

        public static Device Current { get; private set; }
        public string Folder { get; }
        /// <summary>
        /// Toasts stay in this list for good and never time out, unlike on Android, where a toast
        /// goes away after its duration.
        /// </summary>
        public List<string> Toasts { get; } = new List<string>();
        public Activity Foreground => activities.LastOrDefault();
        public AlertDialog Dialog => dialogs.LastOrDefault();

        public Activity LaunchMain(Assembly app) => Launch(app.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));

        public Activity Launch(Type activity)
        {
            Input(() => Start(activity, new Intent(), null, 0));
            return Foreground;
        }

        public void Post(Action message)
        {
            looper.Post(_ => message(), null);
        }

        /// <summary>Runs queued messages until none is queued and no async void operation is outstanding.</summary>
        public void RunUntilIdle()
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(looper);
            try
            {
                var deadline = DateTime.UtcNow.AddSeconds(30);
                while (true)
                {
                    var message = looper.Next();
                    if (message != null)
                    {
                        message();
                        // A layout pass runs after every message, not once per frame as on
                        // Android, so global layout listeners fire as soon as a message has asked
                        // for layout.
                        Layout();
                    }
                    else if (looper.Idle)
                    {
                        return;
                    }
                    else if (DateTime.UtcNow > deadline)
                    {
                        throw new TimeoutException("The main looper was not idle after 30 s");
                    }
                    else
                    {
                        looper.Wait();
                    }
                }
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>A tap on an EditText focuses it, as typing does.</summary>
        public void Tap(object view) => Send(view, (x, y) => new[] { new MotionEvent(MotionEventActions.Down, (x, y)), new MotionEvent(MotionEventActions.Up, (x, y)) }, true);

        /// <summary>Down at the view's middle, moves in ten steps, up.</summary>
        public void Drag(object view, float dx, float dy) => Send(view, (x, y) =>
            Enumerable.Range(0, 12).Select(i => new MotionEvent(i == 0 ? MotionEventActions.Down : i == 11 ? MotionEventActions.Up : MotionEventActions.Move,
                (x + dx * Math.Min(i, 10) / 10, y + dy * Math.Min(i, 10) / 10))).ToArray(), false);

        /// <summary>Two pointers around the view's middle spread their span by the factor in ten steps.</summary>
        public void Pinch(object view, float factor) => Send(view, (x, y) =>
        {
            MotionEvent Two(MotionEventActions action, int step)
            {
                float half = 100 * (1 + (factor - 1) * step / 10);
                return new MotionEvent(action, (x - half, y), (x + half, y));
            }
            return new[] { new MotionEvent(MotionEventActions.Down, (x - 100, y)), Two(MotionEventActions.PointerDown, 0) }
                .Concat(Enumerable.Range(1, 10).Select(i => Two(MotionEventActions.Move, i)))
                .Concat(new[] { Two(MotionEventActions.PointerUp, 10), new MotionEvent(MotionEventActions.Up, (x - 100 * factor, y)) }).ToArray();
        }, false);

        /// <summary>Focuses the field (the one focused before loses focus) and types key by key through its filters.</summary>
        public void Type(object view, string text)
        {
            var field = (EditText)Touchable(view);
            Input(() =>
            {
                Focus(field);
                foreach (char key in text)
                {
                    field.Type(key);
                }
            });
        }

        public void Seek(object view, int value)
        {
            var bar = (SeekBar)Touchable(view);
            Input(() => bar.Progress = value);
        }

        /// <summary>Answers the open image picker with the file at path; a missing file is refused and the picker stays open.</summary>
        public void Pick(string path)
        {
            var (caller, code) = picker ?? throw new InvalidOperationException("No image picker is open");
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No file at " + path + ": the image picker is still open");
            }
            picker = null;
            Input(() => Return(caller, code, Result.Ok, new Intent { Data = Android.Net.Uri.FromFile(new Java.IO.File(path)) }));
        }

        /// <summary>Closes the picker, else the top dialog, else the foreground activity.</summary>
        public void Back()
        {
            if (picker is var (caller, code))
            {
                picker = null;
                Input(() => Return(caller, code, Result.Canceled, null));
            }
            else if (Dialog != null)
            {
                // The top dialog is always hidden on back, which Android does only for a
                // cancelable dialog.
                Input(() => HideDialog(Dialog));
            }
            else
            {
                Input(() => Foreground?.Finish());
            }
        }

        /// <summary>A view by its id's name, else by its text or hint: in the top dialog, else in the foreground activity.</summary>
        public View Find(string name)
        {
            var ids = Ids();
            return Views().FirstOrDefault(v => ids.TryGetValue(name, out int id) && v.Id == id)
                ?? Views().FirstOrDefault(v => v is TextView t && (t.Text == name || t.Hint == name))
                ?? throw new ArgumentException("No view '" + name + "' on the screen");
        }

        public IEnumerable<View> Views() => Dialog?.Views() ?? Foreground?.Content?.Tree() ?? Enumerable.Empty<View>();

        /// <summary>The foreground screen, a line a visible view (with its scroll position, when not 0, 0), then the top dialog.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            var ids = Ids();
            void Lines(IEnumerable<View> views)
            {
                foreach (var view in views.Where(v => v.Shown))
                {
                    text.AppendLine(string.Join(" ", new[] { ids.FirstOrDefault(p => p.Value == view.Id).Key, view.GetType().Name, view.Describe(),
                        view.ScrollX == 0 && view.ScrollY == 0 ? null : "scrolled " + view.ScrollX + ", " + view.ScrollY, view.Enabled ? null : "disabled" }.Where(s => s != null)));
                }
            }
            Lines(Foreground?.Content?.Tree() ?? Enumerable.Empty<View>());
            if (picker != null)
            {
                text.AppendLine("image picker open: pick PATH, or back");
            }
            if (Dialog != null)
            {
                text.AppendLine("dialog \"" + Dialog.Title + "\"" + (string.IsNullOrEmpty(Dialog.Message) ? "" : " " + Dialog.Message));
                Lines(Dialog.Views());
            }
            return text.ToString();
        }

        /// <summary>A command a line; prints each toast and each dialog's title as it appears.</summary>
        public void RunConsole(TextReader input, TextWriter output)
        {
            string line;
            while ((line = input.ReadLine()) != null)
            {
                var words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
                if (words.Length == 0)
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    return;
                }
                int toasts = Toasts.Count;
                var dialog = Dialog;
                string rest = string.Join(" ", words.Skip(1));
                float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
                try
                {
                    switch (words[0])
                    {
                        case "tap": Tap(rest); break;
                        case "type": Type(words[1], string.Join(" ", words.Skip(2))); break;
                        case "seek": Seek(words[1], int.Parse(words[2])); break;
                        case "drag": Drag(words[1], Number(words[2]), Number(words[3])); break;
                        case "pinch": Pinch(words[1], Number(words[2])); break;
                        case "pick": Pick(rest); break;
                        case "back": Back(); break;
                        case "screen": output.Write(Screen()); break;
                        default: throw new ArgumentException("Unknown command '" + words[0] + "'");
                    }
                }
                catch (Exception e)
                {
                    output.WriteLine("error: " + e.Message);
                }
                foreach (var toast in Toasts.Skip(toasts))
                {
                    output.WriteLine("toast: " + toast);
                }
                if (Dialog != null && Dialog != dialog)
                {
                    output.WriteLine("dialog: " + Dialog.Title);
                }
            }
        }

        internal void StartActivityForResult(Activity caller, Intent intent, int requestCode)
        {
            Post(() =>
            {
                if (intent.Component != null)
                {
                    Start(intent.Component, intent, caller, requestCode);
                }
                else
                {
                    // An intent with no activity type always opens the image picker, whatever its
                    // action or type; Android resolves such an intent by its action and type and
                    // may open any app that matches.
                    caller.Pause();
                    picker = (caller, requestCode);
                }
            });
        }

        internal void Finish(Activity activity)
        {
            Post(() =>
            {
                if (!activities.Remove(activity))
                {
                    return;
                }
                activity.Pause();
                activity.Destroy();
                if (activity.Caller != null && activities.Contains(activity.Caller))
                {
                    Return(activity.Caller, activity.RequestCode, activity.ResultCode, activity.ResultData);
                }
            });
        }

        internal void ShowDialog(AlertDialog dialog)
        {
            dialogs.Add(dialog);
            dialog.Owner.Observer.LayoutRequested = true;
        }

        internal void HideDialog(AlertDialog dialog)
        {
            dialogs.Remove(dialog);
        }

        internal void ShowToast(string text)
        {
            Toasts.Add(text);
        }

        /// <summary>The app's resource names of a kind (Id, Layout), read from its Resource class.</summary>
        internal static Dictionary<string, int> Resources(Activity activity, string kind) =>
            activity.GetType().Assembly.GetTypes().First(t => t.Name == kind && t.DeclaringType?.Name == "Resource")
                .GetFields().Where(f => f.IsLiteral).ToDictionary(f => f.Name, f => (int)f.GetRawConstantValue());

        internal static string LayoutPath(Activity activity, int layout) =>
            Path.Combine(Path.GetDirectoryName(activity.GetType().Assembly.Location), "Resources", "layout", Resources(activity, "Layout").First(p => p.Value == layout).Key + ".xml");

        Dictionary<string, int> Ids() => Foreground == null ? new Dictionary<string, int>() : Resources(Foreground, "Id");

        void Input(Action action)
        {
            Post(action);
            RunUntilIdle();
        }

        /// <summary>Focuses the field; the one focused before loses focus.</summary>
        void Focus(EditText field)
        {
            if (focused != field)
            {
                var old = focused;
                focused = field;
                if (old != null && activities.Contains((Activity)old.Context))
                {
                    old.Focus(false);
                }
                field.Focus(true);
            }
        }

        void Start(Type type, Intent intent, Activity caller, int requestCode)
        {
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            Foreground?.Pause();
            activities.Add(activity);
            activity.Create();
            activity.Resume();
        }

        void Return(Activity caller, int requestCode, Result result, Intent data)
        {
            caller.ActivityResult(requestCode, result, data);
            caller.Resume();
        }

        /// <summary>A layout pass for each window that asked for one, then its global layout listeners.</summary>
        void Layout()
        {
            foreach (var activity in activities.Where(a => a.Observer.LayoutRequested).ToList())
            {
                activity.Observer.LayoutRequested = false;
                var roots = dialogs.Where(d => d.Owner == activity).Select(d => d.View).Prepend(activity.Content);
                foreach (var view in roots.Where(r => r != null).SelectMany(r => r.Tree()).Where(v => v.Parent != null))
                {
                    if (!view.Parent.ParamsType.IsInstanceOfType(view.LayoutParameters))
                    {
                        throw new InvalidCastException(view.LayoutParameters.GetType().FullName + " cannot be cast to " + view.Parent.ParamsType.FullName);
                    }
                }
                activity.Observer.DispatchOnGlobalLayout();
            }
        }

        View Touchable(object target)
        {
            var view = target as View ?? Find((string)target);
            if (!view.Enabled || !view.Shown)
            {
                throw new InvalidOperationException("The view can't be touched: it is disabled or hidden");
            }
            return view;
        }

        /// <summary>Touch goes from the root down: the first group that intercepts takes the gesture; else the
        /// view's touch listener; else Down + Up is a click.</summary>
        void Send(object target, Func<float, float, MotionEvent[]> gesture, bool tap)
        {
            var view = Touchable(target);
            Input(() =>
            {
                var events = gesture(view.Width / 2f, view.Height / 2f);
                var path = new List<View>();
                for (var v = view; v != null; v = v.Parent)
                {
                    path.Insert(0, v);
                }
                if (tap && view is EditText field)
                {
                    Focus(field);
                }
                // Only the first event decides whether a group intercepts, and the chosen receiver
                // gets the whole gesture; on Android a parent is asked on each event and can take
                // over partway through.
                var receiver = path.OfType<ViewGroup>().FirstOrDefault(g => g.OnInterceptTouchEvent(events[0])) ?? view;
                bool handled = events.Aggregate(true, (all, e) => receiver.Touch(e) & all);
                if (tap && !handled)
                {
                    receiver.PerformClick();
                }
            });
        }

        /// <summary>The main looper: a queue of messages, and a count of async void operations.</summary>
        class Looper : SynchronizationContext
        {
            readonly Queue<Action> queue = new Queue<Action>();
            readonly AutoResetEvent signal = new AutoResetEvent(false);
            int operations;

            public bool Idle
            {
                get
                {
                    lock (queue)
                    {
                        return queue.Count == 0 && operations == 0;
                    }
                }
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                {
                    queue.Enqueue(() => d(state));
                }
                signal.Set();
            }

            public override void OperationStarted()
            {
                Interlocked.Increment(ref operations);
            }

            public override void OperationCompleted()
            {
                Interlocked.Decrement(ref operations);
                signal.Set();
            }

            public override SynchronizationContext CreateCopy() => this;

            public Action Next()
            {
                lock (queue)
                {
                    return queue.Count > 0 ? queue.Dequeue() : null;
                }
            }

            public void Wait()
            {
                signal.WaitOne(50);
            }
        }
    }
}
