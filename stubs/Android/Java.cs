// Stand-in for Android's Java.Lang and Java.IO types (no Android runtime can be had here).
using System.IO;

namespace Java.Lang
{
    public class Object
    {
    }

    public interface ICharSequence
    {
        char CharAt(int index);
    }

    public class String : Object, ICharSequence
    {
        readonly string text;

        public String(string text)
        {
            this.text = text;
        }

        public char CharAt(int index) => text[index];

        public override string ToString() => text;
    }

    public static class Character
    {
        public static bool IsLetterOrDigit(char c) => char.IsLetterOrDigit(c);
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            // The path is made absolute and normalized here, unlike Java's File, which keeps the
            // path as given and leaves ".." segments in its absolute path.
            AbsolutePath = Path.GetFullPath(path);
        }

        public File(File parent, string child) : this(Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        public bool Mkdirs()
        {
            if (Exists())
            {
                return false;
            }
            try
            {
                Directory.CreateDirectory(AbsolutePath);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(AbsolutePath))
            {
                System.IO.File.Delete(AbsolutePath);
                return true;
            }
            if (Directory.Exists(AbsolutePath) && Directory.GetFileSystemEntries(AbsolutePath).Length == 0)
            {
                Directory.Delete(AbsolutePath);
                return true;
            }
            return false;
        }
    }
}
