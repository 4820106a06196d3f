/*
 * Replaces whatever a named region shows with a single view, using the region manager supplied at
 * construction; ChangeView clears the region's views before adding, so afterwards the region holds
 * just that view.
 */
namespace Tabula.PresentationInfrastructure.Services
{
    using System;

    using Microsoft.Practices.Composite.Regions;

    public class NavigationService : INavigationService
    {
        #region Fields

        private readonly IRegionManager m_RegionManager;

        #endregion

        #region Constructors

        public NavigationService(IRegionManager regionManager)
        {
            // Checked here so that a missing manager fails at construction, not at the first
            // ChangeView.
            if (regionManager == null)
            {
                throw new ArgumentNullException("regionManager");
            }

            this.m_RegionManager = regionManager;
        }

        #endregion

        #region Methods

        public void ChangeView(object view, string regionName)
        {
            var views = this.m_RegionManager.Regions[regionName].Views;
            views.Clear();
            views.Add(view);
        }

        #endregion
    }
}
