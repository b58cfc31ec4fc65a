/*
 * Builds a scale-options dialog in code and saves bitmaps to image files. ShowImageScaleDialog
 * lays out a mode choice, width and height boxes and a three-by-three grid of position boxes. It
 * fills these from a given ImageScaleOptions, and on Ok reads them back into a new
 * ImageScaleOptions that it passes to the handler. The position grid and the PositionInCanvas enum
 * are tied by index, so the enum's order is the grid's reading order. SaveBitmapToFile replaces a
 * file with a PNG or JPEG encoding of a bitmap, picking the format from the file's extension.
 */
namespace CustomControls.AldevanLib
{
    using System;
    using System.IO;
    using System.Linq;

    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.OS;
    using Android.Runtime;
    using Android.Views;
    using Android.Widget;
    using Android.Text;

    using Android.Util;

    public static class AldevanBitmap
    {
        /// <summary>
        /// Input and result of ShowImageScaleDialog. As input, a null Mode or Postion leaves that
        /// control at its default. As a result, Mode is always set, and Postion is null only when
        /// no position box was checked.
        /// </summary>
        public class ImageScaleOptions
        {
            public enum ScaleMode
            {
                FitToSize,
                PlaceInCanvas
            }
            /// <summary>
            /// Values are cast to indexes into the dialog's positionCBs array and back, so this
            /// order must match that array: rows top to bottom, left to right within a row. For
            /// example, MidMid is 4, the centre box.
            /// </summary>
            public enum PositionInCanvas
            {
                TopLeft,
                TopMid,
                TopRight,

                MidLeft,
                MidMid,
                MidRight,

                BotLeft,
                BotMid,
                BotRight,
            }

            public ScaleMode? Mode = null;
            public PositionInCanvas? Postion = null;
            
            public int Width;
            public int Height;

            public ImageScaleOptions()
            {
            }
            public ImageScaleOptions(int width, int height, PositionInCanvas? pos, ScaleMode? mode)
            {
                this.Width = width;
                this.Height = height;
                this.Postion = pos;
                this.Mode = mode;
            }
        }

        /// <summary>
        /// Shows the dialog and returns at once. The handler runs later and only from the Ok
        /// button, after the dialog is dismissed, with the dialog as sender; closing the dialog any
        /// other way never calls it. Null options leave the boxes empty so that their hints show.
        /// </summary>
        public static void ShowImageScaleDialog(Activity activity, ImageScaleOptions options, EventHandler<ImageScaleOptions> handler)
        {
            AlertDialog.Builder b = new AlertDialog.Builder(activity);

            TextView title = new TextView(activity);
            title.Text = "Scale Options";
            title.TextSize = 20f;
            LinearLayout.LayoutParams tlp = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            tlp.Gravity = GravityFlags.Center;
            title.LayoutParameters = tlp;

            ScrollView scroll = new ScrollView(activity);
            Button ok = new Button(activity);
            ok.Text = "Ok";
            ok.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            (ok.LayoutParameters as LinearLayout.LayoutParams).Gravity = GravityFlags.Right;

            LinearLayout mainLL = new LinearLayout(activity);
            mainLL.Orientation = Orientation.Vertical;
            mainLL.SetPadding(10, 10, 10, 10);

            RadioGroup scaleMode = new RadioGroup(activity);
            RadioButton fitToSize_rb = new RadioButton(activity);
            fitToSize_rb.Text = "Fit to size";
            RadioButton placeInCanvas_rb = new RadioButton(activity);
            placeInCanvas_rb.Text = "Place in canvas";
            scaleMode.AddView(fitToSize_rb);
            scaleMode.AddView(placeInCanvas_rb);

            EditText width_ET = new EditText(activity);
            EditText height_ET = new EditText(activity);
            width_ET.Hint = "Width (1000)";
            height_ET.Hint = "Height (600)";
            width_ET.InputType = Android.Text.InputTypes.ClassNumber;
            height_ET.InputType = Android.Text.InputTypes.ClassNumber;

            TextView position = new TextView(activity);
            position.Text = "Position in Canvas";

            LinearLayout posMain = new LinearLayout(activity);
            posMain.Orientation = Orientation.Vertical;
            posMain.LayoutParameters = AldevanLayout.LinearLayoutParams(AldevanLayout.WrapContent, AldevanLayout.WrapContent, 0f, GravityFlags.Center);

            LinearLayout pos1 = new LinearLayout(activity);
            LinearLayout pos2 = new LinearLayout(activity);
            LinearLayout pos3 = new LinearLayout(activity);
            CheckBox tlb = new CheckBox(activity);
            CheckBox tmb = new CheckBox(activity);
            CheckBox trb = new CheckBox(activity);
            CheckBox mlb = new CheckBox(activity);
            CheckBox mmb = new CheckBox(activity);
            CheckBox mrb = new CheckBox(activity);
            CheckBox blb = new CheckBox(activity);
            CheckBox bmb = new CheckBox(activity);
            CheckBox brb = new CheckBox(activity);
            pos1.AddView(tlb);
            pos1.AddView(tmb);
            pos1.AddView(trb);
            pos2.AddView(mlb);
            pos2.AddView(mmb);
            pos2.AddView(mrb);
            pos3.AddView(blb);
            pos3.AddView(bmb);
            pos3.AddView(brb);

            // Grid reading order: index i here is PositionInCanvas value i.
            CheckBox[] positionCBs = new CheckBox[] { tlb, tmb, trb, mlb, mmb, mrb, blb, bmb, brb };
            // Makes the nine boxes act as one choice. When a box becomes checked, every box is
            // unchecked and the sender is checked again, so at most one stays checked. Uncheck
            // events, including the ones this raises, fail the IsChecked test and do nothing.
            Action<object, CompoundButton.CheckedChangeEventArgs> posCheckBox_CheckedChanged = (object sender, CompoundButton.CheckedChangeEventArgs a) =>
            {
                if (a.IsChecked)
                {
                    foreach (CheckBox cb in positionCBs)
                    {
                        cb.Checked = false;
                    }
                    (sender as CheckBox).Checked = true;
                }
            };
            foreach (CheckBox cb in positionCBs)
            {
                cb.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(posCheckBox_CheckedChanged);
            }
            posMain.AddView(pos1);
            posMain.AddView(pos2);
            posMain.AddView(pos3);

            mainLL.AddView(title);
            mainLL.AddView(scaleMode);
            mainLL.AddView(width_ET);
            mainLL.AddView(height_ET);
            mainLL.AddView(position);
            mainLL.AddView(posMain);
            mainLL.AddView(ok);

            scroll.AddView(mainLL);

            b.SetView(scroll);
            AlertDialog dialog = b.Create();
            dialog.Show();

            // This default check is made before the listener below is attached, so it raises no
            // change event and does not touch the boxes' enabled state.
            scaleMode.Check(fitToSize_rb.Id);
            // Position applies only when placing in a canvas, so the boxes are enabled for that
            // mode and disabled for fit-to-size.
            scaleMode.CheckedChange += new EventHandler<RadioGroup.CheckedChangeEventArgs>((s, e) =>
            {
                if (e.CheckedId == placeInCanvas_rb.Id)
                {
                    foreach (var pos in positionCBs)
                    {
                        pos.Enabled = true;
                    }
                }
                else if (e.CheckedId == fitToSize_rb.Id)
                {
                    foreach (var pos in positionCBs)
                    {
                        pos.Enabled = false;
                    }
                }
            });

            //if options not null, set values from options
            if (options != null)
            {
                if (options.Postion != null)
                {
                    // Calls the handler directly with a checked event built here, so the option's
                    // box becomes the only checked one.
                    posCheckBox_CheckedChanged(positionCBs[(int)options.Postion], new CompoundButton.CheckedChangeEventArgs(true));
                }
                // Zero values are written as "0", so the hints show only when options is null.
                height_ET.Text = options.Height.ToString();
                width_ET.Text = options.Width.ToString();
                if (options.Mode != null)
                {
                    // Checking fit-to-size again does not change the group's checked id, so no
                    // change event fires; that is why the boxes are disabled by hand below.
                    // Switching to place-in-canvas does fire the event, which enables them.
                    scaleMode.Check(options.Mode == ImageScaleOptions.ScaleMode.FitToSize ? fitToSize_rb.Id : placeInCanvas_rb.Id);

                    if (options.Mode == ImageScaleOptions.ScaleMode.FitToSize)
                    {
                        foreach (var pos in positionCBs)
                        {
                            pos.Enabled = false;
                        }
                    }
                }
                if (options.Postion != null)
                {
                    positionCBs[(int)options.Postion].Checked = true;
                }
            }

            ok.Click += (object o, EventArgs a) =>
            {
                ImageScaleOptions opt = new ImageScaleOptions();
                // A box that does not parse, such as an empty one or a number too long, gives 0; an
                // input of 0 is passed through as it is.
                int.TryParse(width_ET.Text, out opt.Width);
                int.TryParse(height_ET.Text, out opt.Height);
                opt.Mode = fitToSize_rb.Checked ? ImageScaleOptions.ScaleMode.FitToSize : ImageScaleOptions.ScaleMode.PlaceInCanvas;

                // The first checked box gives the position; if none is checked, Postion stays
                // null. Disabled boxes keep their state, so in fit-to-size mode a box checked
                // earlier is still reported.
                for (int i = 0; i < positionCBs.Length; i++)
                {
                    CheckBox cb = positionCBs[i];
                    if (cb.Checked)
                    {
                        opt.Postion = (ImageScaleOptions.PositionInCanvas)i;
                        break;
                    }
                }

                dialog.Dismiss();
                if (handler != null)
                {
                    handler(dialog, opt);
                }
            };
        }

        /// <summary>
        /// Replaces the file with the bitmap encoded at quality 100, chosen by extension in any case:
        /// .png or .jpg/.jpeg. Returns whether the bitmap was encoded; any other extension returns
        /// false and leaves the file as it was.
        /// </summary>
        public static bool SaveBitmapToFile(Java.IO.File file, Bitmap bitmap)
        {
            Stream stream = null;
            try
            {
                // Lower-casing makes the test case-insensitive, so "PHOTO.JPG" counts as .jpg.
                string extension = AldevanFile.GetFileExtension(file.AbsolutePath).ToLowerInvariant();
                if (extension != ".png" && extension != ".jpg" && extension != ".jpeg")
                {
                    return false;
                }

                // FileMode.CreateNew throws if the file exists, so the old file is removed first.
                // From here on the old content is gone even if encoding fails; if the delete
                // fails, CreateNew throws and the catch returns false.
                if (file.Exists())
                {
                    file.Delete();
                }

                stream = new FileStream(file.AbsolutePath, FileMode.CreateNew);
                // PNG is lossless and ignores the quality value; for JPEG, 100 is the highest
                // setting. The result of Compress is returned only after the finally block has
                // closed the stream.
                if (extension == ".png")
                {
                    return bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                }
                else
                {
                    return bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a null file or bitmap or a write error, is logged under the
                // AldevanBitmap tag and ends at the false return below.
                Log.Info("AldevanBitmap", e.Message);
            }
            finally
            {
                // Runs on every return path, including successful ones. A close error is only
                // logged and does not change the result already chosen.
                try
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream.Dispose();
                    }
                }
                catch (IOException e)
                {
                    Log.Info("AldevanBitmap", e.Message);
                }
            }
            return false;
        }
    }
}
