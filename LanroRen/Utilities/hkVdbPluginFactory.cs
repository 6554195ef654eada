using System;
using System.Collections.Generic;
using LanroRen;

namespace Utilities
{
    /// <summary>
    /// Makes and keeps the managed viewer plugins, one per name, under ids past those of the
    /// game's own viewers, so a plugin id never stands for a viewer of the game.
    /// </summary>
    public static class hkVdbPluginFactory
    {
        private const int k_firstId = 1000;
        private static readonly List<hkVdbPlugin> s_plugins = new List<hkVdbPlugin>();

        /// <summary>
        /// Makes a plugin of the type for the front end, in place of any plugin of the same name,
        /// and returns its id; -1 when the type is not a plugin.
        /// </summary>
        public static int Register(Type pluginType, hkVdbFrontEnd frontEnd)
        {
            hkVdbPlugin plugin = Activator.CreateInstance(pluginType) as hkVdbPlugin;
            if (plugin == null)
            {
                return -1;
            }
            plugin.FrontEnd = frontEnd;
            int id = GetPluginId(plugin.Name);
            if (id == -1)
            {
                s_plugins.Add(plugin);
                return k_firstId + s_plugins.Count - 1;
            }
            s_plugins[id - k_firstId] = plugin;
            return id;
        }

        /// <summary>
        /// Null for an id of none of these plugins (a viewer of the game).
        /// </summary>
        public static hkVdbPlugin GetPlugin(int id)
        {
            int index = id - k_firstId;
            return index >= 0 && index < s_plugins.Count ? s_plugins[index] : null;
        }

        public static IEnumerable<hkVdbPlugin> GetPlugins()
        {
            return s_plugins;
        }

        /// <summary>
        /// -1 when no plugin has the name.
        /// </summary>
        public static int GetPluginId(string name)
        {
            int index = s_plugins.FindIndex(p => p.Name == name);
            return index == -1 ? -1 : k_firstId + index;
        }
    }
}
