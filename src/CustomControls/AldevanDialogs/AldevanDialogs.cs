/*
 * Static helpers that build AlertDialogs in code and report the user's choice through callbacks.
 * Each helper builds its views programmatically, attaches them with SetView, and shows the dialog
 * without waiting, so results arrive later through the handlers. The text dialogs turn empty input
 * into null. The save-file dialog appends the chosen extension to the typed name. The options
 * dialog wires one button per OptionHandler and dismisses the dialog before running that option's
 * handler.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using static CustomControls.AldevanLib.AldevanInterface;
using Android.Graphics;

namespace CustomControls.AldevanDialogs
{
    public static class AldevanDialogs
    {
        /// <summary>
        /// The positive handler gets null for an empty field, otherwise the typed text. The
        /// negative handler gets whatever text is in the field. Either handler may be null, since
        /// both are invoked with ?.
        /// </summary>
        public static void ShowTextInputDialog(Activity activity, string title, string message,
            EventHandler<string> handler, EventHandler<string> negHandler)
        {
            Android.App.AlertDialog.Builder prompt = new Android.App.AlertDialog.Builder(activity);
            prompt.SetTitle(title);
            prompt.SetMessage(message);

            EditText text_ET = new EditText(activity);
            text_ET.Hint = "Enter text here!";
            text_ET.SetMaxLines(1);
            text_ET.InputType = InputTypes.ClassText;
            text_ET.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);

            prompt.SetPositiveButton("Done", new EventHandler<DialogClickEventArgs>((o, a) =>
            {
                // Mapping empty input to null lets callers tell "nothing entered" apart from real
                // text without checking the length.
                if (text_ET.Text == "")
                {
                    handler?.Invoke(o, null);
                }
                else
                {
                    handler?.Invoke(o, text_ET.Text);
                }
            }));
            prompt.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((o, a) =>
            {
                negHandler?.Invoke(o, text_ET.Text);
            }));

            prompt.SetView(text_ET);
            Android.App.AlertDialog dialog = prompt.Create();
            dialog.Show();
        }

        /// <summary>
        /// Yes reports true and No reports false. Closing the dialog with back or an outside touch
        /// calls neither handler.
        /// </summary>
        public static void AreYouSureToOverride(Activity activity, EventHandler<bool> handler)
        {
            Android.App.AlertDialog.Builder prompt = new Android.App.AlertDialog.Builder(activity);
            prompt.SetTitle("Folder Already Exists!");
            prompt.SetMessage("Do you want to override this file?");

            prompt.SetPositiveButton("Yes", new EventHandler<DialogClickEventArgs>((o, a) =>
            {
                handler?.Invoke(o, true);
            }));
            prompt.SetNegativeButton("No", new EventHandler<DialogClickEventArgs>((o, a) =>
            {
                handler?.Invoke(o, false);
            }));

            Android.App.AlertDialog dialog = prompt.Create();
            dialog.Show();
        }

        /// <summary>
        /// The name field uses the InputFilterOnlyLetterOrDigit filter, and the extension list
        /// comes from the caller.
        /// </summary>
        public static void ShowSaveFileDialog(Activity activity, string title, string message, string[] extensions,
            EventHandler<string> handler, EventHandler<string> negHandler)
        {
            Android.App.AlertDialog.Builder prompt = new Android.App.AlertDialog.Builder(activity);
            prompt.SetTitle(title);
            prompt.SetMessage(message);

            EditText text_ET = new EditText(activity);
            text_ET.Hint = "Enter text here!";
            text_ET.SetMaxLines(1);
            text_ET.InputType = InputTypes.ClassText;
            text_ET.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            // The filter array replaces any filters already on the field.
            text_ET.SetFilters(new Android.Text.IInputFilter[] { new InputFilterOnlyLetterOrDigit() });

            Spinner extensions_SP = new Spinner(activity);
            ArrayAdapter<string> extAdapter = new ArrayAdapter<string>(activity, Android.Resource.Layout.SimpleSpinnerItem, extensions);
            extAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            extensions_SP.Adapter = extAdapter;
            // LinearLayout params are needed because the spinner's parent is a LinearLayout; right
            // gravity pushes the spinner to the end of the row.
            extensions_SP.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            (extensions_SP.LayoutParameters as LinearLayout.LayoutParams).Gravity = GravityFlags.Right;

            LinearLayout container = new LinearLayout(activity);
            container.Orientation = Orientation.Vertical;
            container.AddView(text_ET);
            container.AddView(extensions_SP);

            prompt.SetView(container);

            prompt.SetPositiveButton("Done", new EventHandler<DialogClickEventArgs>((o, a) =>
            {
                if (text_ET.Text == "")
                {
                    handler?.Invoke(o, null);
                }
                else
                {
                    // The extension is concatenated as given. For example, "photo" plus a selected
                    // item ".png" gives "photo.png", so any dot must already be in the extensions
                    // array. With an empty extensions array, SelectedItem is null and the bare
                    // name is passed.
                    handler?.Invoke(o, text_ET.Text + extensions_SP.SelectedItem);
                }
            }));
            prompt.SetNegativeButton("Cancel", new EventHandler<DialogClickEventArgs>((o, a) =>
            {
                // Cancel always passes an empty string here, unlike ShowTextInputDialog, which
                // passes the field's text.
                negHandler?.Invoke(o, "");
            }));

            Android.App.AlertDialog dialog = prompt.Create();
            dialog.Show();
        }

        /// <summary>
        /// Pairs a button label with the callback run when that option is tapped; a null Hander
        /// just closes the dialog.
        /// </summary>
        public class OptionHandler
        {
            public string Text = "";
            public EventHandler<Object> Hander = null;

            public OptionHandler() { }

            public OptionHandler(string text, EventHandler<Object> handler)
            {
                Hander = handler;
                Text = text;
            }
        }

        /// <summary>
        /// NOTE: Index of Text and Handler are corresponded.
        /// </summary>
        public static void ShowOptionsDialog(Activity activity, string title, OptionHandler[] optionHandlers)
        {
            // Buttons are stored in the same order as optionHandlers, so index i links each button
            // to its handler.
            Button[] TextsComponent = new Button[optionHandlers.Length];

            Android.App.AlertDialog.Builder prompt = new Android.App.AlertDialog.Builder(activity);
            prompt.SetTitle(title);

            LinearLayout options_container = new LinearLayout(activity);
            options_container.Orientation = Orientation.Vertical;

            int index = 0;

            foreach (var t in optionHandlers)
            {
                Button text_BN = new Button(activity);
                text_BN.SetBackgroundColor(Color.Transparent);
                text_BN.SetTextColor(Color.Orange);
                text_BN.Text = t.Text;
                text_BN.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                text_BN.SetFilters(new Android.Text.IInputFilter[] { new InputFilterOnlyLetterOrDigit() });
                options_container.AddView(text_BN);
                TextsComponent[index++] = text_BN;
            }
            // Wrapping the options in a ScrollView keeps long option lists reachable on small
            // screens.
            ScrollView container = new ScrollView(activity);
            container.AddView(options_container);

            prompt.SetView(container);

            // Handlers are attached after Create because the click closures need the dialog
            // instance to dismiss it.
            Android.App.AlertDialog dialog = prompt.Create();
            for (int i = 0; i < TextsComponent.Length; i++)
            {
                // Copying into locals inside the loop body gives each closure its own button and
                // handler.
                var textButton = TextsComponent[i];
                var handler = optionHandlers[i];
                textButton.Click += (s, a) =>
                {
                    // The dialog is dismissed before the handler runs, so a handler can open
                    // another dialog without stacking on this one. The handler receives the button
                    // as sender and null as its argument.
                    dialog.Dismiss();
                    handler.Hander?.Invoke(s, null);
                };
            }
            dialog.Show();
        }

        /// <summary>
        /// Shows scrollable text with its own Okay button inside the content view, rather than a
        /// dialog button, and dismisses on that button.
        /// </summary>
        public static void ShowInfoDialog(Activity activity, string title, string textToShow)
        {
            Android.App.AlertDialog.Builder prompt = new Android.App.AlertDialog.Builder(activity);
            prompt.SetTitle(title);
            LinearLayout container = new LinearLayout(activity);
            container.Orientation = Orientation.Vertical;
            // Padding values are raw pixels, not density-independent units.
            container.SetPadding(10, 10, 10, 10);

            TextView textToShow_TV = new TextView(activity);
            textToShow_TV.Text = textToShow;
            Button okayButton = new Button(activity);
            okayButton.Text = "Okay";

            container.AddView(textToShow_TV);
            container.AddView(okayButton);

            ScrollView outside = new ScrollView(activity);
            outside.AddView(container);
            prompt.SetView(outside);

            Android.App.AlertDialog dialog = prompt.Create();

            // LinearLayout params with right gravity are needed because the button's parent is the
            // vertical LinearLayout; this aligns it to the right edge.
            okayButton.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            (okayButton.LayoutParameters as LinearLayout.LayoutParams).Gravity = GravityFlags.Right;

            okayButton.Click += (o, a) =>
            {
                dialog.Dismiss();
            };

            dialog.Show();
        }

    }
}
