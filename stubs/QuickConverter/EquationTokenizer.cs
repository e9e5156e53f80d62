// Stand-in for QuickConverter.EquationTokenizer: AddNamespace (called by PLS/src/App.xaml.cs)
// keeps the namespace and assembly of each type it is given, the names that binding equations may
// use. No XAML of the project writes a QuickConverter equation, so nothing parses them here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QuickConverter
{
    public static class EquationTokenizer
    {
        private static readonly List<Tuple<string, Assembly>> namespaces = new List<Tuple<string, Assembly>>();

        public static void AddNamespace(Type type)
        {
            var entry = Tuple.Create(type.Namespace, type.Assembly);
            lock (namespaces)
            {
                if (!namespaces.Contains(entry))
                    namespaces.Add(entry);
            }
        }
    }
}
