using System;

namespace LanroRen
{
    /// <summary>
    /// The unit in which the tool shows times: frames or seconds.
    /// </summary>
    public enum hkTimeDisplayUnit
    {
        Frames,
        Seconds
    }

    /// <summary>
    /// The data store's playback settings, read from the Playback.* keys of the config.
    /// </summary>
    public static partial class hkDataStore
    {
        /// <summary>
        /// Whether animations and the cache play once and stop, or loop over and over.
        /// </summary>
        public enum PlaybackModes
        {
            Loop,
            PlayOnce
        }

        /// <summary>
        /// The unit stored under Playback.TimeDisplayUnits.
        /// </summary>
        public static hkTimeDisplayUnit TimeDisplayUnits
        {
            get { return (hkTimeDisplayUnit)Enum.Parse(typeof(hkTimeDisplayUnit), (string)Config.GetValue("Playback.TimeDisplayUnits")); }
        }

        /// <summary>
        /// The mode stored under Playback.PlaybackMode.
        /// </summary>
        public static PlaybackModes PlaybackMode
        {
            get { return (PlaybackModes)Enum.Parse(typeof(PlaybackModes), (string)Config.GetValue("Playback.PlaybackMode")); }
        }
    }
}
