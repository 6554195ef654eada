using System;
using System.Reflection;

namespace LanroRen
{
    public static class hkAssembly
    {
        /// <summary>
        /// The public constructor of type taking a single argument of argumentType, or null.
        /// </summary>
        public static ConstructorInfo FindConstructor(Type type, Type argumentType)
        {
            foreach (ConstructorInfo constructor in type.GetConstructors())
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(argumentType))
                {
                    return constructor;
                }
            }
            return null;
        }
    }
}
