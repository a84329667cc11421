/*
 * A stand-alone PropertyInfo that holds a single value of its own, so code that reads and writes
 * through PropertyInfo.GetValue and SetValue can work with a named value no type declares.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Grassland.Enterprise.Applications
{
    /// <summary>
    /// A property that no class declares: a name and a value, typed by the value it starts with
    /// (object when that is null), read and written through GetValue/SetValue like a real one.
    /// </summary>
    public class SyntheticPropertyInfo : PropertyInfo
    {
        private readonly string name;
        private readonly Type propertyType;
        private object value;

        public SyntheticPropertyInfo(string name, object defaultValue)
        {
            this.name = name;
            this.value = defaultValue;
            // PropertyType is fixed here: a default of 5 gives Int32, and a null default gives
            // object.
            this.propertyType = defaultValue == null ? typeof(object) : defaultValue.GetType();
        }

        public override string Name => name;
        public override Type PropertyType => propertyType;
        public override PropertyAttributes Attributes => PropertyAttributes.None;
        public override bool CanRead => true;
        public override bool CanWrite => true;
        /// <summary>
        /// DeclaringType reports this class itself, since no real type declares the property.
        /// </summary>
        public override Type DeclaringType => typeof(SyntheticPropertyInfo);
        public override Type ReflectedType => typeof(SyntheticPropertyInfo);

        /// <summary>
        /// The object argument is ignored, so every caller shares this one value whatever instance
        /// it passes.
        /// </summary>
        public override object GetValue(object obj, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture) => value;

        public override void SetValue(object obj, object value, BindingFlags invokeAttr, Binder binder, object[] index, CultureInfo culture)
        {
            // SetValue stores any value without checking it against PropertyType.
            this.value = value;
        }

        /// <summary>
        /// No accessor methods exist, so code that calls the getter or setter method instead of
        /// GetValue or SetValue gets null or an empty array.
        /// </summary>
        public override MethodInfo[] GetAccessors(bool nonPublic) => new MethodInfo[0];
        public override MethodInfo GetGetMethod(bool nonPublic) => null;
        public override MethodInfo GetSetMethod(bool nonPublic) => null;
        public override ParameterInfo[] GetIndexParameters() => new ParameterInfo[0];
        public override object[] GetCustomAttributes(bool inherit) => new object[0];
        public override object[] GetCustomAttributes(Type attributeType, bool inherit) => new object[0];
        public override bool IsDefined(Type attributeType, bool inherit) => false;
    }
}
