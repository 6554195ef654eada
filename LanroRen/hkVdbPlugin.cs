using System.Collections.Generic;

namespace LanroRen
{
    /// <SUMMARY>
    /// Plugin's to VDB should register themselves with VDB's RegisterPlugin method
    /// so that when VDB receives a CONNECTED message the plugin can have a chance to
    /// setup itself with its dependencies.
    /// </SUMMARY>
    public interface hkVdbPlugin
    {
        /// <SUMMARY>
        /// Visual debugger for the plugin to work with.
        /// </SUMMARY>
        hkVdbFrontEnd FrontEnd { set; }
        /// <SUMMARY>
        /// Title of plugin for menu option naming
        /// </SUMMARY>
        string Title { get; }
        /// <SUMMARY>
        /// Name for the plugin
        /// </SUMMARY>
        string Name { get;}
        /// <SUMMARY>
        /// Whether the plugin is enabled
        /// </SUMMARY>
        bool Enabled { get; set; }
        /// <SUMMARY>
        /// List of names of VdbPlugins that must be enabled before this plugin can be enabled.
        /// If this list is non-empty, a checkbox to enable will not be created
        /// </SUMMARY>
        List<string> Dependencies { get; }
    }
}
