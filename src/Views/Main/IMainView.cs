namespace Updater.CoreModule.Views.Main
{
    using Updater.Infrastructure.Presentation;

    /// <summary>
    /// The main view; its Model is the presenter it binds to.
    /// </summary>
    public interface IMainView
    {
        IPresenter Model { get; set; }
    }
}
