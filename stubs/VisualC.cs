// Stand-in for the Microsoft.VisualC attributes that the C++/CLI compiler put on native types.
using System;

namespace Microsoft.VisualC
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class DebugInfoInPDBAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    internal sealed class MiscellaneousBitsAttribute : Attribute
    {
        public MiscellaneousBitsAttribute(int miscellaneousBits)
        {
            m_dwAttrs = miscellaneousBits;
        }

        public int m_dwAttrs;
    }
}
