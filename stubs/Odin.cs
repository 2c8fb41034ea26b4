// Stand-in for Odin Inspector (Sirenix.OdinInspector, Sirenix.Serialization): inspector attributes
// that do nothing, and SerializedScriptableObject as a plain ScriptableObject. Also the namespaces
// the game imports and uses nothing of (UnityEngine.InputSystem, MamboJamboStudios.Utility).
using System;

namespace Sirenix.OdinInspector
{
    public class SerializedScriptableObject : UnityEngine.ScriptableObject { }

    public class ShowInInspectorAttribute : Attribute { }
    public class ButtonAttribute : Attribute { }

    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, bool animate = true) { }
        public object Value { get; set; }
    }

    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, bool animate = true) { }
    }
}

namespace Sirenix.Serialization
{
    internal static class Unused { }
}

namespace UnityEngine.InputSystem
{
    internal static class Unused { }
}

namespace MamboJamboStudios.Utility
{
    internal static class Unused { }
}
