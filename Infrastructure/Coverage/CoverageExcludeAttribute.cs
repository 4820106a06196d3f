namespace Updater.Infrastructure.Coverage
{
    using System;

    /// <summary>
    /// Marks a class that code coverage leaves out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CoverageExcludeAttribute : Attribute
    {
    }
}
