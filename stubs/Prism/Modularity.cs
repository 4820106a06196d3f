// Stand-in for Prism's Composite Application Library (not served by any registry): the module
// contract and attribute that CoreModule is written against.
namespace Microsoft.Practices.Composite.Modularity
{
    using System;

    /// <summary>
    /// A module that the program creates and initializes at start.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// Names a module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }
}
