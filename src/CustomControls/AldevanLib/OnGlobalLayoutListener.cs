using System;

using Android.Views;

namespace CustomControls.AldevanLib
{
    /// <summary>
    /// Hands a global layout of the owner view's window to an event handler, with the observer it was
    /// added to, so the handler can tell the views apart and remove the listener.
    /// </summary>
    public class OnGlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private ViewTreeObserver Observer;
        private EventHandler<ViewTreeObserver> Handler;

        public View OwnerView { get; private set; }

        public OnGlobalLayoutListener(View owner, ViewTreeObserver observer, EventHandler<ViewTreeObserver> handler)
        {
            OwnerView = owner;
            Observer = observer;
            Handler = handler;
        }

        public void OnGlobalLayout()
        {
            Handler(this, Observer);
        }
    }
}
