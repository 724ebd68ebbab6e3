// Stands in for Passolo's add-in interface (Pass.AddIn.Core): CPAIWrapperBase and the small CPAI* wrappers.
// Here an IPAI* pointer is a GCHandle (GCHandle.ToIntPtr) to the host's wrapper object: Attach binds a new
// wrapper to that object's state, GetPtr gives the handle back. "new CPAIxxx()" makes a fresh host-side object.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Pass.AddIn.Core
{
    public abstract class CPAIWrapperBase
    {
        private Dictionary<string, object> _state = new Dictionary<string, object>();
        private CPAIWrapperBase _root;
        private GCHandle _handle;
        private bool _attached = true;

        /// <summary>
        /// Gets whether the wrapper is bound to a host object.
        /// </summary>
        public bool Attached
        {
            get { return _attached; }
        }

        /// <summary>
        /// A value of the object's state by name (the properties keep their values under their own names).
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value;
                return _state.TryGetValue(name, out value) ? value : null;
            }
            set
            {
                _state[name] = value;
            }
        }

        /// <summary>
        /// Binds this wrapper to the state of the host object whose handle is given.
        /// </summary>
        public void Attach(IntPtr ptr)
        {
            CPAIWrapperBase target = null;
            if (ptr != IntPtr.Zero)
            {
                try
                {
                    target = GCHandle.FromIntPtr(ptr).Target as CPAIWrapperBase;
                }
                catch (InvalidOperationException)
                {
                }
            }
            _attached = target != null && target.GetType() == GetType();
            if (_attached)
            {
                _root = target._root ?? target;
                _state = target._state;
            }
        }

        /// <summary>
        /// Gets the handle of the host object this wrapper stands for.
        /// </summary>
        public IntPtr GetPtr()
        {
            CPAIWrapperBase root = _root ?? this;
            if (!root._handle.IsAllocated)
            {
                root._handle = GCHandle.Alloc(root);
            }
            return GCHandle.ToIntPtr(root._handle);
        }

        protected T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            return _state.TryGetValue(name, out value) && value != null ? (T)value : default(T);
        }

        protected void Set(object value, [CallerMemberName] string name = null)
        {
            _state[name] = value;
        }

        protected T Obj<T>([CallerMemberName] string name = null) where T : new()
        {
            object value;
            if (!_state.TryGetValue(name, out value) || value == null)
            {
                _state[name] = value = new T();
            }
            return (T)value;
        }
    }

    public class CPAICCInfo : CPAIWrapperBase
    {
    }

    public class CPAICEInfo : CPAIWrapperBase
    {
    }

    public class CPAITokenSelection : CPAIWrapperBase
    {
    }

    public class CPAIExportOptions : CPAIWrapperBase
    {
    }

    public class CPAIExtProject : CPAIWrapperBase
    {
    }

    public class CPAIGlossary : CPAIWrapperBase
    {
    }

    public class CPAITokenSegments : CPAIWrapperBase
    {
    }

    public class CPAISpellCheckResult : CPAIWrapperBase
    {
    }

    public class CPAIResourceEditor : CPAIWrapperBase
    {
    }

    public class CPAIImport : CPAIWrapperBase
    {
    }

    public class CExpImpData : CPAIWrapperBase
    {
    }

    public class CPAIToolInfo : CPAIWrapperBase
    {
    }

    public class CPAITagging : CPAIWrapperBase
    {
    }

    public class CPAIExportTargetData : CPAIWrapperBase
    {
    }

    public class CPAIOptimizeLayout : CPAIWrapperBase
    {
    }

    public class CPAITokenCheck : CPAIWrapperBase
    {
    }

    public class CPAITranslateData : CPAIWrapperBase
    {
    }

    public class CPAITransConnection : CPAIWrapperBase
    {
    }

    public class CPAISpellCheckData : CPAIWrapperBase
    {
    }

    public class CPAIExportTargetFile : CPAIWrapperBase
    {
        public SyncBundleMode Mode { get => Get<SyncBundleMode>(); set => Set(value); }
        public string Path { get => Get<string>(); set => Set(value); }
        public int LangID { get => Get<int>(); set => Set(value); }
        public int ExportID { get => Get<int>(); set => Set(value); }
        public string SplitID { get => Get<string>(); set => Set(value); }
        public string ExportInfo { get => Get<string>(); set => Set(value); }
    }

    public class CPAICustomParserData : CPAIWrapperBase
    {
        public string FileExt { get => Get<string>(); set => Set(value); }
        public string FileDesc { get => Get<string>(); set => Set(value); }
        public int Flags { get => Get<int>(); set => Set(value); }
    }

    public class CPAIInit : CPAIWrapperBase
    {
        public string Ident { get => Get<string>(); set => Set(value); }
        public string ReferFile { get => Get<string>(); set => Set(value); }
        public AddinType Type { get => Get<AddinType>(); set => Set(value); }
        public string Name { get => Get<string>(); set => Set(value); }
        public string InfoText { get => Get<string>(); set => Set(value); }
        public enmPAIStyle Style { get => Get<enmPAIStyle>(); set => Set(value); }
    }

    public class CPAIAddIn : CPAIWrapperBase
    {
    }

    /// <summary>
    /// One display of a resource that a ResourceDisplays component offers.
    /// </summary>
    public class CPAIResourceDisplay : CPAIWrapperBase
    {
        public string Name { get => Get<string>(); set => Set(value); }
        public string Ident { get => Get<string>(); set => Set(value); }
        public int ID { get => Get<int>(); set => Set(value); }
        public ResourceDisplayType Type { get => Get<ResourceDisplayType>(); set => Set(value); }
        public ResourceDisplayFlags Flags { get => Get<ResourceDisplayFlags>(); set => Set(value); }
    }

    public class PropertyDefinition
    {
        public string Prompt { get; set; }
        public PropertyTypeDefinitions Type { get; set; }
        public int Flags { get; set; }
    }

    /// <summary>
    /// The definitions of custom properties that the host asks an add-in for, by the index of the name.
    /// </summary>
    public class CPAIPropertyDefinitions : CPAIWrapperBase
    {
        public Dictionary<int, PropertyDefinition> Definitions => Obj<Dictionary<int, PropertyDefinition>>();

        private PropertyDefinition At(int inx)
        {
            PropertyDefinition def;
            if (!Definitions.TryGetValue(inx, out def))
            {
                Definitions[inx] = def = new PropertyDefinition();
            }
            return def;
        }

        public void SetPrompt(int inx, string prompt)
        {
            At(inx).Prompt = prompt;
        }

        public void SetType(int inx, PropertyTypeDefinitions type)
        {
            At(inx).Type = type;
        }

        public void SetFlags(int inx, int flags)
        {
            At(inx).Flags = flags;
        }
    }
}
