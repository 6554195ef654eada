/*
 * Three viewer plugins that each expose one display option of hkSelectBonesHelper. Each class
 * passes the reflected PropertyInfo for its option to the hkVdbBonePluginBase constructor. Its
 * Title and Name overrides return the same strings as its static StaticTitle and StaticName
 * properties.
 */
using Havok;
using Havok.Graphics;
using CustomControls;

namespace LanroRen
{
    public class hkVdbDisplayRootBonePlugin : hkVdbBonePluginBase
    {
        /// <summary>
        /// Static so the display strings can be read without creating the plugin; the Title
        /// override below returns this same value.
        /// </summary>
        public static string StaticTitle
        {
            get { return "Show Root Bone"; }
        }

        public static string StaticName
        {
            get { return "Managed Show Root Bone"; }
        }

        public override string Title
        {
            get { return StaticTitle; }
        }

        public override string Name
        {
            get { return StaticName; }
        }

        /// <summary>
        /// The string must match a public property of hkSelectBonesHelper exactly, since
        /// GetProperty returns null when no such property exists.
        /// </summary>
        public hkVdbDisplayRootBonePlugin()
            : base(typeof(hkSelectBonesHelper).GetProperty("DisplayRootBone"))
        { }
    }

    /// <summary>
    /// Same pattern as the root bone option, bound to DisplayBoneNames.
    /// </summary>
    public class hkVdbDisplayBoneNamesPlugin : hkVdbBonePluginBase
    {
        public static string StaticTitle
        {
            get { return "Show Bone Names"; }
        }

        public static string StaticName
        {
            get { return "Managed Show Bone Names"; }
        }

        public override string Title
        {
            get { return StaticTitle; }
        }

        public override string Name
        {
            get { return StaticName; }
        }

        /// <summary>
        /// Renaming DisplayBoneNames on hkSelectBonesHelper requires updating this string, because
        /// the compiler does not check it.
        /// </summary>
        public hkVdbDisplayBoneNamesPlugin()
            : base(typeof(hkSelectBonesHelper).GetProperty("DisplayBoneNames"))
        { }
    }

    /// <summary>
    /// Same pattern as the root bone option, bound to DisplayBoneReferenceFrames.
    /// </summary>
    public class hkVdbDisplayBoneReferenceFramesPlugin : hkVdbBonePluginBase
    {
        public static string StaticTitle
        {
            get { return "Show Bone Reference Frames"; }
        }

        public static string StaticName
        {
            get { return "Managed Show Bone Reference Frames"; }
        }

        public override string Title
        {
            get { return StaticTitle; }
        }

        public override string Name
        {
            get { return StaticName; }
        }

        /// <summary>
        /// The property name is looked up by reflection each time a plugin instance is created.
        /// </summary>
        public hkVdbDisplayBoneReferenceFramesPlugin()
            : base(typeof(hkSelectBonesHelper).GetProperty("DisplayBoneReferenceFrames"))
        { }
    }
}
