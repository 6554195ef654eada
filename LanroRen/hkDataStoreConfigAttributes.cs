using System;

namespace LanroRen
{
    /// <summary>
    /// Marks a setting of hkDataStoreConfig as one the user edits in the options dialog.
    /// </summary>
    public class hkExposeToUserAttrib : Attribute
    {
        /// <summary>
        /// The name shown in the options dialog; null shows the part of the key after the dot.
        /// </summary>
        public readonly string DisplayName;

        /// <summary>
        /// The constructor. The setting is shown under its own name.
        /// </summary>
        public hkExposeToUserAttrib()
        {
        }

        /// <summary>
        /// The constructor. The setting is shown under the given name.
        /// </summary>
        public hkExposeToUserAttrib(string displayName)
        {
            DisplayName = displayName;
        }
    }

    /// <summary>
    /// The description of a setting, shown under it in the options dialog.
    /// </summary>
    public class hkDescriptionAttrib : Attribute
    {
        public readonly string Description;

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkDescriptionAttrib(string description)
        {
            Description = description;
        }
    }

    /// <summary>
    /// The value a setting has until one is stored. Its type is the type the setting is read as.
    /// </summary>
    public class hkDefaultAttrib : Attribute
    {
        public readonly object Value;

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkDefaultAttrib(object value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// The range, both ends included, that the options dialog accepts for a float setting.
    /// </summary>
    public class hkFloatRangeAttrib : Attribute
    {
        public readonly float Min;
        public readonly float Max;

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkFloatRangeAttrib(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// The range, both ends included, that the options dialog accepts for an int setting.
    /// </summary>
    public class hkIntRangeAttrib : Attribute
    {
        public readonly int Min;
        public readonly int Max;

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkIntRangeAttrib(int min, int max)
        {
            Min = min;
            Max = max;
        }
    }

    /// <summary>
    /// The strings the options dialog offers for a string setting.
    /// </summary>
    public class hkEnumAttrib : Attribute
    {
        public readonly string[] Values;

        /// <summary>
        /// The constructor, with the strings to offer.
        /// </summary>
        public hkEnumAttrib(string[] values)
        {
            Values = values;
        }

        /// <summary>
        /// The constructor, offering the names of an enum type.
        /// </summary>
        public hkEnumAttrib(Type enumType)
        {
            Values = Enum.GetNames(enumType);
        }
    }

    /// <summary>
    /// Marks a setting stored in the machine's settings file rather than the user's.
    /// </summary>
    public class hkMachineAttrib : Attribute
    {
    }

    /// <summary>
    /// A callback that hkDataStoreConfig.SetValue passes each new value through; it returns the
    /// value to store.
    /// </summary>
    public class hkCustomStorageCallbackAttrib : Attribute
    {
        public readonly Func<hkDataStoreConfig, string, object, object> Callback;

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkCustomStorageCallbackAttrib(Func<hkDataStoreConfig, string, object, object> callback)
        {
            Callback = callback;
        }
    }

    /// <summary>
    /// The user guide page of a form.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class hkHelpUrlAttribute : Attribute
    {
        public readonly string Url;

        /// <summary>
        /// The constructor.
        /// </summary>
        public hkHelpUrlAttribute(string url)
        {
            Url = url;
        }
    }
}
