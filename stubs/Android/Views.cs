// Stand-in for Android.Views (no Android runtime can be had here): views with ids, sizes, touch and layout listeners.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        Right = 5,
        Top = 48,
        CenterVertical = 16,
        Center = 17
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        PointerDown = 5,
        PointerUp = 6
    }

    public class View : Java.Lang.Object
    {
        internal readonly Context Context;
        internal ViewGroup Parent;
        /// <summary>The activity's content view, which is the screen.</summary>
        internal bool IsContent;
        ViewGroup.LayoutParams layoutParameters;
        IOnTouchListener touchListener;
        int[] padding = new int[4];
        int scrollX;
        int scrollY;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public event EventHandler Click;
        public event EventHandler<FocusChangeEventArgs> FocusChange;

        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewTreeObserver ViewTreeObserver => ((Activity)Context).Observer;
        /// <summary>
        /// In this stub Width and Height are worked out from the layout parameters on every read;
        /// on Android they stay 0 until a layout pass has measured the view.
        /// </summary>
        public int Width => Size(true);
        public int Height => Size(false);
        public int ScrollX => scrollX;
        public int ScrollY => scrollY;

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => layoutParameters;
            set
            {
                layoutParameters = value;
                ViewTreeObserver.LayoutRequested = true;
            }
        }

        public View FindViewById(int id) => Tree().FirstOrDefault(v => v.Id == id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void SetOnTouchListener(IOnTouchListener listener)
        {
            touchListener = listener;
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            padding = new[] { left, top, right, bottom };
        }

        /// <summary>There is no renderer: a colour changes nothing that can be read.</summary>
        public void SetBackgroundColor(Color color)
        {
        }

        /// <summary>Scroll views keep the scroll within 0 .. child size - own size on each axis.</summary>
        public void ScrollTo(int x, int y)
        {
            var child = this is ScrollView || this is HorizontalScrollView ? ((ViewGroup)this).Children.FirstOrDefault() : null;
            scrollX = child == null ? x : Math.Clamp(x, 0, Math.Max(0, child.Width - Width));
            scrollY = child == null ? y : Math.Clamp(y, 0, Math.Max(0, child.Height - Height));
        }

        public void ScrollBy(int x, int y)
        {
            ScrollTo(scrollX + x, scrollY + y);
        }

        internal virtual IEnumerable<View> Tree()
        {
            yield return this;
        }

        /// <summary>What the screen shows of the view as text.</summary>
        internal virtual string Describe() => null;

        internal virtual void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        internal void Focus(bool hasFocus)
        {
            FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));
        }

        internal bool Touch(MotionEvent e) => touchListener != null && touchListener.OnTouch(this, e);

        internal bool Shown => Visibility == ViewStates.Visible && (Parent == null || Parent.Shown);

        internal int Spec(bool horizontal) => layoutParameters == null ? ViewGroup.LayoutParams.WrapContent : horizontal ? layoutParameters.Width : layoutParameters.Height;

        /// <summary>The size the view asks for: a fixed size, else its content.</summary>
        internal int Natural(bool horizontal) => Visibility == ViewStates.Gone ? 0 : Spec(horizontal) >= 0 ? Spec(horizontal) : Content(horizontal);

        internal int Inner(bool horizontal) => Size(horizontal) - Padding(horizontal);

        internal int Padding(bool horizontal) => horizontal ? padding[0] + padding[2] : padding[1] + padding[3];

        internal virtual int Content(bool horizontal) => Padding(horizontal);

        int Size(bool horizontal)
        {
            if (Visibility == ViewStates.Gone)
            {
                return 0;
            }
            if (Parent == null)
            {
                return IsContent ? (horizontal ? Device.ScreenWidth : Device.ScreenHeight) : Content(horizontal);
            }
            // Android measures a scroll view's child unbounded along its axis.
            if (horizontal ? Parent is HorizontalScrollView : Parent is ScrollView)
            {
                return Content(horizontal);
            }
            int spec = Spec(horizontal);
            // In this stub weight counts only for a zero size along the layout's axis; on Android
            // a weighted child of any size also gets a share of the space left over.
            if (spec == 0 && layoutParameters is LinearLayout.LayoutParams lp && lp.Weight > 0 && Parent is LinearLayout ll && ll.Along(horizontal))
            {
                return ll.Share(lp.Weight, horizontal);
            }
            if (spec >= 0)
            {
                return spec;
            }
            return spec == ViewGroup.LayoutParams.MatchParent ? Parent.Inner(horizontal) : Content(horizontal);
        }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }
            public int Height { get; }
        }

        /// <summary>LayoutParameters of another type are turned into this group's own, as Android does.</summary>
        public virtual void AddView(View child)
        {
            if (child.Parent != null)
            {
                // Android throws an IllegalStateException here; this stub throws
                // InvalidOperationException instead.
                throw new InvalidOperationException("The specified child already has a parent.");
            }
            var lp = child.LayoutParameters;
            // A child without parameters gets wrap content both ways in this stub, even in a
            // vertical LinearLayout, where Android gives it match parent width.
            child.LayoutParameters = ParamsType.IsInstanceOfType(lp) ? lp : NewParams(lp?.Width ?? LayoutParams.WrapContent, lp?.Height ?? LayoutParams.WrapContent, 0);
            child.Parent = this;
            Children.Add(child);
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        internal virtual Type ParamsType => typeof(LayoutParams);

        internal LayoutParams NewParams(int width, int height, float weight)
        {
            var lp = (LayoutParams)Activator.CreateInstance(ParamsType, width, height);
            if (lp is LinearLayout.LayoutParams linear)
            {
                linear.Weight = weight;
            }
            return lp;
        }

        internal virtual bool Along(bool horizontal) => false;

        internal override IEnumerable<View> Tree() => base.Tree().Concat(Children.SelectMany(c => c.Tree()));

        internal override int Content(bool horizontal)
        {
            var sizes = Children.Select(c => c.Natural(horizontal)).DefaultIfEmpty(0);
            return Padding(horizontal) + (Along(horizontal) ? sizes.Sum() : sizes.Max());
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        readonly Activity activity;
        readonly Dictionary<string, int> ids;

        internal LayoutInflater(Activity activity)
        {
            this.activity = activity;
            ids = Device.Resources(activity, "Id");
        }

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(XElement.Load(Device.LayoutPath(activity, resource)), root);
            if (attachToRoot && root != null)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        View Create(XElement e, ViewGroup parent)
        {
            string Attr(string name) => (string)e.Attribute(android + name);
            // The last two characters of a size are dropped and the number is used as pixels, so
            // 48dp is read as 48 with no density scaling, unlike Android.
            int Dim(string v) => v == "match_parent" || v == "fill_parent" ? -1 : v == "wrap_content" ? -2 : int.Parse(v.Substring(0, v.Length - 2));
            int id = Attr("id") is string idName ? ids[idName.Substring(idName.IndexOf('/') + 1)] : -1;
            int width = Dim(Attr("layout_width"));
            int height = Dim(Attr("layout_height"));
            // With no parent, the root still gets layout parameters from its attributes in this
            // stub; Android leaves them unset when inflating without a root.
            var lp = parent != null ? parent.NewParams(width, height, float.Parse(Attr("layout_weight") ?? "0", CultureInfo.InvariantCulture)) : new ViewGroup.LayoutParams(width, height);
            string tag = e.Name.LocalName;
            View view;
            if (tag == "fragment")
            {
                view = activity.FragmentManager.Attach((Fragment)Activator.CreateInstance(activity.GetType().Assembly.GetType(Attr("name"), true)), id, null, parent);
                view.Id = id;
            }
            else
            {
                var type = tag.Contains('.') ? activity.GetType().Assembly.GetType(tag, true) : typeof(View).Assembly.GetType("Android.Widget." + tag) ?? typeof(View).Assembly.GetType("Android.Views." + tag, true);
                var context = type.GetConstructor(new[] { typeof(Context) });
                view = (View)(context != null ? context.Invoke(new object[] { activity }) : Activator.CreateInstance(type, activity, null));
                view.Id = id;
                if (view is LinearLayout linear && Attr("orientation") == "vertical")
                {
                    linear.Orientation = Orientation.Vertical;
                }
                if (view is TextView text)
                {
                    // The text and hint attributes are used exactly as written, so a reference
                    // such as @string/name is not looked up as Android would look it up.
                    text.Text = Attr("text") ?? "";
                    text.Hint = Attr("hint");
                }
                foreach (var child in e.Elements())
                {
                    ((ViewGroup)view).AddView(Create(child, (ViewGroup)view));
                }
            }
            view.LayoutParameters = lp;
            view.Visibility = Attr("visibility") == "gone" ? ViewStates.Gone : Attr("visibility") == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            return view;
        }
    }

    public class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> listeners = new List<IOnGlobalLayoutListener>();
        internal bool LayoutRequested;

        public interface IOnGlobalLayoutListener
        {
            void OnGlobalLayout();
        }

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            listeners.Add(listener);
        }

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener listener)
        {
            listeners.Remove(listener);
        }

        internal void DispatchOnGlobalLayout()
        {
            foreach (var listener in listeners.ToArray())
            {
                listener.OnGlobalLayout();
            }
        }
    }

    public class MotionEvent : Java.Lang.Object
    {
        internal readonly (float X, float Y)[] Pointers;

        internal MotionEvent(MotionEventActions action, params (float X, float Y)[] pointers)
        {
            Action = action;
            Pointers = pointers;
        }

        public MotionEventActions Action { get; }

        public float GetX() => Pointers[0].X;

        public float GetY() => Pointers[0].Y;

        /// <summary>On the screen. The stand-in places no view, and a gesture's points stay where the view was
        /// when it began, so they are the same as GetX and GetY.</summary>
        public float RawX => Pointers[0].X;

        public float RawY => Pointers[0].Y;
    }

    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener listener;
        bool inProgress;
        float previousSpan;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
        {
            this.listener = listener;
        }

        public interface IOnScaleGestureListener
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }

        public float ScaleFactor { get; private set; } = 1f;
        public float FocusX { get; private set; }
        public float FocusY { get; private set; }

        /// <summary>A second pointer begins a scale; each move reports span / previous span; a pointer up ends it.</summary>
        public bool OnTouchEvent(MotionEvent e)
        {
            float span = 0;
            // Only the first two pointers count in this stub; Android averages the focus and the
            // span over all pointers that are down.
            if (e.Pointers.Length > 1)
            {
                var (a, b) = (e.Pointers[0], e.Pointers[1]);
                FocusX = (a.X + b.X) / 2;
                FocusY = (a.Y + b.Y) / 2;
                span = MathF.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y));
            }
            // A further pointer down calls OnScaleBegin again without OnScaleEnd in this stub;
            // Android ends the running scale first.
            if (e.Action == MotionEventActions.PointerDown)
            {
                previousSpan = span;
                inProgress = listener.OnScaleBegin(this);
            }
            else if (e.Action == MotionEventActions.Move && inProgress)
            {
                ScaleFactor = span / previousSpan;
                if (listener.OnScale(this))
                {
                    previousSpan = span;
                }
            }
            else if (e.Action != MotionEventActions.Move && inProgress)
            {
                inProgress = false;
                listener.OnScaleEnd(this);
            }
            return true;
        }
    }
}
