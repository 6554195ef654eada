/*
 * Tracks which viewer plugins the connected debugger has registered and which of them are enabled,
 * and builds the Viewers and Character menus from that state. Registration events fill a
 * name-to-id map. Each menu item carries a list of viewer names in its Tag, and a click enables or
 * disables every name in the list through SetPluginsEnabled. That call goes to a managed plugin
 * object when the factory has one, and to the client otherwise. On disconnect the checked menu
 * state is saved as EnabledByDefault, and those names are enabled again as plugins re-register.
 * Each character step also sets skin transparency from the skeleton and physics-shape viewers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Havok;
using Utilities;

namespace LanroRen
{
    /// <summary>
    /// Dispose must be called to remove the event subscriptions and menu items that the constructor
    /// adds.
    /// </summary>
    public class hkVdbPluginHandler : IDisposable
    {
        hkVdbFrontEnd m_vdbFrontEnd;

        /// <summary>
        /// Holds plugin name to id. When a name is registered twice, the first id is kept. The map
        /// is cleared and rebuilt on a live connect.
        /// </summary>
        protected Dictionary<string, int> m_registeredPlugins = new Dictionary<string, int>();
        /// <summary>
        /// Holds the ids this handler believes are enabled. For managed plugins an id is added only
        /// when the enable actually took effect. The set is cleared on disconnect.
        /// </summary>
        protected HashSet<int> m_enabledPlugins = new HashSet<int>();
        /// <summary>
        /// Holds the names enabled automatically when they register. Clicks update it only while a
        /// movie is loaded, and each disconnect replaces it with the checked menu state.
        /// </summary>
        protected List<string> m_enabledByDefaultPlugins = new List<string>();
        /// <summary>
        /// These names are enabled whenever they register and are never included by
        /// DisableAllPlugins.
        /// </summary>
        protected List<string> m_requiredPlugins;
        /// <summary>
        /// Set after the enabled state has been saved, so that a second disconnect without a
        /// connect in between cannot overwrite the saved list. It is reset on connect.
        /// </summary>
        bool m_storedDefaultPlugins = false;

        /// <summary>
        /// The getter returns a copy. The setter replaces the whole list, and a null value leaves
        /// it empty.
        /// </summary>
        public string[] EnabledByDefault
        {
            get { return m_enabledByDefaultPlugins.ToArray(); }
            set
            {
                m_enabledByDefaultPlugins.Clear();

                if (value != null)
                {
                    m_enabledByDefaultPlugins.AddRange(value);
                }
            }
        }
        
        public hkVdbPluginHandler(hkVdbFrontEnd owner)
        {
            m_vdbFrontEnd = owner;

            m_requiredPlugins = new List<string>(new string[] { "RemoteObject", "BehaviorServer" });

            // Registers the managed bone plugins with the factory and checks the
            // motion-accumulation item by default.
            RegisterManagedPlugins();

            // Hook up to the vdb client's events
            m_vdbFrontEnd.VdbClient.OnPluginRegistered += OnPluginRegistered;
            m_vdbFrontEnd.VdbClient.OnPluginSelected += OnPluginSelected;
            m_vdbFrontEnd.VdbClient.Disconnecting += OnDisconnect;
            m_vdbFrontEnd.VdbClient.Connected += OnConnect;

            // Hook up to the viewers menu on the front end to update the set of plugins that have already been registered with the connected vdb
            m_vdbFrontEnd.m_viewersMenuItem.DropDownOpening += OnViewersMenuDropDownOpening;
            m_vdbFrontEnd.m_characterMenuItem.DropDownOpening += OnCharactersMenuDropDownOpening ;

            // character transparency override
            m_vdbFrontEnd.BehaviorClient.OnCharacterStepped += OnCharacterStepped;
        }

        public void Dispose()
        {
            // Unhook events
            m_vdbFrontEnd.VdbClient.OnPluginRegistered -= OnPluginRegistered;
            m_vdbFrontEnd.VdbClient.OnPluginSelected -= OnPluginSelected;
            m_vdbFrontEnd.VdbClient.Disconnecting -= OnDisconnect;
            m_vdbFrontEnd.VdbClient.Connected -= OnConnect;
            m_vdbFrontEnd.m_viewersMenuItem.DropDownOpening -= OnViewersMenuDropDownOpening;
            m_vdbFrontEnd.m_characterMenuItem.DropDownOpening -= OnCharactersMenuDropDownOpening;

            // character transparency override
            m_vdbFrontEnd.BehaviorClient.OnCharacterStepped -= OnCharacterStepped;

            // Clearing lists to avoid a leak
            m_vdbFrontEnd.m_viewersMenuItem.DropDownItems.Clear();
            m_vdbFrontEnd.m_characterMenuItem.DropDownItems.Clear();
        }

        /// <summary>
        /// Rebuilds both menus and collects the viewer names of every checked item. Rebuilding
        /// repopulates the front end's menus as a side effect. An item's checked state comes from
        /// AllPluginsEnabled, so the result mirrors the enabled set at call time. A name tagged on
        /// two checked items appears twice in the result.
        /// </summary>
        public string[] GetUiEnabledPlugins()
        {
            List<string> result = new List<string>();
            ToolStripMenuItem menuItem = BuildViewerToolStripMenu();
            foreach (ToolStripItem item in menuItem.DropDownItems)
            {
                List<string> viewerTag = item.Tag as List<string>;
                // Separators and the reused motion-accumulation item have no list Tag, so they
                // never contribute names.
                if (item is ToolStripMenuItem && (item as ToolStripMenuItem).Checked == true && viewerTag != null)
                {
                    viewerTag.ForEach(s => result.Add(s));
                }
            }

            menuItem = BuildCharacterToolStripMenu();
            foreach (ToolStripItem item in menuItem.DropDownItems)
            {
                List<string> viewerTag = item.Tag as List<string>;
                if (item is ToolStripMenuItem && (item as ToolStripMenuItem).Checked == true && viewerTag != null)
                {
                    viewerTag.ForEach(s => result.Add(s));
                }
            }

            return result.ToArray();
        }

        private void OnViewersMenuDropDownOpening(object sender, EventArgs e)
        {
            BuildViewerToolStripMenu();
        }

        private void RegisterManagedPlugins()
        {
            // A return of -1 means registration failed. The failure is only logged, and the
            // remaining plugins are still registered.
            if (hkVdbPluginFactory.Register(typeof(hkVdbDisplayBoneNamesPlugin), m_vdbFrontEnd) == -1)
            {
                hkDataStore.Log.AddError("Failed to register " + hkVdbDisplayBoneNamesPlugin.StaticTitle + " plugin.");
            }
            if (hkVdbPluginFactory.Register(typeof(hkVdbDisplaySelectedBoneNamesPlugin), m_vdbFrontEnd) == -1)
            {
                hkDataStore.Log.AddError("Failed to register " + hkVdbDisplaySelectedBoneNamesPlugin.StaticTitle + " plugin.");
            }
            if (hkVdbPluginFactory.Register(typeof(hkVdbDisplayRootBonePlugin), m_vdbFrontEnd) == -1)
            {
                hkDataStore.Log.AddError("Failed to register " + hkVdbDisplayRootBonePlugin.StaticTitle + " plugin.");
            }
            if (hkVdbPluginFactory.Register(typeof(hkVdbDisplaySkeletonPlugin), m_vdbFrontEnd) == -1)
            {
                hkDataStore.Log.AddError("Failed to register " + hkVdbDisplaySkeletonPlugin.StaticTitle + " plugin.");
            }
            if (hkVdbPluginFactory.Register(typeof(hkVdbDisplayBoneReferenceFramesPlugin), m_vdbFrontEnd) == -1)
            {
                hkDataStore.Log.AddError("Failed to register " + hkVdbDisplayBoneReferenceFramesPlugin.StaticTitle + " plugin.");
            }

            // Default for motion extraction
            m_vdbFrontEnd.m_accumulateMotionMenuItem.Checked = true;
        }

        /// <summary>
        /// Clears the Viewers menu and refills it in a fixed order. The behavior items come first.
        /// Physics groups follow, each added only if the physics layer reports viewer names for it.
        /// Finally, any registered name not covered above gets its own item.
        /// </summary>
        private ToolStripMenuItem BuildViewerToolStripMenu()
        {
            ToolStripMenuItem viewersMenuItem = m_vdbFrontEnd.m_viewersMenuItem;
            viewersMenuItem.DropDownItems.Clear();

            List<ToolStripItem> menuItems = new List<ToolStripItem>();

            // behavior
            menuItems.Add(BuildToolStripItem("Foot IK",       "Behavior Foot IK"));
            menuItems.Add(BuildToolStripItem("Look At IK",    "Behavior Look At IK"));
            menuItems.Add(BuildToolStripItem("Docking",       "Behavior Docking"));
            menuItems.Add(BuildToolStripItem("All Character Poses", "Behavior Pose"));
            menuItems.Add(new ToolStripSeparator());

            // physics
            BuildAndAddPhysicsToolStripItem("Physics Shapes",             menuItems);
            BuildAndAddPhysicsToolStripItem("Contact Points",             menuItems);
            BuildAndAddPhysicsToolStripItem("Constraints",                menuItems);
            BuildAndAddPhysicsToolStripItem("Constraints of Picked Body", menuItems);
            menuItems.Add(new ToolStripSeparator());
            BuildAndAddPhysicsToolStripItem("Center of Mass",             menuItems);
            BuildAndAddPhysicsToolStripItem("Swept Transforms",           menuItems);
            BuildAndAddPhysicsToolStripItem("Inertia Tensors",            menuItems);
            BuildAndAddPhysicsToolStripItem("Convex Radius",              menuItems);
            menuItems.Add(new ToolStripSeparator());
            BuildAndAddPhysicsToolStripItem("Broadphase",                 menuItems);
            BuildAndAddPhysicsToolStripItem("Midphase",                   menuItems);
            BuildAndAddPhysicsToolStripItem("Simulation Islands",         menuItems);
            BuildAndAddPhysicsToolStripItem("Simulation Cells",           menuItems);
            menuItems.Add(new ToolStripSeparator());
            BuildAndAddPhysicsToolStripItem("TOI Counter",                menuItems);
            BuildAndAddPhysicsToolStripItem("Welding",                    menuItems);
            BuildAndAddPhysicsToolStripItem("Inconsistent Winding",       menuItems);
            BuildAndAddPhysicsToolStripItem("Vehicles",                   menuItems);

            // now add everything else
            List<string> registeredPlugins = new List<string>();
            // The keys are copied into a separate list so that names can be removed without
            // touching the registration map.
            string[] registeredPluginsArray = new string[m_registeredPlugins.Count];
            m_registeredPlugins.Keys.CopyTo(registeredPluginsArray, 0);
            registeredPlugins.AddRange(registeredPluginsArray);
            {
                // These names are either never shown as viewers or already appear as items in the
                // Character menu.
                registeredPlugins.Remove("RemoteObject");
                registeredPlugins.Remove("* Grab Memory Snapshot");
                registeredPlugins.Remove("Behavior Characters");
                registeredPlugins.Remove("Behavior World");
                registeredPlugins.Remove("Behavior Extracted Motion");
                registeredPlugins.Remove("Character Model Vectors");
                registeredPlugins.Remove("Behavior Aabb Viewer");
                registeredPlugins.Remove("Behavior Bone Names");
                registeredPlugins.Remove("Behavior Skeletons");
                registeredPlugins.Remove("Behavior World From Model");
                registeredPlugins.Remove("BehaviorServer");
                registeredPlugins.Remove("Scene Data");
                registeredPlugins.Remove("Debug Display");
                registeredPlugins.Remove("Statistics");
                registeredPlugins.Remove("ObjectInspection");

                // Physics viewers listed under "Disabled Viewers" are kept out of the menu
                // entirely.
                List<string> unwantedViewerNames = Methods.Physics.getViewerNames("Disabled Viewers");
                registeredPlugins.RemoveAll(s => unwantedViewerNames.Contains(s));

                // Local-frame viewers are left out here because the Character menu toggles them
                // together under "Show Local Frames".
                List<string> lfViewerNames = Methods.Physics.getViewerNames("Local Frames");
                lfViewerNames.Add("Behavior Local Frames");
                registeredPlugins.RemoveAll(s => lfViewerNames.Contains(s));
            }

            // The managed bone plugins appear only in the Character menu.
            registeredPlugins.Remove(hkVdbDisplayBoneNamesPlugin.StaticName);
            registeredPlugins.Remove(hkVdbDisplaySelectedBoneNamesPlugin.StaticName);
            registeredPlugins.Remove(hkVdbDisplayRootBonePlugin.StaticName);
            registeredPlugins.Remove(hkVdbDisplaySkeletonPlugin.StaticName);
            registeredPlugins.Remove(hkVdbDisplayBoneReferenceFramesPlugin.StaticName);

            // Every name already tagged on a fixed item is removed, so a viewer never gets a
            // second, generic item.
            foreach (ToolStripItem item in menuItems) { List<string> tag = item.Tag as List<string>; if (tag != null) { tag.ForEach(s => registeredPlugins.Remove(s)); } }
            // For example, if the leftover names are {"Foo"}, a separator is added and then an
            // item titled "Foo" that toggles only "Foo". With no leftovers, no trailing separator
            // is added.
            if (registeredPlugins.Count > 0)
            {
                menuItems.Add(new ToolStripSeparator());
                foreach (string k in registeredPlugins)
                {
                    menuItems.Add(BuildToolStripItem(k, k));
                }
            }

            foreach (ToolStripItem item in menuItems) { viewersMenuItem.DropDownItems.Add(item); }

            return viewersMenuItem;
        }

        private void OnCharactersMenuDropDownOpening(object sender, EventArgs e)
        {
            BuildCharacterToolStripMenu();
        }
        /// <summary>
        /// Clears the Character menu and puts the existing motion-accumulation item back first.
        /// That item is reused rather than rebuilt, so its checked state survives each rebuild.
        /// </summary>
        private ToolStripMenuItem BuildCharacterToolStripMenu()
        {
            ToolStripMenuItem characterMenuItem = m_vdbFrontEnd.m_characterMenuItem;
            characterMenuItem.DropDownItems.Clear();
            characterMenuItem.DropDownItems.Add(m_vdbFrontEnd.m_accumulateMotionMenuItem);

            List<ToolStripItem> menuItems = new List<ToolStripItem>();

            menuItems.Add(new ToolStripSeparator());

            menuItems.Add(BuildToolStripItem("Show Aabb",               "Behavior Aabb Viewer"));
            menuItems.Add(BuildToolStripItem(hkVdbDisplayBoneNamesPlugin.StaticTitle, hkVdbDisplayBoneNamesPlugin.StaticName));
            menuItems.Add(BuildToolStripItem(hkVdbDisplaySelectedBoneNamesPlugin.StaticTitle, hkVdbDisplaySelectedBoneNamesPlugin.StaticName));
            menuItems.Add(BuildToolStripItem("Show Extracted Motion",   "Behavior Extracted Motion"));
            List<string> viewerNames = Methods.Physics.getViewerNames("Local Frames");
            viewerNames.Add("Behavior Local Frames");
            // One item toggles the behavior local-frame viewer and every physics local-frame
            // viewer together.
            menuItems.Add(BuildToolStripItem("Show Local Frames",      viewerNames));
            menuItems.Add(BuildToolStripItem("Show Forward Vector",     "Character Model Vectors"));
            menuItems.Add(BuildToolStripItem(hkVdbDisplayRootBonePlugin.StaticTitle, hkVdbDisplayRootBonePlugin.StaticName));
            menuItems.Add(BuildToolStripItem(hkVdbDisplaySkeletonPlugin.StaticTitle, hkVdbDisplaySkeletonPlugin.StaticName));
            menuItems.Add(BuildToolStripItem(hkVdbDisplayBoneReferenceFramesPlugin.StaticTitle, hkVdbDisplayBoneReferenceFramesPlugin.StaticName));
            menuItems.Add(BuildToolStripItem("Show Skin",               "Behavior Characters"));
            menuItems.Add(BuildToolStripItem("Show World From Model",   "Behavior World From Model"));

            foreach (ToolStripItem item in menuItems) { characterMenuItem.DropDownItems.Add(item); }

            return characterMenuItem;
        }

        // Helper version of BuildToolStripItem for building physics viewer items
        private void BuildAndAddPhysicsToolStripItem(string title, List<ToolStripItem> items)
        {
            // A group with no viewer names produces no item at all. This is why physics entries
            // can vary between sessions.
            List<string> names = Methods.Physics.getViewerNames(title);
            if (names.Count > 0)
            {
                items.Add(BuildToolStripItem(title, names));
            }
        }

        private ToolStripItem BuildToolStripItem(string title, string viewerName)
        {
            return BuildToolStripItem(title, new List<string>(new string[] { viewerName }));
        }

        /// <summary>
        /// The item is checked only if every name in the list is registered and enabled. It is
        /// enabled as soon as one name is registered. However, a registered dependency that lacks a
        /// managed plugin object, or whose plugin is disabled, disables the item and ends the scan
        /// at once.
        /// </summary>
        private ToolStripItem BuildToolStripItem(string title, List<string> viewerNames)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(title);
            item.Tag = viewerNames;
            // With CheckOnClick, Checked is toggled before Click fires, so OnViewerMenuItemClicked
            // sees the new state.
            item.CheckOnClick = true;
            item.Checked = AllPluginsEnabled(viewerNames);
            item.Click += OnViewerMenuItemClicked;

            // Disable the menu item if no plugin of this type is registered or if a dependency isn't satisfied
            item.Enabled = false;
            foreach (string name in viewerNames)
            {
                int viewerId;
                if (m_registeredPlugins.TryGetValue(name, out viewerId))
                {
                    item.Enabled = true;

                    hkVdbPlugin plugin = hkVdbPluginFactory.GetPlugin(viewerId);
                    if (plugin != null && plugin.Dependencies != null)
                    {
                        foreach (string dependency in plugin.Dependencies)
                        {
                            int dependencyId;
                            // Dependencies that are not registered are ignored and do not disable
                            // the item.
                            if (m_registeredPlugins.TryGetValue(dependency, out dependencyId))
                            {
                                hkVdbPlugin dependencyPlugin = hkVdbPluginFactory.GetPlugin(dependencyId);
                                if (dependencyPlugin == null || dependencyPlugin.Enabled == false)
                                {
                                    item.Enabled = false;
                                    return item;
                                }
                            }
                        }
                    }
                }
            }

            return item;
        }

        // Toggles one or more plugins based on the viewer menu item being checked/unchecked
        private void OnViewerMenuItemClicked(object sender, EventArgs args)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item != null)
            {
                List<string> viewerNames = item.Tag as List<string>;
                // While a movie is loaded, a click also updates the default list, adding names
                // without duplicates or removing them. This keeps the choice in effect for plugins
                // that register later.
                if (m_vdbFrontEnd.VdbClient.hasMovieLoaded)
                {
                    if (item.Checked)
                    {
                        viewerNames.ForEach(s => { if (!m_enabledByDefaultPlugins.Contains(s)) { m_enabledByDefaultPlugins.Add(s); } });
                    }
                    else
                    {
                        viewerNames.ForEach(s => { m_enabledByDefaultPlugins.Remove(s); });
                    }
                }

                SetPluginsEnabled(viewerNames, item.Checked);
            }
        }

        /// <summary>
        /// Disable all the enabled plugins.
        /// </summary>
        /// <remarks>This method allows you to optionally specify a skip list for the case where there may be
        /// plugins that need to stay enabled.</remarks>
        /// <param name="skipDisableList">Names of plugins that are left enabled.</param>
        public void DisableAllPlugins(string[] skipDisableList)
        {
            // Collects every registered, non-required name that is either on the default list or
            // enabled by id. Names on the skip list are then removed and the rest are disabled.
            // The default list itself is not changed, so these plugins are enabled again the next
            // time they register.
            List<string> pluginNames = new List<string>();
            foreach (KeyValuePair<string, int> pluginInfo in m_registeredPlugins)
            {
                // If not a required plugin...
                if (!m_requiredPlugins.Contains(pluginInfo.Key))
                {
                    // If a plugin of this type enabled...
                    if (EnabledByDefault.Contains(pluginInfo.Key) || m_enabledPlugins.Contains(pluginInfo.Value))
                    {
                        pluginNames.Add(pluginInfo.Key);
                    }
                }
            }

            // For the ugly case where you need to skip disabling something
            foreach ( string skipPlugin in skipDisableList )
            {
                // Names taken from the map's keys are unique, so removing the first match removes
                // the name completely.
                if ( pluginNames.Contains( skipPlugin ) ) pluginNames.Remove( skipPlugin );
            }

            SetPluginsEnabled(pluginNames, false);
        }

        /// <summary>
        /// Enables/disables the specified plugin shapes
        /// </summary>
        public void SetPluginsEnabled(List<string> pluginNames, bool enabled)
        {
            // Unregistered names are ignored. For example, given ["A", "X"] with only A
            // registered, only A is toggled. The front-end options call runs once per batch, and
            // not at all when no name matched.
            List<string> foundPlugins = pluginNames.FindAll(s => m_registeredPlugins.ContainsKey(s));
            foundPlugins.ForEach(s => SetPluginEnabled(m_registeredPlugins[s], enabled));
            if (foundPlugins.Count > 0)
            {
                hkVdbSetOptionsUtil.GetVdbFrontEndOptions(m_vdbFrontEnd);
            }
        }

        /// <summary>
        /// When enabling, an id already in the set is skipped. Without a managed plugin the client
        /// is told to enable the id and the id is recorded unconditionally. For a managed plugin,
        /// Enabled is set and then read back, and the id is recorded only if the plugin reports
        /// enabled. The disable path has no matching already-disabled check.
        /// </summary>
        private void SetPluginEnabled(int id, bool enabled)
        {
            hkVdbPlugin plugin = hkVdbPluginFactory.GetPlugin(id);
            if (enabled == true)
            {
                if (m_enabledPlugins.Contains(id) == false)
                {
                    if (plugin == null)
                    {
                        m_vdbFrontEnd.VdbClient.enablePlugin(id);
                        m_enabledPlugins.Add(id);
                    }
                    else
                    {
                        plugin.Enabled = true;
                        if (plugin.Enabled == true)
                        {
                            m_enabledPlugins.Add(id);
                        }
                    }
                }
            }
            else
            {
                if (plugin == null)
                {
                    m_vdbFrontEnd.VdbClient.disablePlugin(id);
                    m_enabledPlugins.Remove(id);
                }
                else
                {
                    plugin.Enabled = false;
                    if (plugin.Enabled == false)
                    {
                        m_enabledPlugins.Remove(id);
                    }
                }
            }
        }

        // Returns true if any plugins in the list are enabled
        public bool AnyPluginsEnabled(List<string> pluginNames)
        {
            // Returns false for an empty list or when none of the names are registered. Otherwise
            // it returns true if at least one registered name has its id in the enabled set.
            List<string> foundPlugins = pluginNames.FindAll(s => m_registeredPlugins.ContainsKey(s));
            if (foundPlugins.Count > 0)
            {
                return foundPlugins.Find(s => { return m_enabledPlugins.Contains(m_registeredPlugins[s]); }) != null;
            }

            return false;
        }

        // Returns true only if all the plugins in the list are enabled
        public bool AllPluginsEnabled(List<string> pluginNames)
        {
            // Every name must be registered. For example, ["A", "B"] with B unregistered returns
            // false even if A is enabled. An empty list returns true, because both counts are zero
            // and TrueForAll over nothing succeeds.
            List<string> foundPlugins = pluginNames.FindAll(s => m_registeredPlugins.ContainsKey(s));
            if (foundPlugins.Count == pluginNames.Count)
            {
                return foundPlugins.TrueForAll(s => { return m_enabledPlugins.Contains(m_registeredPlugins[s]); });
            }

            return false;
        }

        private void OnPluginSelected(object sender, string pluginName, int id)
        {
        }

        /// <summary>
        /// A repeated name keeps its first id, but the enable check still runs, using that first
        /// id.
        /// </summary>
        private void OnPluginRegistered(object sender, string pluginName, int id)
        {
            // Keep a list of all registered plugins by name
            if ( !m_registeredPlugins.ContainsKey( pluginName ) )
                m_registeredPlugins.Add(pluginName, id);

            // Enable plugins that are enabled by default or required
            if (m_enabledByDefaultPlugins.IndexOf(pluginName) != -1 || m_requiredPlugins.IndexOf(pluginName) != -1)
            {
                List<string> pluginList = new List<string>(new string[] { pluginName });
                SetPluginsEnabled(pluginList, true);
            }
        }

        /// <summary>
        /// Only a live connection that is not recording a movie rebuilds the registrations. Each
        /// managed plugin from the factory is switched off and registered again under its factory
        /// id, and OnPluginRegistered switches it back on if it is required or on the default list.
        /// The save flag is reset on every connect.
        /// </summary>
        private void OnConnect(hbtVdbClient sender)
        {
            // If we're not connected to a file or going to be generating a movie...
            if (sender.connectionType != hbtVdbClient.ConnectionType.Disk && !sender.isRecordingMovie)
            {
                // Plugin index has been reset when the vdb app is re-loaded, so reset references appropriately
                m_registeredPlugins.Clear();

                foreach (hkVdbPlugin plugin in hkVdbPluginFactory.GetPlugins())
                {
                    int id = hkVdbPluginFactory.GetPluginId(plugin.Name);
                    plugin.Enabled = false;
                    OnPluginRegistered(null, plugin.Name, id);
                }
            }

            m_storedDefaultPlugins = false;
        }

        /// <summary>
        /// The save must happen before the enabled set is cleared. The saved names come from menu
        /// checked states, which are computed from that set, so clearing first would save an empty
        /// list.
        /// </summary>
        private void OnDisconnect(hbtVdbClient sender)
        {
            SaveEnabledPlugins();
            m_storedDefaultPlugins = true;
            m_enabledPlugins.Clear();
        }

        /// <summary>
        /// Skins are drawn at 0.33 transparency when the skeleton viewer is enabled, or when any
        /// physics-shape viewer is enabled and the character's ragdoll is in the world. Otherwise
        /// they are drawn at 1.0. The value is pushed to every deformable and rigid skin of the
        /// character on each step.
        /// </summary>
        private void OnCharacterStepped(global::Havok.hbtBehaviorClient client, ulong characterId, float deltaTime)
        {
            hkbClientCharacterState cs = client.getCharacterStateById(characterId);
            if (cs == null)
            {
                return;
            }

            float transparency = 0.0f;

            // The id comes from the factory rather than from the registration map, so this check
            // does not depend on the map having been rebuilt.
            bool displaySkeleton = m_enabledPlugins.Contains(hkVdbPluginFactory.GetPluginId(hkVdbDisplaySkeletonPlugin.StaticName));
            List<string> physicsShapes = Methods.Physics.getViewerNames("Physics Shapes");
            bool displayPhysicsShapes    = AnyPluginsEnabled(physicsShapes);

            hkCharacter ch = hkDataStore.FindCharacterByDebugId(characterId);
            // A character with no data-store entry counts as having no ragdoll.
            bool hasRagdoll = ch != null ? Methods.Physics.isRagdollInWorld(ch.CharacterCLI) : false;

            if (displaySkeleton || ((displayPhysicsShapes == true ) && hasRagdoll != false))
            {
                transparency = 0.33f;
            }
            else
            {
                transparency = 1.0f;
            }

            for (int d = 0; d < cs.m_deformableSkinIds.Count; ++d)
            {
                m_vdbFrontEnd.DisplayHandler.DisplayObjectChangedTransparency(null, cs.m_deformableSkinIds[d], transparency);
            }
            for (int r = 0; r < cs.m_rigidSkinIds.Count; ++r)
            {
                m_vdbFrontEnd.DisplayHandler.DisplayObjectChangedTransparency(null, cs.m_rigidSkinIds[r], transparency);
            }
        }

        /// <summary>
        /// Saves only once per connection. The flag is set by OnDisconnect right after this call
        /// and is cleared again in OnConnect.
        /// </summary>
        private void SaveEnabledPlugins()
        {
            if (m_storedDefaultPlugins == false)
            {
                EnabledByDefault = GetUiEnabledPlugins();
            }
        }
    }
}
