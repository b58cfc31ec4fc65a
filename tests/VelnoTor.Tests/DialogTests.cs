/*
 * Drives the library's dialogs and input filters through Device over the app's MainActivity. Show
 * posts the dialog call to the foreground activity and then drains the queue, so the dialog is on
 * screen before the test types and taps. Each test then reads the screen text, the views or what
 * the callbacks recorded, and checks that the dialog is gone after its button is tapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.StandIn;
using Android.Text;
using Android.Widget;
using CustomControls.AldevanDialogs;
using CustomControls.AldevanLib;
using Xunit;
using static CustomControls.AldevanLib.AldevanBitmap.ImageScaleOptions;

namespace VelnoTor.Tests
{
    /// <summary>The library's dialogs and filters, shown over the app's own MainActivity.</summary>
    public class DialogTests
    {
        /// <summary>
        /// A device from an earlier call can be passed back in, so a second dialog opens in the
        /// same app after the first has closed.
        /// </summary>
        static Device Show(Action<Android.App.Activity> show, Device device = null)
        {
            device ??= Phone.Start(open: false);
            var activity = device.Foreground;
            device.Post(() => show(activity));
            device.RunUntilIdle();
            return device;
        }

        [Fact]
        public void TextInput_GivesTheTypedTextOrNull()
        {
            var done = new List<string>();
            var cancelled = new List<string>();
            Action<Android.App.Activity> show = a => AldevanDialogs.ShowTextInputDialog(a, "Name", "Which name?", (s, t) => done.Add(t), (s, t) => cancelled.Add(t));
            var device = Show(show);
            Assert.Contains("dialog \"Name\" Which name?", device.Screen());
            device.Type("Enter text here!", "abc");
            device.Tap("Done");
            // Second round: tapping Done with nothing typed hands null, not an empty string, to
            // the done handler.
            Show(show, device);
            device.Tap("Done");
            // Third round: tapping Cancel still passes the typed text, but to the cancel handler.
            Show(show, device);
            device.Type("Enter text here!", "xyz");
            device.Tap("Cancel");

            Assert.Equal(new[] { "abc", null }, done);
            Assert.Equal(new[] { "xyz" }, cancelled);
            Assert.Null(device.Dialog);
        }

        [Fact]
        public void Options_OneButtonEachCallsItsHandler()
        {
            var calls = new List<(string, object)>();
            var device = Show(a => AldevanDialogs.ShowOptionsDialog(a, "Pick", new[] { "Rotate left", "Flip", "Rotate right" }
                .Select(text => new AldevanDialogs.OptionHandler(text, (s, e) => calls.Add((text, s)))).ToArray()));
            var buttons = device.Views().OfType<Button>().ToArray();
            Assert.Equal(new[] { "Rotate left", "Flip", "Rotate right" }, buttons.Select(b => b.Text));

            device.Tap("Flip");
            // The sender the handler receives is the tapped button itself, the second of the
            // three.
            Assert.Equal(new[] { ("Flip", (object)buttons[1]) }, calls);
            Assert.Null(device.Dialog);
        }

        [Fact]
        public void Info_ShowsTheTextUntilOkay()
        {
            var device = Show(a => AldevanDialogs.ShowInfoDialog(a, "About", "Crops images."));
            Assert.Contains("dialog \"About\"", device.Screen());
            Assert.Contains("TextView \"Crops images.\"", device.Screen());
            device.Tap("Okay");
            Assert.Null(device.Dialog);
        }

        [Fact]
        public void ScaleOptions_ShowsTheOptionsAndGivesTheChoice()
        {
            var chosen = new List<AldevanBitmap.ImageScaleOptions>();
            var device = Show(a => AldevanBitmap.ShowImageScaleDialog(a, new AldevanBitmap.ImageScaleOptions(800, 600, PositionInCanvas.MidMid, ScaleMode.PlaceInCanvas), (s, o) => chosen.Add(o)));
            var boxes = device.Views().OfType<CheckBox>().ToArray();
            Assert.Equal(new[] { "800", "600" }, device.Views().OfType<EditText>().Select(e => e.Text));
            // Of the nine position boxes, only index 4 is checked for MidMid; tapping index 0
            // moves the check there, and the result below reads back as TopLeft.
            Assert.Equal(new[] { 4 }, Enumerable.Range(0, 9).Where(i => boxes[i].Checked));
            Assert.All(boxes, b => Assert.True(b.Enabled));

            device.Tap(boxes[0]);
            Assert.Equal(new[] { 0 }, Enumerable.Range(0, 9).Where(i => boxes[i].Checked));
            device.Tap("Fit to size");
            // Fit to size disables every position box, yet the position last picked, TopLeft,
            // still comes back in the chosen options.
            Assert.All(boxes, b => Assert.False(b.Enabled));
            device.Tap("Ok");

            var options = chosen.Single();
            Assert.Equal((800, 600, ScaleMode.FitToSize, PositionInCanvas.TopLeft), (options.Width, options.Height, options.Mode.Value, options.Postion.Value));
            Assert.Null(device.Dialog);

            Show(a => AldevanBitmap.ShowImageScaleDialog(a, null, (s, o) => chosen.Add(o)), device);
            // With null options the fields are labelled with 1000 and 600; typing 10 and 20
            // replaces both, and the mode comes back as FitToSize.
            device.Type("Width (1000)", "10");
            device.Type("Height (600)", "20");
            device.Tap("Ok");
            Assert.Equal((10, 20, ScaleMode.FitToSize), (chosen[1].Width, chosen[1].Height, chosen[1].Mode.Value));

            Show(a => AldevanBitmap.ShowImageScaleDialog(a, null, (s, o) => chosen.Add(o)), device);
            // A width too large for an int gives 0 for both width and height rather than an error.
            device.Type("Width (1000)", "99999999999");
            device.Tap("Ok");
            Assert.Equal((0, 0), (chosen[2].Width, chosen[2].Height));
        }

        [Fact]
        public void InputFilters_DropTheRefusedKeys()
        {
            // The filters are tried on EditText views that are never shown; what Type leaves in
            // each view is the text its filter let through.
            var device = Phone.Start(open: false);
            var notAllowed = new EditText(device.Foreground);
            notAllowed.SetFilters(new IInputFilter[] { new AldevanInterface.InputFilterNotAllowedChars("_<>") });
            var letterOrDigit = new EditText(device.Foreground);
            letterOrDigit.SetFilters(new IInputFilter[] { new AldevanInterface.InputFilterOnlyLetterOrDigit() });

            device.Type(notAllowed, "a_b<c> d");
            device.Type(letterOrDigit, "a_b<c> d9");
            Assert.Equal("abc d", notAllowed.Text);
            Assert.Equal("abcd9", letterOrDigit.Text);
            // Given all of a_b at once, the filter returns an empty string and so drops all three
            // characters, not just the underscore, whereas typing key by key above keeps the
            // allowed ones.
            Assert.Equal("", new AldevanInterface.InputFilterNotAllowedChars("_<>").FilterFormatted(new Java.Lang.String("a_b"), 0, 3, null, 0, 0)?.ToString());
        }
    }
}
