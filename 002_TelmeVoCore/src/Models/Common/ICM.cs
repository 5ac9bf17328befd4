using System;
using Unity;

namespace TelmeVo.Core.Models.Common
{
    /// <summary>
    /// IoC類別，提供依賴反轉功能。
    /// </summary>
    public class ICM
    {
        private static ICM instance;

        /// <summary>
        /// 實例化一個ICM物件。
        /// </summary>
        private ICM()
        {
            Container = new UnityContainer();
        }

        /// <summary>
        /// Unity容器實例。
        /// </summary>
        public UnityContainer Container { get; private set; }

        /// <summary>
        /// 實體。
        /// </summary>
        public static ICM Instance
        {
            // The container is created on first access, so every static member below shares one
            // container for the life of the process.
            get { return instance ?? (instance = new ICM()); }
        }

        /// <summary>
        /// 註冊介面與類別。
        /// </summary>
        /// <typeparam name="TInterface">介面型別。</typeparam>
        /// <typeparam name="TClass">類別型別。</typeparam>
        public static void RegisterType<TInterface, TClass>() where TInterface : class where TClass : class, TInterface
        {
            // Each Resolve builds a new TClass; registering the same TInterface again replaces the
            // earlier mapping.
            Instance.Container.RegisterType<TInterface, TClass>();
        }

        /// <summary>
        /// 註冊實例。
        /// </summary>
        /// <typeparam name="TInterface">介面型別。</typeparam>
        /// <param name="instance">實例。</param>
        public static void RegisterInstance<TInterface>(TInterface instance) where TInterface : class
        {
            // Resolve returns this same object every time instead of building a new one.
            Instance.Container.RegisterInstance<TInterface>(instance);
        }

        /// <summary>
        /// 判斷型別是否已註冊。
        /// </summary>
        /// <param name="type">類別型別。</param>
        /// <returns>是否已註冊為布林值。</returns>
        public static bool IsRegistered(Type type)
        {
            return Instance.Container.IsRegistered(type);
        }

        /// <summary>
        /// 判斷型別是否已註冊。
        /// </summary>
        /// <typeparam name="T">類別型別。</typeparam>
        /// <returns>是否已註冊為布林值。</returns>
        public static bool IsRegistered<T>()
        {
            return Instance.Container.IsRegistered<T>();
        }

        /// <summary>
        /// 取得指定型別的實例。
        /// </summary>
        /// <typeparam name="TInterface">介面型別。</typeparam>
        /// <returns>實例。</returns>
        public static TInterface Resolve<TInterface>() where TInterface : class
        {
            // An unregistered interface cannot be built and throws ResolutionFailedException;
            // check IsRegistered first when registration is optional.
            return Instance.Container.Resolve<TInterface>();
        }
    }
}
