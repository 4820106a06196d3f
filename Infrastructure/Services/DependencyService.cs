/*
 * Wraps one Unity container per instance, so every registration and resolution goes through the
 * same container. Register chooses between one shared object and a new object per Resolve, and
 * Resolve builds T from earlier registrations.
 */
namespace Updater.Infrastructure.Services
{
    using Unity;

    /// <summary>
    /// IDependencyService over a Unity container; it resolves itself as IDependencyService.
    /// </summary>
    public class DependencyService : IDependencyService
    {
        #region Fields

        private readonly IUnityContainer m_Container = new UnityContainer();

        #endregion

        #region Constructors

        public DependencyService()
        {
            // Any class resolved here can take IDependencyService in its constructor and receives
            // this same instance.
            this.m_Container.RegisterInstance<IDependencyService>(this);
        }

        #endregion

        #region Methods

        public void Register<TFrom, TTo>(bool sharedInstance) where TTo : TFrom
        {
            if (sharedInstance)
            {
                this.m_Container.RegisterSingleton<TFrom, TTo>();
            }
            else
            {
                this.m_Container.RegisterType<TFrom, TTo>();
            }
        }

        public T Resolve<T>()
        {
            return this.m_Container.Resolve<T>();
        }

        #endregion
    }
}
