namespace Updater.Infrastructure.Presentation
{
    /// <summary>
    /// A view's model.
    /// </summary>
    public interface IPresenter
    {
    }

    /// <summary>
    /// A presenter of the view TView.
    /// </summary>
    public interface IPresenter<TView> : IPresenter
    {
        TView View { get; }
    }
}
