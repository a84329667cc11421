/*
 * A Fody weaver that rewrites the compiled module after the build, driven by attributes it matches
 * by short name. Execute visits every class and, in order, adds lazy command properties, makes
 * setters notify (adding an INotifyPropertyChanged event first when needed) and adds serialization
 * attributes. All emitted code refers to the class through Self and Bind, so generic classes get
 * references on Foo<T> rather than on the open definition. Base-type walks use Resolve, which
 * stops quietly at types whose assembly can't be loaded.
 */
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

/// <summary>
/// Adds, after compilation, the members the Grassland.Declarative attributes stand for:
/// an ICommand XCommand property per [AutoCommand] method X of an [AutoCommands] class; notifying
/// setters for the properties of [AutoNotifyPropertyChanged] classes and for [AutoNotifyProperty]
/// and [RaiseChanged] properties (INotifyPropertyChanged added where the class has none);
/// [DataContract]/[DataMember] for [AutoDataContract] classes and [AutoDataMember] properties.
/// The added code only calls the runtime helpers of Grassland.Declarative (CommandAmender,
/// NotificationAmender), which do the work. Members already written out (an XCommand property, a
/// setter that already notifies) are left as they are.
/// </summary>
public class ModuleWeaver : BaseModuleWeaver
{
    /// <summary>
    /// False keeps the reference to Grassland.Declarative in the woven assembly, because the
    /// emitted code calls CommandAmender and NotificationAmender at run time.
    /// </summary>
    public override bool ShouldCleanReference => false;

    public override IEnumerable<string> GetAssembliesForScanning()
    {
        // FindTypeDefinition looks only in these assemblies, so each helper and framework type
        // used below must live in one of them.
        return new[] { "Grassland.Declarative", "mscorlib", "System", "netstandard", "System.Runtime", "System.ObjectModel", "System.Runtime.Serialization" };
    }

    public override void Execute()
    {
        // ToList takes a snapshot of the types before any class is changed.
        foreach (var type in ModuleDefinition.GetTypes().Where(x => x.IsClass && !x.IsInterface).ToList())
        {
            if (Has(type, "AutoCommandsAttribute"))
                AddCommands(type);

            var autoNotify = Has(type, "AutoNotifyPropertyChangedAttribute");
            // A property qualifies only if it is an instance property with both accessors and a
            // setter that has a body, either the class or the property is marked, and the setter
            // doesn't already notify.
            var notifying = type.Properties.Where(p => p.SetMethod != null && p.SetMethod.HasBody && !p.SetMethod.IsStatic && p.GetMethod != null &&
                    (autoNotify || Has(p, "AutoNotifyPropertyAttribute") || Has(p, "RaiseChangedAttribute")) && !AlreadyNotifies(p.SetMethod)).ToList();
            // The event is added only when neither the class, its bases nor their interfaces
            // already provide INotifyPropertyChanged, which stops a second PropertyChanged event
            // being declared.
            if (notifying.Any() && !Implements(type, "System.ComponentModel.INotifyPropertyChanged"))
                AddPropertyChangedEvent(type);
            foreach (var property in notifying)
                NotifyInSetter(type, property);

            var autoData = Has(type, "AutoDataContractAttribute");
            // With [AutoDataContract], every public, readable, settable, non-indexed instance
            // property is taken; without it, only [AutoDataMember] properties are taken. Either
            // way, properties that already carry DataMember or IgnoreDataMember keep their own
            // choice.
            var members = type.Properties.Where(p => autoData ? p.GetMethod != null && p.GetMethod.IsPublic && !p.GetMethod.IsStatic && p.SetMethod != null && !p.HasParameters : Has(p, "AutoDataMemberAttribute"))
                .Where(p => !Has(p, "DataMemberAttribute") && !Has(p, "IgnoreDataMemberAttribute")).ToList();
            // [DataContract] is added only for [AutoDataContract] classes; an [AutoDataMember]
            // property gets [DataMember] whatever its class carries.
            if (autoData && !Has(type, "DataContractAttribute"))
                type.CustomAttributes.Add(DataContract(type));
            foreach (var property in members)
                property.CustomAttributes.Add(new CustomAttribute(DefaultConstructor("System.Runtime.Serialization.DataMemberAttribute")));
        }
    }

    private void AddCommands(TypeDefinition type)
    {
        // The command type isn't named here: it is whatever Initialize returns, and it becomes the
        // type of both the field and the property.
        var initialize = ModuleDefinition.ImportReference(FindTypeDefinition("Grassland.Declarative.CommandAmender`1").Methods.Single(m => m.Name == "Initialize"));
        var command = initialize.ReturnType;
        var self = Self(type);
        var amender = Bind(initialize, initialize.DeclaringType.MakeGenericInstanceType(self));
        foreach (var method in type.Methods.Where(m => Has(m, "AutoCommandAttribute")).ToList())
        {
            // The first letter is upper-cased and "Command" appended, so a method save gives
            // SaveCommand. A property of that name already declared in the class or in a
            // resolvable base wins, and the method is skipped.
            var name = char.ToUpperInvariant(method.Name[0]) + method.Name.Substring(1) + "Command";
            if (HasProperty(type, name))
                continue;
            // The angle brackets make a name that C# code can't declare, so the field can't clash
            // with a user field.
            var field = new FieldDefinition("<" + name + ">k__Amended", FieldAttributes.Private, command);
            type.Fields.Add(field);
            var fieldRef = new FieldReference(field.Name, command, self);
            var getter = new MethodDefinition("get_" + name, MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName, command);
            var il = getter.Body.GetILProcessor();
            // This instruction is created first so the branch below can target it; it is appended
            // only after the initialising block.
            var load = il.Create(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, fieldRef);
            // When the field is already set, the initialising block is skipped, so Initialize runs
            // once, on the first read. After that, the same command is returned each time.
            il.Emit(OpCodes.Brtrue, load);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldstr, name);
            il.Emit(OpCodes.Call, amender);
            // The first ldarg.0 is still on the stack beneath the call's result, and it serves as
            // the target object of this store.
            il.Emit(OpCodes.Stfld, fieldRef);
            il.Append(load);
            il.Emit(OpCodes.Ldfld, fieldRef);
            il.Emit(OpCodes.Ret);
            getter.Body.OptimizeMacros();
            type.Methods.Add(getter);
            // The property is get-only; nothing else writes the field.
            type.Properties.Add(new PropertyDefinition(name, PropertyAttributes.None, command) { GetMethod = getter });
        }
    }

    /// <summary>
    /// Reads the old value on entry and, on every return, calls
    /// NotificationAmender&lt;T&gt;.OnPropertyChanged(this, "P", old, value, P).
    /// </summary>
    private void NotifyInSetter(TypeDefinition type, PropertyDefinition property)
    {
        var amender = FindTypeDefinition("Grassland.Declarative.NotificationAmender`1");
        var open = ModuleDefinition.ImportReference(amender.Methods.Single(m => m.Name == "OnPropertyChanged"));
        var call = new GenericInstanceMethod(Bind(open, ModuleDefinition.ImportReference(amender).MakeGenericInstanceType(Self(type))));
        call.GenericArguments.Add(property.PropertyType);
        var getter = Bind(property.GetMethod, Self(type));
        // A virtual getter is called with callvirt, so the old and new values are read through any
        // override.
        var read = property.GetMethod.IsVirtual ? OpCodes.Callvirt : OpCodes.Call;

        var body = property.SetMethod.Body;
        // Short branch forms are expanded before instructions are inserted, so branch offsets
        // can't overflow; OptimizeMacros shortens them again at the end.
        body.SimplifyMacros();
        var old = new VariableDefinition(property.PropertyType);
        body.Variables.Add(old);
        // The added local needs zero-initialised locals to verify.
        body.InitLocals = true;
        var il = body.GetILProcessor();
        var first = body.Instructions.First();
        // The old value is read by calling the getter before any of the original setter runs.
        il.InsertBefore(first, il.Create(OpCodes.Ldarg_0));
        il.InsertBefore(first, il.Create(read, getter));
        il.InsertBefore(first, il.Create(OpCodes.Stloc, old));

        var tail = il.Create(OpCodes.Ldarg_0);
        // Each ret becomes a jump to the shared tail. Branches that targeted a ret now land on
        // that jump, so every exit path passes through the notification.
        foreach (var ret in body.Instructions.Where(x => x.OpCode == OpCodes.Ret).ToList())
        {
            ret.OpCode = OpCodes.Br;
            ret.Operand = tail;
        }
        il.Append(tail);
        il.Emit(OpCodes.Ldstr, property.Name);
        il.Emit(OpCodes.Ldloc, old);
        // Argument 1 of an instance setter is the incoming value. The getter is then read again,
        // so the helper also receives the value the setter actually left in place.
        il.Emit(OpCodes.Ldarg_1);
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(read, getter);
        il.Emit(OpCodes.Call, call);
        il.Emit(OpCodes.Ret);
        body.OptimizeMacros();
    }

    /// <summary>
    /// A plain PropertyChanged event on a field of its own, for a class that has no
    /// INotifyPropertyChanged; NotifyHelper raises it through that field.
    /// </summary>
    private void AddPropertyChangedEvent(TypeDefinition type)
    {
        // The event is declared as a private field plus explicit add and remove methods, which is
        // the shape C# gives a field-like event.
        var handler = ModuleDefinition.ImportReference(FindTypeDefinition("System.ComponentModel.PropertyChangedEventHandler"));
        var delegateType = FindTypeDefinition("System.Delegate");
        // NotSerialized keeps subscribers out of the serialized state of the object.
        var field = new FieldDefinition("PropertyChanged", FieldAttributes.Private | FieldAttributes.NotSerialized, handler);
        type.Fields.Add(field);
        var fieldRef = new FieldReference(field.Name, handler, Self(type));
        var e = new EventDefinition("PropertyChanged", EventAttributes.None, handler);
        // One loop builds both accessors: each does field =
        // (PropertyChangedEventHandler)Delegate.Combine or Remove(field, value).
        foreach (var accessor in new[] { "Combine", "Remove" })
        {
            var method = new MethodDefinition(accessor == "Combine" ? "add_PropertyChanged" : "remove_PropertyChanged",
                MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName | MethodAttributes.NewSlot | MethodAttributes.Virtual | MethodAttributes.Final,
                TypeSystem.VoidReference);
            method.Parameters.Add(new ParameterDefinition("value", ParameterAttributes.None, handler));
            var il = method.Body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, fieldRef);
            il.Emit(OpCodes.Ldarg_1);
            // The two-parameter overload picks Combine(Delegate, Delegate) and Remove(Delegate,
            // Delegate), not the array form of Combine.
            il.Emit(OpCodes.Call, ModuleDefinition.ImportReference(delegateType.Methods.Single(m => m.Name == accessor && m.Parameters.Count == 2)));
            il.Emit(OpCodes.Castclass, handler);
            il.Emit(OpCodes.Stfld, fieldRef);
            il.Emit(OpCodes.Ret);
            type.Methods.Add(method);
            if (accessor == "Combine") e.AddMethod = method; else e.RemoveMethod = method;
        }
        type.Events.Add(e);
        type.Interfaces.Add(new InterfaceImplementation(ModuleDefinition.ImportReference(FindTypeDefinition("System.ComponentModel.INotifyPropertyChanged"))));
    }

    /// <summary>
    /// [DataContract], with IsReference where a base class's contract has it (derived contracts
    /// must agree with their base on it).
    /// </summary>
    private CustomAttribute DataContract(TypeDefinition type)
    {
        var attribute = new CustomAttribute(DefaultConstructor("System.Runtime.Serialization.DataContractAttribute"));
        // The walk goes up the base chain. It stops at the first base that has a contract, or
        // where a base can't be resolved.
        for (var t = Resolve(type.BaseType); t != null; t = Resolve(t.BaseType))
        {
            var contract = t.CustomAttributes.FirstOrDefault(x => x.AttributeType.Name == "DataContractAttribute");
            if (contract == null) continue;
            // IsReference is copied only when the base sets it to true. A base without it, or with
            // false, leaves the default.
            if (contract.Properties.Any(x => x.Name == "IsReference" && true.Equals(x.Argument.Value)))
                attribute.Properties.Add(new CustomAttributeNamedArgument("IsReference", new CustomAttributeArgument(TypeSystem.BooleanReference, true)));
            break;
        }
        return attribute;
    }

    private MethodReference DefaultConstructor(string attributeType)
    {
        // Single throws unless the attribute has exactly one parameterless instance constructor.
        return ModuleDefinition.ImportReference(FindTypeDefinition(attributeType).GetConstructors().Single(c => !c.IsStatic && !c.HasParameters));
    }

    /// <summary>
    /// A setter that already raises (written out by hand or woven before) is left alone.
    /// </summary>
    private static bool AlreadyNotifies(MethodDefinition setter)
    {
        // This matches on any called method with one of these names, whatever its declaring type,
        // plus anything declared on NotifyHelper. OnPropertyChanged is the helper that the woven
        // setter calls, so a setter woven once is recognised on a later run.
        return setter.Body.Instructions.Select(x => x.Operand).OfType<MethodReference>().Any(m =>
            m.Name == "OnPropertyChanged" || m.Name == "RaisePropertyChanged" || m.Name == "NotifyPropertyChanged" || m.Name == "Amend" ||
            m.Name == "OnQuickPropertyChanged" || m.DeclaringType.Name == "NotifyHelper");
    }

    private static bool Has(ICustomAttributeProvider provider, string attributeName)
    {
        // Only the simple name is compared, so an attribute with this name from any namespace
        // counts.
        return provider.CustomAttributes.Any(x => x.AttributeType.Name == attributeName);
    }

    private static bool HasProperty(TypeDefinition type, string name)
    {
        // The walk ends when a base is missing or unresolvable. Properties beyond that point are
        // not seen.
        for (var t = type; t != null; t = Resolve(t.BaseType))
            if (t.Properties.Any(p => p.Name == name))
                return true;
        return false;
    }

    private static bool Implements(TypeDefinition type, string interfaceName)
    {
        // The type's own full name is checked too, so that the recursion into an interface matches
        // the interface itself. Interfaces inherited by interfaces are followed recursively, and
        // base classes by the loop.
        for (var t = type; t != null; t = Resolve(t.BaseType))
            if (t.FullName == interfaceName || t.Interfaces.Any(i => i.InterfaceType.FullName == interfaceName || Implements(Resolve(i.InterfaceType), interfaceName)))
                return true;
        return false;
    }

    private static TypeDefinition Resolve(TypeReference type)
    {
        try
        {
            // A null reference gives null, and so does a type whose assembly can't be found. Every
            // walk above treats either as the end of the chain.
            return type?.Resolve();
        }
        catch (AssemblyResolutionException)
        {
            return null;
        }
    }

    /// <summary>
    /// The class as seen from inside itself (Foo&lt;T&gt; for a generic class).
    /// </summary>
    private static TypeReference Self(TypeDefinition type)
    {
        // A field or method reference used inside a generic class must go through this instance
        // over its own parameters, not through the open definition.
        return type.HasGenericParameters ? type.MakeGenericInstanceType(type.GenericParameters.ToArray()) : (TypeReference)type;
    }

    /// <summary>
    /// The method as a member of the given (generic instance) declaring type.
    /// </summary>
    private static MethodReference Bind(MethodReference method, TypeReference declaringType)
    {
        // This compares by reference: only the very same TypeReference object returns the method
        // unchanged.
        if (method.DeclaringType == declaringType)
            return method;
        // A fresh reference copies the signature onto the new declaring type. Parameter and return
        // types keep the open types, such as T, and those resolve against the instance's
        // arguments.
        var bound = new MethodReference(method.Name, method.ReturnType, declaringType)
        {
            HasThis = method.HasThis,
            ExplicitThis = method.ExplicitThis,
            CallingConvention = method.CallingConvention
        };
        foreach (var parameter in method.Parameters)
            bound.Parameters.Add(new ParameterDefinition(parameter.ParameterType));
        // Generic parameters are re-created so that they are owned by the new reference; a
        // GenericInstanceMethod can then supply its arguments.
        foreach (var parameter in method.GenericParameters)
            bound.GenericParameters.Add(new GenericParameter(parameter.Name, bound));
        return bound;
    }
}
