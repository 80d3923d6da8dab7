// Stand-in for Frictionless (ServiceFactory): a registry of services resolved by type.
using System;
using System.Collections.Generic;

namespace Frictionless
{
    public class ServiceFactory
    {
        private static ServiceFactory instance;

        // Registered types, each with its instance once made (null until first resolved).
        private readonly Dictionary<Type, object> singletons = new Dictionary<Type, object>();

        public static ServiceFactory Instance => instance ??= new ServiceFactory();

        // Forgets all registrations and instances.
        public void Reset() => singletons.Clear();

        // One instance of T, made when first resolved.
        public void RegisterSingleton<T>() where T : class, new()
        {
            singletons[typeof(T)] = null;
        }

        // The registered T, or null when T is not registered.
        public T Resolve<T>() where T : class
        {
            if (!singletons.TryGetValue(typeof(T), out var service))
            {
                return null;
            }
            if (service == null)
            {
                service = Activator.CreateInstance<T>();
                singletons[typeof(T)] = service;
            }
            return (T)service;
        }

        // Called by the engine stand-in's reset: the next Instance starts empty.
        internal static void HostReset() => instance = null;
    }
}
