using System.Reflection;

namespace LanroRen
{
    /// <summary>
    /// The product name and version of the tool, from its assembly.
    /// </summary>
    public static class hkVersionInfo
    {
        public static string GetProductName()
        {
            return ((AssemblyProductAttribute)typeof(hkVersionInfo).Assembly.GetCustomAttribute(typeof(AssemblyProductAttribute))).Product;
        }

        /// <summary>
        /// The major and minor version, for example "1.0".
        /// </summary>
        public static string GetVersionString()
        {
            System.Version version = typeof(hkVersionInfo).Assembly.GetName().Version;
            return version.Major + "." + version.Minor;
        }
    }
}
