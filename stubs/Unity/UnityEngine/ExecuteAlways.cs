// Stand-in for the Unity engine: the [ExecuteAlways] attribute.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class ExecuteAlways : Attribute
    {
    }
}
