namespace LanroRen
{
    /// <summary>
    /// Access to the parameters of custom nodes by name; "name:i" names entry i of an array.
    /// </summary>
    public static class hkCustomNodeUtils
    {
        /// <summary>
        /// The array parameter of the node, or null if it has no such array.
        /// </summary>
        public static hkList<object> GetArray(hkBaseNode node, string name)
        {
            hkCustomNode customNode = node as hkCustomNode;
            return customNode == null ? null : customNode.ParameterList.GetValue(name) as hkList<object>;
        }

        /// <summary>
        /// Sets the parameter, or entry i of the array parameter for "name:i"; an i one past the
        /// last entry adds the value at the end.
        /// </summary>
        public static void SetLeafValue(hkBaseNode node, string path, object value)
        {
            string[] parts = path.Split(':');
            if (parts.Length == 1)
            {
                ((hkCustomNode)node).ParameterList.Add(path, value);
                return;
            }
            hkList<object> array = GetArray(node, parts[0]);
            int index = int.Parse(parts[1]);
            if (index == array.Count)
            {
                array.Add(value);
            }
            else
            {
                array[index] = value;
            }
        }
    }
}
