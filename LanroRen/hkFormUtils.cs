using System;
using System.Windows.Forms;

namespace LanroRen
{
    public static class hkFormUtils
    {
        /// <summary>
        /// The object of the type that dragged or copied data holds, or null if it holds none.
        /// </summary>
        public static object GetDataFromWinFormsDataObject(IDataObject data, Type type)
        {
            return data != null && data.GetDataPresent(type) ? data.GetData(type) : null;
        }
    }
}
