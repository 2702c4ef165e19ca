/*
 * Registers this assembly's WinRT projections with ComWrappersSupport as soon as the module loads.
 */
using System.Runtime.CompilerServices;

namespace WinRT
{
    internal static class ProjectionInitializer
    {
        [ModuleInitializer]
        public static void InitializeProjection()
        {
            global::WinRT.ComWrappersSupport.RegisterProjectionAssembly(typeof(ProjectionInitializer).Assembly);
        }
    }
}
