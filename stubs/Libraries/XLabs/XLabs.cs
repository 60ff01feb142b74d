// Replacement of XLabs (not served): the IoC resolver with a simple container (registrations are
// factories, resolved on each call), and a stand-in of the Android device it registers.
using System;
using System.Collections.Generic;
using XLabs.Ioc;

namespace XLabs.Ioc
{
    public interface IResolver
    {
        T Resolve<T>() where T : class;
    }

    public interface IDependencyContainer
    {
        IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class;
        IResolver GetResolver();
    }

    public class SimpleContainer : IDependencyContainer
    {
        private readonly Dictionary<Type, Func<IResolver, object>> _factories = new Dictionary<Type, Func<IResolver, object>>();
        private readonly ContainerResolver _resolver;

        public SimpleContainer() { _resolver = new ContainerResolver(this); }

        public IDependencyContainer Register<T>(Func<IResolver, T> func) where T : class
        {
            lock (_factories) { _factories[typeof(T)] = r => func(r); }
            return this;
        }

        public IResolver GetResolver() => _resolver;

        private sealed class ContainerResolver : IResolver
        {
            private readonly SimpleContainer _container;
            public ContainerResolver(SimpleContainer container) { _container = container; }

            public T Resolve<T>() where T : class
            {
                Func<IResolver, object> factory;
                lock (_container._factories)
                {
                    if (!_container._factories.TryGetValue(typeof(T), out factory)) return null;
                }
                return (T)factory(this);
            }
        }
    }

    public static class Resolver
    {
        private static IResolver _resolver;

        public static bool IsSet => _resolver != null;

        public static void SetResolver(IResolver resolver) { _resolver = resolver; }

        public static T Resolve<T>() where T : class
        {
            if (_resolver == null) throw new InvalidOperationException("IResolver has not been set. Please set it by calling Resolver.SetResolver(resolver) method.");
            return _resolver.Resolve<T>();
        }
    }
}

namespace XLabs.Platform.Device
{
    /// <summary>The device's screen; the app registers it but reads none of its members.</summary>
    public interface IDisplay
    {
    }

    public interface IDevice
    {
        IDisplay Display { get; }
    }

    /// <summary>Stand-in of the running Android phone.</summary>
    public class AndroidDevice : IDevice
    {
        public static IDevice CurrentDevice { get; } = new AndroidDevice();

        public IDisplay Display { get; } = new PhoneDisplay();

        private sealed class PhoneDisplay : IDisplay
        {
        }
    }
}

namespace XLabs.Platform.Services.Media
{
    /// <summary>The camera and gallery service of XLabs; the app imports its namespace but calls none of it.</summary>
    public interface IMediaPicker
    {
    }
}
