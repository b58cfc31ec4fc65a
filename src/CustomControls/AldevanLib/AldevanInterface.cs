using System;
using System.Linq;
using Android.App;
using Android.Text;
using Java.Lang;

namespace CustomControls.AldevanLib
{
    public static class AldevanInterface
    {
        /// <summary>
        /// Filter la saisie d'un EditText
        /// </summary>
        /// <example>
        /// EditText_DescriptionNouvelleAnnonce.SetFilters(new IInputFilter[] { new AldevanInterface.InputFilterNotAllowedChars("áàãâªÁÀÃÂàüúùÜÚÙôòöóÔÒÖÓöôÔ¹²³£¢¬ñÑµ°ºº_<>") });
        /// </example>
        public class InputFilterNotAllowedChars : Java.Lang.Object, IInputFilter
        {
            private string Unallowed = "";

            public InputFilterNotAllowedChars(string unallowed)
            {
                Unallowed = unallowed;
            }

            /// <summary>
            /// Blocks the whole insertion when any inserted character is in Unallowed, so a paste
            /// mixing allowed and forbidden characters is dropped too.
            /// </summary>
            public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                // The source + "" concatenation turns the Java char sequence into a .NET string, of
                // which only the inserted range from start to end is checked.
                if (source != null && (source + "").Substring(start, end - start).Any(c => Unallowed.Contains(c)))
                {
                    // An empty result removes the insertion; returning null keeps the source text
                    // unchanged.
                    return new Java.Lang.String(string.Empty);
                }
                return null;
            }
        }

        /// <summary>
        /// Filter la saisie d'un EditText
        /// </summary>
        /// <example>
        /// EditText_DescriptionNouvelleAnnonce.SetFilters(new IInputFilter[] { new AldevanInterface.InputFilterOnlyLetterOrDigit() });
        /// </example>
        public class InputFilterOnlyLetterOrDigit : Java.Lang.Object, IInputFilter
        {
            public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
            {
                // Checks only the inserted range from start to end; one character that is not a
                // letter or digit discards the whole insertion, and an empty range is always
                // accepted.
                for (int i = start; i < end; i++)
                {
                    if (!Character.IsLetterOrDigit(source.CharAt(i)))
                    {
                        return new Java.Lang.String(string.Empty);
                    }
                }

                // if it is NOT acceptable return new String("")
                // otherwise return null
                return null;
            }
        }

    }
}
