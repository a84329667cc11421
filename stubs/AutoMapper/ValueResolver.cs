// Stand-in for AutoMapper's old static API: a value resolver computes one destination member from
// the whole source object (ForMember(..., y => y.ResolveUsing<TResolver>())).
namespace AutoMapper
{
    public interface IValueResolver
    {
        object Resolve(object source);
    }

    public abstract class ValueResolver<TSource, TDestination> : IValueResolver
    {
        public object Resolve(object source)
        {
            return ResolveCore((TSource)source);
        }

        protected abstract TDestination ResolveCore(TSource source);
    }
}
