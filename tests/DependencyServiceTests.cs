/*
 * Checks the three lifetimes DependencyService gives: itself for IDependencyService, one object
 * for a shared registration, and a new object on each Resolve for a registration that is not
 * shared.
 */
namespace Updater.Tests
{
    using Updater.CoreModule.Services;
    using Updater.Infrastructure.Services;

    using Xunit;

    public class DependencyServiceTests
    {
        [Fact]
        public void SharedRegistrationResolvesOneInstanceAndOtherRegistrationsANewOne()
        {
            var dependencyService = new DependencyService();
            dependencyService.Register<IAppSettingsService, AppSettingsService>(true);
            dependencyService.Register<ILoggingService, Log4NetService>(false);

            // This holds because the constructor registers the service as its own instance.
            Assert.Same(dependencyService, dependencyService.Resolve<IDependencyService>());
            Assert.Same(dependencyService.Resolve<IAppSettingsService>(), dependencyService.Resolve<IAppSettingsService>());
            Assert.NotSame(dependencyService.Resolve<ILoggingService>(), dependencyService.Resolve<ILoggingService>());
        }
    }
}
