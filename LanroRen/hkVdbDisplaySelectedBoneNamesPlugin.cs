using Havok;
using CustomControls;
using Utilities;

namespace LanroRen
{
    /// <summary>
    /// This plugin displays a text description for each selected joint of a character controlled by behavior.
    /// </summary>
    public class hkVdbDisplaySelectedBoneNamesPlugin : hkVdbBonePluginBase
    {
        /// <summary>
        /// Title is the menu caption and Name is the key the plugin is registered and enabled
        /// under; the viewers menu hides this Name so it shows only in the character menu.
        /// </summary>
        public static string StaticTitle { get { return "Show Selected Bone Names"; } }
        public static string StaticName { get { return "Managed Show Selected Bone Names"; } }

        public override string Title { get { return StaticTitle; } }
        public override string Name { get { return StaticName; } }

        /// <summary>
        /// The base class is given the helper property this plugin switches, looked up by name, so
        /// renaming that property breaks it.
        /// </summary>
        public hkVdbDisplaySelectedBoneNamesPlugin()
            : base(typeof(hkSelectBonesHelper).GetProperty("DisplaySelectedBoneNames"))
        {
        }
    }
}
