/*
 * Returns the entry assembly's simple name, which is the part of its full display name before the
 * first comma.
 */
using System;
using System.Reflection;

namespace CalvoMex
{
    public static class AssemblyNameParser
    {
        public static string GetAssemblyName()
        {
            string fullAssemblyName = Assembly.GetEntryAssembly().FullName;
            return fullAssemblyName.Substring(0, fullAssemblyName.IndexOf(",", StringComparison.Ordinal));
        }
    }
}
