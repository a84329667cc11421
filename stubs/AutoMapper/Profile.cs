// Stand-in for AutoMapper's old static API: a Profile groups maps; Mapper.AddProfile runs its
// Configure, whose Mapper.CreateMap calls register the maps.
namespace AutoMapper
{
    public abstract class Profile
    {
        protected internal abstract void Configure();
    }
}
