// Stand-in for Mono.Android's Java.* bindings and Android.Runtime: plain .NET underneath, not the real thing.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using Android.Runtime;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public static class Extensions
    {
        /// <summary>
        /// A plain as-cast: an object of another type gives null in this stub, where Mono.Android's
        /// JavaCast throws InvalidCastException.
        /// </summary>
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => instance as TResult;
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject => instance as TResult;
    }
}

namespace Java.Lang
{
    public class Object : IJavaObject
    {
        internal readonly object Value;

        public Object() { }

        internal Object(object value)
        {
            Value = value;
        }

        /// <summary>
        /// This is always IntPtr.Zero in this stub, unlike real Java objects, which carry their JNI
        /// handle.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose() { }

        public override string ToString() => Value?.ToString() ?? base.ToString();

        public static implicit operator Object(string value) => value == null ? null : new Object(value);

        public static implicit operator Object(int value) => new Object(value);
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public interface ICharSequence : IJavaObject { }

    public class Character : Object { }

    public class Throwable : System.Exception { }

    public class Exception : Throwable { }

    public class RuntimeException : Exception { }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public string Path { get; }

        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public bool Delete()
        {
            try
            {
                if (Directory.Exists(Path))
                {
                    Directory.Delete(Path);
                    return true;
                }
                if (!System.IO.File.Exists(Path))
                {
                    return false;
                }
                System.IO.File.Delete(Path);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public bool Mkdirs() => !Exists() && Directory.CreateDirectory(Path).Exists;

        public bool RenameTo(File dest)
        {
            try
            {
                if (Directory.Exists(Path))
                {
                    Directory.Move(Path, dest.Path);
                }
                else
                {
                    System.IO.File.Move(Path, dest.Path);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }

    public class InputStream : Java.Lang.Object
    {
        internal Stream Stream;

        public Task<int> ReadAsync(byte[] b)
        {
            // This read is synchronous and returns an already finished task. A zero-length buffer
            // reads 0 bytes and so gives -1, where Java's read gives 0 for an empty buffer.
            int n = Stream.Read(b, 0, b.Length);
            return Task.FromResult(n == 0 ? -1 : n);
        }

        public void Close() => Stream.Dispose();
    }

    public class BufferedInputStream : InputStream
    {
        public BufferedInputStream(Stream i)
        {
            Stream = i;
        }
    }

    public class OutputStream : Java.Lang.Object
    {
        internal Stream Stream;

        public void Write(byte[] b, int off, int len)
        {
            Stream.Write(b, off, len);
            Stream.Flush();
        }

        public void Close() => Stream.Dispose();
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(string name)
        {
            Stream = new FileStream(name, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
        }
    }
}

namespace Java.Net
{
    public class URL : Java.Lang.Object { }
}

namespace Java.Text
{
    public class NumberFormat : Java.Lang.Object
    {
        /// <summary>
        /// The locale is ignored in this stub. Output always uses invariant grouping with a comma
        /// and a point, unlike Java, which follows the locale.
        /// </summary>
        public static NumberFormat GetInstance(Java.Util.Locale l) => new NumberFormat();

        public string Format(double value) => value.ToString("#,##0.###", CultureInfo.InvariantCulture);
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public static Locale Default { get; set; } = new Locale();

        /// <summary>
        /// This is always "en", whatever Default is set to, unlike Java's Locale.
        /// </summary>
        public string Language => "en";
    }
}
