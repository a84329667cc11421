/*
 * Contracts for reading and writing named configuration values. IConfigurationManager reads values
 * by name, with a generic or a runtime type, and writes them with local and default flags before a
 * Save. Set<T> returns an IConfigurationSet that reads and writes values through property
 * expressions on T.
 */
namespace Grassland.Foundation
{
    using System;
    using System.Linq.Expressions;

    public interface IConfigurationManager
    {
        void Save();
        T Get<T>(string propertyName);
        object Get(Type type, string propertyName);
        void Configure<T>(string configurationName, T value, bool local = false);
        void Configure<T>(string configurationName, T value, bool local, bool hasDefault);
        IConfigurationSet<T> Set<T>();
    }

    public interface IConfigurationSet<T>
    {
        void Configure<T1>(Expression<Func<T, T1>> configurationExpression, T1 value);
        T1 Get<T1>(Expression<Func<T, T1>> configurationExpression);
    }
}
