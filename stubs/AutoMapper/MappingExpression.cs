// Stand-in for AutoMapper's old static API: the fluent configuration of one map (ForMember) and of
// one destination member (MapFrom, UseValue, ResolveUsing).
using System;
using System.Linq.Expressions;

namespace AutoMapper
{
    public interface IMappingExpression<TSource, TDestination>
    {
        IMappingExpression<TSource, TDestination> ForMember(Expression<Func<TDestination, object>> destinationMember, Action<IMemberConfigurationExpression<TSource>> memberOptions);
    }

    public interface IMemberConfigurationExpression<TSource>
    {
        /// <summary>The member's value is the expression's value; a null met on the way gives null.</summary>
        void MapFrom<TMember>(Expression<Func<TSource, TMember>> sourceMember);

        /// <summary>The member always gets this value.</summary>
        void UseValue<TValue>(TValue valueToUse);

        /// <summary>The member's value comes from a new TValueResolver given the whole source.</summary>
        void ResolveUsing<TValueResolver>() where TValueResolver : IValueResolver;
    }

    internal sealed class MappingExpression<TSource, TDestination> : IMappingExpression<TSource, TDestination>
    {
        private readonly TypeMap map;

        public MappingExpression(TypeMap map)
        {
            this.map = map;
        }

        public IMappingExpression<TSource, TDestination> ForMember(Expression<Func<TDestination, object>> destinationMember, Action<IMemberConfigurationExpression<TSource>> memberOptions)
        {
            var body = destinationMember.Body;
            // A value-type member arrives boxed: x => (object)x.TotalValue.
            while (body is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked)) body = unary.Operand;
            var member = body as MemberExpression ?? throw new ArgumentException("ForMember needs a member of the destination type: " + destinationMember, nameof(destinationMember));

            var options = new MemberConfiguration();
            memberOptions(options);
            if (options.Value != null) map.Members[member.Member.Name] = options.Value;
            return this;
        }

        private sealed class MemberConfiguration : IMemberConfigurationExpression<TSource>
        {
            public Func<object, object> Value { get; private set; }

            public void MapFrom<TMember>(Expression<Func<TSource, TMember>> sourceMember)
            {
                var compiled = sourceMember.Compile();
                Value = source =>
                {
                    try
                    {
                        return compiled((TSource)source);
                    }
                    catch (NullReferenceException)
                    {
                        return null;
                    }
                };
            }

            public void UseValue<TValue>(TValue valueToUse)
            {
                Value = source => valueToUse;
            }

            public void ResolveUsing<TValueResolver>() where TValueResolver : IValueResolver
            {
                Value = source => ((IValueResolver)Activator.CreateInstance(typeof(TValueResolver), true)).Resolve(source);
            }
        }
    }
}
