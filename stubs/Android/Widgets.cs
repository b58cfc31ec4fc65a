// Stand-in for Android.Widget (no Android runtime can be had here): the widgets, their state and their events.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.StandIn;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0,
        Vertical = 1
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public class TextView : View
    {
        IInputFilter[] filters = new IInputFilter[0];

        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";
        public string Hint { get; set; }
        public float TextSize { get; set; }
        public InputTypes InputType { get; set; }
        /// <summary>The colour set by SetTextColor; null while the theme's own is used.</summary>
        public Color? CurrentTextColor { get; private set; }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
        }

        /// <summary>There is no renderer: the number of lines shown changes nothing that can be read.</summary>
        public void SetMaxLines(int maxLines)
        {
        }

        public void SetFilters(IInputFilter[] filters)
        {
            this.filters = filters;
        }

        /// <summary>A typed key goes through the filters, each given what the one before let through.</summary>
        internal void Type(char key)
        {
            Java.Lang.ICharSequence source = new Java.Lang.String(key.ToString());
            foreach (var filter in filters)
            {
                source = filter.FilterFormatted(source, 0, source.ToString().Length, new SpannedString(Text), Text.Length, Text.Length) ?? source;
            }
            Text += source.ToString();
        }

        internal override string Describe() => "\"" + Text + "\"" + (Text == "" && Hint != null ? " hint \"" + Hint + "\"" : "") + (CurrentTextColor == null ? "" : " " + CurrentTextColor);

        internal override int Content(bool horizontal) => horizontal ? base.Content(true) : 48;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : Button
    {
        bool isChecked;
        bool broadcasting;

        public CompoundButton(Context context) : base(context)
        {
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>Raises CheckedChange only on a change, and not again while it is raising it.</summary>
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                {
                    return;
                }
                isChecked = value;
                if (broadcasting)
                {
                    return;
                }
                broadcasting = true;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                if (value)
                {
                    (Parent as RadioGroup)?.ChildChecked(this);
                }
                broadcasting = false;
            }
        }

        internal override void PerformClick()
        {
            Checked = this is RadioButton || !Checked;
            base.PerformClick();
        }

        internal override string Describe() => base.Describe() + (Checked ? " checked" : "");
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        Bitmap bitmap;

        public ImageView(Context context) : base(context)
        {
        }

        public void SetImageBitmap(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        /// <summary>The bitmap's size, then the view's size on the screen.</summary>
        internal override string Describe() => bitmap == null ? null : bitmap.Width + "x" + bitmap.Height + " shown " + Width + "x" + Height;

        internal override int Content(bool horizontal) => base.Content(horizontal) + (bitmap == null ? 0 : horizontal ? bitmap.Width : bitmap.Height);
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context)
        {
        }
    }

    public class SeekBar : View
    {
        int max = 100;
        int progress;

        public SeekBar(Context context) : base(context)
        {
        }

        /// <summary>
        /// These arguments carry no data here, unlike Xamarin.Android's, which give the SeekBar,
        /// the new progress and whether the user made the change.
        /// </summary>
        public class ProgressChangedEventArgs : EventArgs
        {
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public int Max
        {
            get => max;
            set
            {
                max = Math.Max(0, value);
                Progress = progress;
            }
        }

        /// <summary>Kept within 0 .. Max; ProgressChanged is raised when it changes.</summary>
        public int Progress
        {
            get => progress;
            set
            {
                int clamped = Math.Clamp(value, 0, max);
                if (clamped != progress)
                {
                    progress = clamped;
                    ProgressChanged?.Invoke(this, new ProgressChangedEventArgs());
                }
            }
        }

        internal override string Describe() => progress + "/" + max;
    }

    public abstract class BaseAdapter : Java.Lang.Object
    {
        internal abstract object Item(int position);
    }

    public class ArrayAdapter<T> : BaseAdapter
    {
        readonly T[] items;

        public ArrayAdapter(Context context, int resource, T[] items)
        {
            // The context and resource are ignored here, whereas Android's ArrayAdapter inflates
            // each item's view from the resource.
            this.items = items;
        }

        /// <summary>There is no renderer: the drop-down layout changes nothing that can be read.</summary>
        public void SetDropDownViewResource(int resource)
        {
        }

        /// <summary>
        /// A position past the end gives null here, where Android's ArrayAdapter throws.
        /// </summary>
        internal override object Item(int position) => position < items.Length ? items[position] : null;
    }

    public class Spinner : View
    {
        public Spinner(Context context) : base(context)
        {
        }

        public BaseAdapter Adapter { get; set; }
        /// <summary>
        /// This is always the adapter's first item, since this stub keeps no selection, whereas
        /// Android's Spinner gives the item at the selected position.
        /// </summary>
        public object SelectedItem => Adapter?.Item(0);

        internal override string Describe() => "\"" + SelectedItem + "\"";
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(int width, int height, float weight) : base(width, height)
            {
                Weight = weight;
            }

            public GravityFlags Gravity { get; set; }
            public float Weight { get; set; }
        }

        public Orientation Orientation { get; set; }

        internal override Type ParamsType => typeof(LayoutParams);

        internal override bool Along(bool horizontal) => (Orientation == Orientation.Horizontal) == horizontal;

        /// <summary>A weighted child of size 0 gets its share of what the others leave.</summary>
        internal int Share(float weight, bool horizontal)
        {
            float total = Children.Where(c => c.Visibility != ViewStates.Gone && c.Spec(horizontal) == 0).Sum(c => (c.LayoutParameters as LayoutParams)?.Weight ?? 0);
            return (int)((Inner(horizontal) - Children.Sum(c => c.Natural(horizontal))) * weight / total);
        }
    }

    public class RadioGroup : LinearLayout
    {
        static int nextId = 1;

        public RadioGroup(Context context) : base(context)
        {
            Orientation = Orientation.Vertical;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(int checkedId)
            {
                CheckedId = checkedId;
            }

            public int CheckedId { get; }
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public override void AddView(View child)
        {
            if (child.Id == -1)
            {
                // A child with no id gets one from a counter that starts at 1 and is shared by
                // every group, whereas Android's RadioGroup uses View.generateViewId.
                child.Id = nextId++;
            }
            base.AddView(child);
        }

        /// <summary>
        /// Android's RadioGroup.check also takes -1 to clear the group, which this one does not
        /// handle.
        /// </summary>
        public void Check(int id)
        {
            ((CompoundButton)FindViewById(id)).Checked = true;
        }

        internal void ChildChecked(CompoundButton button)
        {
            foreach (var other in Children.OfType<CompoundButton>().Where(c => c != button))
            {
                other.Checked = false;
            }
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(button.Id));
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public GravityFlags Gravity { get; set; }
        }

        internal override Type ParamsType => typeof(LayoutParams);
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context)
        {
        }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// defStyle is ignored here, whereas Android's RelativeLayout applies it as the default
        /// style.
        /// </summary>
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        internal override Type ParamsType => typeof(LayoutParams);
    }

    public class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The context and duration are dropped, so Show only passes the text to the device.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show()
        {
            Device.Current.ShowToast(text);
        }
    }
}
