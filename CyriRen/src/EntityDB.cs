using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace CyriRen
{
    /// <summary>
    /// The list of classes that Entity.Make and GUIEntity.Make can build, found by their class
    /// name in the assemblies given to AddEntitySource.
    /// </summary>
    internal static class EntityDB
    {
        private static Dictionary<string, Type> Types = new Dictionary<string, Type>();

        /// <summary>
        /// Adds every class of the assembly at the given path, public or internal, under its class
        /// name. Nested and abstract classes are left out. A class of a later source replaces one
        /// of the same name. A missing or unreadable file is logged and skipped.
        /// </summary>
        public static void AddEntitySource(string AssemblyPath)
        {
            if (!File.Exists(AssemblyPath))
            {
                LogFile.Write("[EntityDB] Adding entity source: file " + AssemblyPath + " does not exist.");
                return;
            }

            Assembly Source = null;
            try
            {
                // An assembly that is already loaded is used as it is, so the types found here
                // are the very types the running code uses.
                string FullName = AssemblyName.GetAssemblyName(AssemblyPath).FullName;
                foreach (Assembly Loaded in AppDomain.CurrentDomain.GetAssemblies())
                    if (Loaded.FullName == FullName)
                        Source = Loaded;
                if (Source == null)
                    Source = Assembly.LoadFrom(AssemblyPath);
            }
            catch (Exception E)
            {
                LogFile.Write("[EntityDB] Adding entity source: could not load " + AssemblyPath + ": " + E.Message);
                return;
            }

            foreach (Type T in Source.GetTypes())
                if (T.IsClass && !T.IsAbstract && !T.IsNested)
                    Types[T.Name] = T;
        }

        /// <summary>
        /// The class registered under the given name, or null if there is none.
        /// </summary>
        public static Type Get(string TypeName)
        {
            Type T;
            if (TypeName != null && Types.TryGetValue(TypeName, out T))
                return T;
            return null;
        }

        /// <summary>
        /// The name a class is registered under, or null if it is not registered.
        /// </summary>
        public static string GetName(Type T)
        {
            foreach (KeyValuePair<string, Type> Entry in Types)
                if (Entry.Value == T)
                    return Entry.Key;
            return null;
        }
    }
}
