// Stand-in for MvvmCross's IoC (MvvmCross.Platform.Mvx and its simple container): only the members
// the app calls. A singleton is built once and cached, a type registration builds anew on each
// resolve, and constructor parameters are resolved from the container.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform.IoC
{
    public class MvxSimpleIoCContainer
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly object _lock = new object();

        public static MvxSimpleIoCContainer Instance { get; private set; } = new MvxSimpleIoCContainer();

        /// <summary>Starts an empty container, as each app start (or test) does.</summary>
        public static MvxSimpleIoCContainer Initialize() => Instance = new MvxSimpleIoCContainer();

        public bool CanResolve(Type type)
        {
            lock (_lock) return _resolvers.ContainsKey(type);
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_lock) _resolvers.TryGetValue(type, out resolver);
            resolved = resolver?.Invoke();
            return resolver != null;
        }

        public object Resolve(Type type)
        {
            object resolved;
            // The MvvmCross container throws MvxIoCResolveException, a subclass of MvxException,
            // where this stub throws a plain MvxException; catching MvxException works with both.
            if (!TryResolve(type, out resolved))
                throw new MvxException("Failed to resolve type {0}", type.FullName);
            return resolved;
        }

        public void RegisterSingleton(Type type, object instance) => Register(type, () => instance);

        public void RegisterSingleton(Type type, Func<object> constructor)
        {
            var lazy = new Lazy<object>(constructor, System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
            Register(type, () => lazy.Value);
        }

        public void RegisterType(Type type, Func<object> constructor) => Register(type, constructor);

        private void Register(Type type, Func<object> resolver)
        {
            lock (_lock) _resolvers[type] = resolver;
        }

        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                              ?? throw new MvxException("No public constructor on {0}", type.FullName);
            var arguments = constructor.GetParameters().Select(p =>
            {
                object value;
                if (TryResolve(p.ParameterType, out value)) return value;
                if (p.HasDefaultValue) return p.DefaultValue;
                throw new MvxException("Failed to resolve parameter {0} of type {1} when creating {2}", p.Name,
                    p.ParameterType.Name, type.FullName);
            }).ToArray();
            return constructor.Invoke(arguments);
        }
    }
}

namespace MvvmCross.Platform
{
    using MvvmCross.Platform.IoC;

    public static class Mvx
    {
        private static MvxSimpleIoCContainer Container => MvxSimpleIoCContainer.Instance;

        public static bool CanResolve<T>() where T : class => Container.CanResolve(typeof(T));

        public static T Resolve<T>() where T : class => (T)Container.Resolve(typeof(T));

        public static bool TryResolve<T>(out T resolved) where T : class
        {
            object value;
            var found = Container.TryResolve(typeof(T), out value);
            resolved = value as T;
            return found;
        }

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
            => Container.RegisterSingleton(typeof(TInterface), instance);

        public static void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Container.RegisterSingleton(typeof(TInterface), () => constructor());

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Container.RegisterType(typeof(TInterface), () => constructor());

        public static void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => Container.RegisterType(typeof(TFrom), () => Container.IoCConstruct(typeof(TTo)));

        public static void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Container.RegisterSingleton(typeof(TInterface), Container.IoCConstruct(typeof(TType)));

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => Container.RegisterSingleton(typeof(TInterface), () => Container.IoCConstruct(typeof(TType)));

        public static T IocConstruct<T>() where T : class => (T)Container.IoCConstruct(typeof(T));

        public static object IocConstruct(Type type) => Container.IoCConstruct(type);

        public static void Trace(string format, params object[] args) => MvxTrace.Trace(MvxTraceLevel.Diagnostic, format, args);

        public static void Trace(MvxTraceLevel level, string format, params object[] args) => MvxTrace.Trace(level, format, args);

        public static void Warning(string format, params object[] args) => MvxTrace.Warning(format, args);

        public static void Error(string format, params object[] args) => MvxTrace.Error(format, args);

        public static void TaggedTrace(string tag, string format, params object[] args) => MvxTrace.TaggedTrace(MvxTraceLevel.Diagnostic, tag, format, args);

        public static void TaggedTrace(MvxTraceLevel level, string tag, string format, params object[] args) => MvxTrace.TaggedTrace(level, tag, format, args);

        public static void TaggedWarning(string tag, string format, params object[] args) => MvxTrace.TaggedTrace(MvxTraceLevel.Warning, tag, format, args);

        public static void TaggedError(string tag, string format, params object[] args) => MvxTrace.TaggedTrace(MvxTraceLevel.Error, tag, format, args);
    }
}
