// Stand-in for Android.Runtime: attributes and helpers the app's classes carry.
using System;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    /// <summary>The Java name a managed type or member is known by.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class Extensions
    {
        /// <summary>
        /// A plain managed cast here, throwing InvalidCastException when the object does not
        /// implement TResult; Xamarin.Android casts on the Java side and can give a new wrapper.
        /// </summary>
        public static TResult JavaCast<TResult>(this Java.Lang.IJavaObject instance) where TResult : class => (TResult)(object)instance;
    }

    /// <summary>
    /// Gives a library's Resource fields the application's values for the same names, as the
    /// application's build does on a device.
    /// </summary>
    public static class ResourceIdManager
    {
        private static Type _application;

        public static Type ApplicationResource
        {
            get => _application ?? (_application = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetCustomAttribute<ResourceDesignerAttribute>())
                .Where(a => a != null && a.IsApplication)
                .Select(a => AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(a.FullName)).FirstOrDefault(t => t != null))
                .FirstOrDefault());
            set => _application = value;
        }

        /// <summary>Fills every library's Resource fields that the application's Resource class also names.</summary>
        public static void UpdateIdValues()
        {
            var app = ApplicationResource;
            if (app == null)
                return;
            var libraries = AppDomain.CurrentDomain.GetAssemblies().Where(a => a != app.Assembly && !a.IsDynamic)
                .SelectMany(a => a.GetTypes().Where(t => t.Name == "Resource" && t.IsClass && !t.IsNested));
            foreach (var nested in libraries.SelectMany(l => l.GetNestedTypes()))
            {
                var target = app.GetNestedType(nested.Name);
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => !f.IsLiteral && !f.IsInitOnly && f.FieldType == typeof(int)))
                {
                    var source = target?.GetField(field.Name, BindingFlags.Public | BindingFlags.Static);
                    if (source != null)
                        field.SetValue(null, source.GetValue(null));
                }
            }
        }
    }
}
