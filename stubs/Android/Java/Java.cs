// Stand-in for the Java side of Xamarin.Android: plain managed objects, no JNI.
using System;

namespace Java.Lang
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public class Object : IJavaObject
    {
        public Object()
        {
        }

        /// <summary>
        /// The handle and ownership are ignored here; in Xamarin.Android this constructor wraps the
        /// Java object the handle refers to.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        /// <summary>
        /// Always zero in this stub, where Xamarin.Android gives the object's JNI reference.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface ICharSequence
    {
    }

    public sealed class String : Object, ICharSequence
    {
        private readonly string _value;

        public String() : this(string.Empty)
        {
        }

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public override string ToString() => _value;
    }

    public class Class : Object
    {
        private Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        /// <summary>The Java name: the lower-cased namespace and the type name, or the [Register] name.</summary>
        public string Name
        {
            get
            {
                var register = (Android.Runtime.RegisterAttribute)Attribute.GetCustomAttribute(Type, typeof(Android.Runtime.RegisterAttribute), false);
                return register?.Name.Replace('/', '.') ?? (Type.Namespace?.ToLowerInvariant() + "." + Type.Name);
            }
        }

        public static Class FromType(Type type) => new Class(type);
    }

    public static class Integer
    {
        public static string ToHexString(int value) => value.ToString("x");
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action _action;

        public Runnable(Action action)
        {
            _action = action;
        }

        public void Run() => _action();
    }

    public class Exception : System.Exception
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }
        /// <summary>
        /// GetFullPath also folds "." and ".." away, which Java's getAbsolutePath does not.
        /// </summary>
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);
    }
}
