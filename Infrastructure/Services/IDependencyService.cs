namespace Updater.Infrastructure.Services
{
    /// <summary>
    /// Registers and resolves the program's classes.
    /// </summary>
    public interface IDependencyService
    {
        /// <summary>
        /// Maps TFrom to TTo; with sharedInstance every Resolve returns one instance, else a new one.
        /// </summary>
        void Register<TFrom, TTo>(bool sharedInstance) where TTo : TFrom;

        T Resolve<T>();
    }
}
