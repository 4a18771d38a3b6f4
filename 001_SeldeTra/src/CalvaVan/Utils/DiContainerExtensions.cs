using Zenject;

namespace CalvaVan.Utils
{
    public static class DiContainerExtensions
    {
        /// <summary>
        /// Binds the class and every interface it implements to one shared instance, so an
        /// IInitializable, ITickable or IDisposable controller is the same object as the class.
        /// </summary>
        public static ConcreteBinder BindAllAsSingle<T>(this DiContainer container)
        {
            return container.BindAllInterfacesAndSelf<T>().To<T>().AsSingle();
        }
    }
}
