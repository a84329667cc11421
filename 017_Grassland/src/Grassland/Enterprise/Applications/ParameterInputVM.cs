/*
 * Holds one report parameter's name, type, entered value and property descriptor, plus a
 * single-string wrapper used for namespace and reference lists.
 */
using System;
using System.Reflection;
using Grassland.Declarative;

namespace Grassland.Enterprise.Applications
{
    public class ParameterInputVM
    {
        public string Name { get; set; }
        public Type Type { get; set; }
        public object Value { get; set; }
        public SyntheticPropertyInfo PropertyInfo { get; set; }

    }

    public class InputValue
    {
        public string Value { get; set; }
    }
}
