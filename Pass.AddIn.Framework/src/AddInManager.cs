using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Pass.AddIn.Core;

namespace Pass.AddIn.Framework
{
    /// <summary>
    /// One add-in found: a DLL holding AddInComponent classes.
    /// </summary>
    public class AddInToken
    {
        internal AddInToken(int index, string path, List<Type> types, CPAIApplicationTools apptools)
        {
            Index = index;
            Path = path;
            Types = types;
            ApplicationTools = apptools;
        }

        public int Index { get; }

        public string Path { get; }

        internal List<Type> Types { get; }

        /// <summary>
        /// One instance per component type, created on the first request.
        /// </summary>
        internal Dictionary<Type, AddInComponent> Components { get; } = new Dictionary<Type, AddInComponent>();

        internal CPAIApplicationTools ApplicationTools { get; set; }

        internal CPAIAddIn PAIAddIn { get; set; }
    }

    /// <summary>
    /// Finds the add-ins of a folder and gives each add-in's components.
    /// </summary>
    public static class AddInManager
    {
        private static readonly List<AddInToken> _addIns = new List<AddInToken>();

        /// <summary>
        /// Loads each DLL of the folder that holds AddInComponent classes as an add-in (once per path).
        /// </summary>
        public static void DetermineAddIns(string path, CPAIApplicationTools apptools)
        {
            // Only the folder itself is searched, not its subfolders.
            string[] files = Directory.GetFiles(path, "*.dll");
            // Sorting fixes the load order, so within one call the indexes follow file name order.
            Array.Sort(files, StringComparer.OrdinalIgnoreCase);
            foreach (string file in files)
            {
                // A DLL that is already known by path, ignoring case, keeps its token and index.
                if (_addIns.Exists(t => string.Equals(t.Path, file, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // When some types fail to load, the ones that loaded are still searched; the
                    // failed ones are null.
                    types = ex.Types;
                }
                catch (BadImageFormatException)
                {
                    // A DLL that is not a .NET assembly is skipped.
                    continue;
                }
                // Only concrete subclasses count; the framework's own component classes never do.
                List<Type> components = new List<Type>(Array.FindAll(types, t => t != null && !t.IsAbstract && typeof(AddInComponent).IsAssignableFrom(t) && t.Assembly != typeof(AddInComponent).Assembly));
                if (components.Count > 0)
                {
                    // The index is the token's position in the list; no code removes tokens, so
                    // indexes stay fixed.
                    _addIns.Add(new AddInToken(_addIns.Count, file, components, apptools));
                }
            }
        }

        /// <summary>
        /// The add-in of that index, or null past the last.
        /// </summary>
        public static AddInToken GetAddInToken(int index)
        {
            // A negative index also gives null.
            return index >= 0 && index < _addIns.Count ? _addIns[index] : null;
        }

        /// <summary>
        /// The add-in's one instance of its class derived from T, or null where it has none.
        /// </summary>
        public static T RequestAddInComponent<T>(int index) where T : AddInComponent
        {
            AddInToken token = GetAddInToken(index);
            // The first type of the add-in that is assignable to T wins, in the assembly's type
            // order.
            Type type = token == null ? null : token.Types.Find(t => typeof(T).IsAssignableFrom(t));
            if (type == null)
            {
                return null;
            }
            AddInComponent component;
            if (!token.Components.TryGetValue(type, out component))
            {
                component = (AddInComponent)Activator.CreateInstance(type);
                token.Components[type] = component;
            }
            // Tools and the host add-in are set on every request, so values set on the token later
            // also reach cached components.
            component.ApplicationTools = token.ApplicationTools;
            component.PAIAddIn = token.PAIAddIn;
            // A component that is not itself the AddIn gets the add-in's AddIn component, created
            // on demand; this is null when the DLL has none.
            component.AddInInstance = component as AddIn ?? RequestAddInComponent<AddIn>(index);
            return (T)component;
        }

        /// <summary>
        /// True where no component of the add-in implements the function of that name (Tools' functions may lack the "Tool" prefix).
        /// </summary>
        public static bool DisregardMethod(int index, string name)
        {
            AddInToken token = GetAddInToken(index);
            if (token == null)
            {
                return true;
            }
            foreach (Type type in token.Types)
            {
                foreach (MethodInfo method in type.GetMethods())
                {
                    // GetBaseDefinition gives the first declaration, so this finds overrides of
                    // framework methods.
                    Type declaring = method.GetBaseDefinition().DeclaringType;
                    // Only overrides count. A tool function also matches with a "Tool" prefix: a
                    // method Run matches "ToolRun".
                    if ((method.Name == name || "Tool" + method.Name == name) && method.DeclaringType != declaring && declaring.Assembly == typeof(AddInComponent).Assembly)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Lets go of the add-in's components; the next request creates them anew.
        /// </summary>
        public static void UnloadAddIn(int index)
        {
            AddInToken token = GetAddInToken(index);
            if (token != null)
            {
                // Only the instances go; the token, its index and its types stay, and the assembly
                // stays loaded.
                token.Components.Clear();
            }
        }
    }
}
