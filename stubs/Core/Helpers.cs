// Stand-in for the maker's helpers, ElleLia.Helpers: veto delegates that every member must pass.
// Written from the module's calls; not the maker's code.
using System;
using System.Linq;

namespace ElleLia.Helpers
{
    public delegate bool BoolDelegate();
    public delegate bool BoolDelegate<T>(T p_value);

    public static class BoolDelegateExtensions
    {
        /// <summary>
        /// True when every member returns true; a null delegate has no member to refuse.
        /// </summary>
        public static bool InvokeAllMembers(this BoolDelegate p_delegate)
        {
            return p_delegate == null || p_delegate.GetInvocationList().Cast<BoolDelegate>().All(d => d());
        }

        public static bool InvokeAllMembers<T>(this BoolDelegate<T> p_delegate, T p_value)
        {
            return p_delegate == null || p_delegate.GetInvocationList().Cast<BoolDelegate<T>>().All(d => d(p_value));
        }
    }
}
