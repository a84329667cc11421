// Stand-in for UnityConfiguration's AddAllConvention: registers every concrete class that implements
// the given interface (an open generic interface matches each of its closed forms) as a mapping of
// that interface to the class, under the name WithName gives (the type's name unless set; an empty
// name is the default registration).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityConfiguration
{
    public class AddAllConvention : IAssemblyScannerConvention
    {
        private Type interfaceType;
        private Func<Type, string> name = x => x.Name;

        public AddAllConvention TypesImplementing(Type interfaceType)
        {
            this.interfaceType = interfaceType;
            return this;
        }

        public AddAllConvention WithName(Func<Type, string> name)
        {
            this.name = name;
            return this;
        }

        public void Process(Type type, IUnityContainer container)
        {
            if (interfaceType == null || !type.IsClass || type.IsAbstract) return;
            foreach (var from in Implemented(type))
            {
                var registrationName = name(type);
                container.RegisterType(from, type, string.IsNullOrEmpty(registrationName) ? null : registrationName, null);
            }
        }

        // The forms of the interface that the type implements. An open generic class is mapped from
        // the open interface when it passes its own type parameters on in order (Service<T> : IService<T>).
        private IEnumerable<Type> Implemented(Type type)
        {
            Type[] interfaces;
            try
            {
                interfaces = type.GetInterfaces();
            }
            catch (Exception ex) when (ex is TypeLoadException || ex is System.IO.FileNotFoundException)
            {
                return Enumerable.Empty<Type>();
            }

            if (!interfaceType.IsGenericTypeDefinition)
            {
                return interfaces.Contains(interfaceType) && !type.ContainsGenericParameters ? new[] { interfaceType } : Enumerable.Empty<Type>();
            }

            var matches = interfaces.Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == interfaceType);
            if (!type.IsGenericTypeDefinition) return matches;
            return matches.Where(x => x.GetGenericArguments().SequenceEqual(type.GetGenericArguments())).Select(x => interfaceType).Take(1);
        }
    }
}
