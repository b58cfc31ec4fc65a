// Stand-in for Android.App (no Android runtime can be had here): activities, fragments and dialogs, run by Android.StandIn.Device.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        internal readonly ViewTreeObserver Observer = new ViewTreeObserver();
        internal View Content;
        internal Activity Caller;
        internal int RequestCode;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        FragmentManager fragmentManager;

        public Intent Intent { get; internal set; }
        public ScreenOrientation RequestedOrientation { get; set; }
        public FragmentManager FragmentManager => fragmentManager ??= new FragmentManager(this, null);

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        internal void Create()
        {
            // This stub always passes a null bundle, so OnCreate never gets saved state, unlike
            // Android when an activity is re-created.
            OnCreate(null);
        }

        internal void Resume()
        {
            OnResume();
        }

        internal void Pause()
        {
            OnPause();
        }

        internal void Destroy()
        {
            OnDestroy();
        }

        internal void ActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Always gives true and changes nothing in this stub; Android applies the feature to the
        /// window and throws once content has been set.
        /// </summary>
        public bool RequestWindowFeature(WindowFeatures feature) => true;

        public void SetContentView(int layoutResID)
        {
            Content = new LayoutInflater(this).Inflate(layoutResID, null, false);
            Content.IsContent = true;
            Observer.LayoutRequested = true;
        }

        public View FindViewById(int id) => Content?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish()
        {
            Device.Current.Finish(this);
        }

        public void StartActivityForResult(Intent intent, int requestCode)
        {
            Device.Current.StartActivityForResult(this, intent, requestCode);
        }
    }

    public class Fragment : Java.Lang.Object
    {
        FragmentManager childFragmentManager;
        internal int Id;
        internal string Tag;
        internal View View;

        public Activity Activity { get; internal set; }
        public FragmentManager FragmentManager { get; internal set; }
        public FragmentManager ChildFragmentManager => childFragmentManager ??= new FragmentManager(Activity, this);

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnViewCreated(View view, Bundle savedInstanceState)
        {
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly Activity activity;
        readonly Fragment parent;
        readonly List<Fragment> fragments = new List<Fragment>();

        internal FragmentManager(Activity activity, Fragment parent)
        {
            this.activity = activity;
            this.parent = parent;
        }

        public Fragment FindFragmentById(int id) => fragments.FirstOrDefault(f => f.Id == id);

        public T FindFragmentById<T>(int id) where T : Fragment => (T)FindFragmentById(id);

        public Fragment FindFragmentByTag(string tag) => fragments.FirstOrDefault(f => f.Tag == tag);

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        /// <summary>Creates the fragment's view and hands it back for its container to hold.</summary>
        internal View Attach(Fragment fragment, int id, string tag, ViewGroup container)
        {
            fragment.Activity = activity;
            fragment.FragmentManager = this;
            fragment.Id = id;
            fragment.Tag = tag;
            fragments.Add(fragment);
            // Only OnCreate, OnCreateView and OnViewCreated run in this stub; Android also calls
            // the fragment's attach, start and resume callbacks.
            fragment.OnCreate(null);
            fragment.View = fragment.OnCreateView(new LayoutInflater(activity), container, null);
            fragment.OnViewCreated(fragment.View, null);
            return fragment.View;
        }

        internal ViewGroup Container(int id) => (ViewGroup)(parent != null ? parent.View.FindViewById(id) : activity.FindViewById(id));
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager manager;
        readonly List<Action> operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager)
        {
            this.manager = manager;
        }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            operations.Add(() =>
            {
                var container = manager.Container(containerViewId);
                container.AddView(manager.Attach(fragment, containerViewId, tag, container));
            });
            return this;
        }

        /// <summary>The transaction runs as a posted message, as on Android.</summary>
        public int Commit()
        {
            Device.Current.Post(() => operations.ForEach(o => o()));
            // Always 0 in this stub; Android returns the back stack entry's id, or a negative
            // number when the transaction was not added to the back stack.
            return 0;
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public class AlertDialog : Java.Lang.Object
    {
        internal readonly Activity Owner;
        internal string Title;
        internal string Message;
        internal View View;
        internal readonly List<Button> Buttons = new List<Button>();

        AlertDialog(Activity owner)
        {
            Owner = owner;
        }

        public void Show()
        {
            Device.Current.ShowDialog(this);
        }

        public void Dismiss()
        {
            Device.Current.HideDialog(this);
        }

        internal IEnumerable<View> Views() => (View?.Tree() ?? Enumerable.Empty<View>()).Concat(Buttons);

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                // The cast throws for a context that is not an activity; Android's builder accepts
                // any context.
                dialog = new AlertDialog((Activity)context);
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetView(View view)
            {
                dialog.View = view;
                return this;
            }

            /// <summary>
            /// Each call appends one more button in call order, unlike Android, which keeps one
            /// positive and one negative button in fixed places.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(text, handler);

            /// <summary>A tap runs the handler, then dismisses the dialog.</summary>
            Builder AddButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                var button = new Button(dialog.Owner) { Text = text };
                button.Click += (s, e) =>
                {
                    handler?.Invoke(dialog, new DialogClickEventArgs());
                    dialog.Dismiss();
                };
                dialog.Buttons.Add(button);
                return this;
            }

            public AlertDialog Create() => dialog;
        }
    }
}
