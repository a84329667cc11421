using System;

namespace Grassland.Declarative
{
    // The attributes below are read at build time by the weaver (Weaver/ModuleWeaver.cs); the
    // members they ask for are added to the compiled class, nothing reads them at run time.

    /// <summary>
    /// Each [AutoCommand] method X of the class gets a public ICommand XCommand property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class AutoCommandsAttribute : Attribute { }

    /// <summary>
    /// Marks a method with no or one parameter as the body of the XCommand property; a CanX/canX
    /// method or bool property of the class, where there is one, gates it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public class AutoCommandAttribute : Attribute { }

    /// <summary>
    /// The setters of the class's [RaiseChanged] properties raise PropertyChanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class QuickPropertyChangedAttribute : Attribute { }

    /// <summary>
    /// The setter raises PropertyChanged for the property and then for each name given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class RaiseChangedAttribute : Attribute
    {
        public RaiseChangedAttribute(params string[] also)
        {
            this.Also = also ?? new string[0];
        }

        public string[] Also { get; private set; }
    }

    /// <summary>
    /// Every property setter of the class raises PropertyChanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class AutoNotifyPropertyChangedAttribute : Attribute { }

    /// <summary>
    /// The setter of this one property raises PropertyChanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AutoNotifyPropertyAttribute : Attribute { }

    /// <summary>
    /// The class becomes a [DataContract] and its public read-write properties [DataMember]s.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class AutoDataContractAttribute : Attribute { }

    /// <summary>
    /// This one property becomes a [DataMember].
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AutoDataMemberAttribute : Attribute { }

    /// <summary>
    /// Marks the class's own OnPropertyChanged(string) that the notifying setters go through.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class KeepPropertyNotifyChangedAttribute : Attribute { }
}
