using System.Reflection;

namespace ELDALIA.PerformanceRigging.Resources
{
    /// <summary>
    /// Provides assembly infomration about this assembly
    /// </summary>
    public static class ResourceAssembly
    {
        

        /// <summary>
        /// Get the assembly where these resources are stored
        /// </summary>
        /// <returns></returns>
        public static Assembly GetAssembly()
        {
            // Icons must be embedded in the assembly that contains this class.
            return Assembly.GetExecutingAssembly();
        }

        public static string GetNameSpace()
        {
            // The trailing dot lets callers append a resource path directly.
            return typeof(ResourceAssembly).Namespace + ".";
        }
    }
}
