namespace Tabula.PresentationInfrastructure.Services
{
    /// <summary>
    /// Shows views in named regions.
    /// </summary>
    public interface INavigationService
    {
        /// <summary>
        /// Shows the view in the region in place of what the region held.
        /// </summary>
        void ChangeView(object view, string regionName);
    }
}
