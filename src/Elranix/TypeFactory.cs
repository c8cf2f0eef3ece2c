namespace Elranix
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The C# types a script may make with new(name).
    /// </summary>
    public static class TypeFactory
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>
        /// A name added again takes the later type.
        /// </summary>
        public static void AddTypes(string name, Type type)
        {
            types[name] = type;
        }

        public static void ClearTypes()
        {
            types.Clear();
        }

        public static object Create(string name)
        {
            Type type;
            if (!types.TryGetValue(name, out type))
            {
                throw new KeyNotFoundException("Elranix :: type not registered : " + name);
            }
            return Activator.CreateInstance(type);
        }
    }
}
