/*
 * Wraps one shared Unity dependency container behind static helpers: the first use of Instance
 * creates it, and every helper forwards registration, lookup or resolution to that same container,
 * so types must be registered before Resolve asks for them.
 */
using System;
using System.Collections.Concurrent;

using Unity;

namespace EmbMachineSDK.Core
{
    /// <summary>
    /// Dependency Injection system
    /// </summary>
    public class ICM
    {
        private static ICM? instance;

        /// <summary>
        /// Private so the container is only built through Instance.
        /// </summary>
        private ICM()
        {
            Container = new UnityContainer();
        }

        public UnityContainer Container { get; private set; }

        public static ICM Instance
        {
            get
            {
                // Created on first access; later accesses return the same object.
                instance ??= new ICM();

                return instance;
            }
        }

        public static void RegisterType<TInterface, TClass>()
            where TInterface : class
            where TClass : class, TInterface
        {
            Instance.Container.RegisterType<TInterface, TClass>();
        }

        public static void RegisterInstance<TInterface>(TInterface instance)
            where TInterface : class
        {
            // The generic argument is TInterface, so Resolve<TInterface> yields this object.
            Instance.Container.RegisterInstance(instance);
        }

        public static bool IsRegistered(Type type)
        {
            return Instance.Container.IsRegistered(type);
        }

        public static bool IsRegistered<T>()
        {
            return Instance.Container.IsRegistered<T>();
        }
        
        public static TInterface Resolve<TInterface>()
            where TInterface : class
        {
            return Instance.Container.Resolve<TInterface>();
        }
    }
}
