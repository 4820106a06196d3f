namespace Updater.CoreModule.Views.DebugLog
{
    using Updater.Infrastructure.Presentation;

    /// <summary>
    /// The debug log view; its Model is the presenter it binds to.
    /// </summary>
    public interface IDebugLogView
    {
        IPresenter Model { get; set; }
    }
}
