// Stand-in for Prism's Composite Application Library (not served by any registry): named regions,
// each showing its views in the ItemsControl it was attached to.
namespace Microsoft.Practices.Composite.Regions
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Windows.Controls;

    /// <summary>
    /// A named place in a window that shows views.
    /// </summary>
    public interface IRegion
    {
        /// <summary>
        /// The views shown in the region, in order.
        /// </summary>
        IList Views { get; }
    }

    /// <summary>
    /// Attaches regions to controls and finds them by name.
    /// </summary>
    public interface IRegionManager
    {
        IDictionary<string, IRegion> Regions { get; }

        void AttachNewRegion(object regionTarget, string regionName);
    }

    public class Region : IRegion
    {
        private readonly ItemsControl m_Target;

        public Region(ItemsControl target)
        {
            this.m_Target = target;
        }

        public IList Views
        {
            get { return this.m_Target.Items; }
        }
    }

    public class RegionManager : IRegionManager
    {
        private readonly IDictionary<string, IRegion> m_Regions = new Dictionary<string, IRegion>();

        public IDictionary<string, IRegion> Regions
        {
            get { return this.m_Regions; }
        }

        public void AttachNewRegion(object regionTarget, string regionName)
        {
            this.m_Regions[regionName] = new Region((ItemsControl)regionTarget);
        }
    }
}
