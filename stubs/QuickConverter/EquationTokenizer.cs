// Stand-in for QuickConverter: only the member the project calls (EquationTokenizer.AddNamespace,
// 006 FileOrganizerModule). No XAML here uses QuickConverter's markup extensions, so the namespaces
// added are only kept for lookup of the types an expression names.
using System;
using System.Collections.Generic;

namespace QuickConverter
{
    public static class EquationTokenizer
    {
        private static readonly HashSet<string> namespaces = new HashSet<string>();

        public static void AddNamespace(Type type)
        {
            namespaces.Add(type.Namespace + ", " + type.Assembly.GetName().Name);
        }
    }
}
