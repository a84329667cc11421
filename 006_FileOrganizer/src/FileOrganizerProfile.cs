/*
 * Defines the AutoMapper maps between the settings view models and the stored configuration and
 * group units. The Format string of a group unit and the DateTimeSelection of its view model are
 * converted by the two nested resolvers, one for each direction.
 */
using AutoMapper;
using FileOrganizer.Applications;
using FileOrganizer.Domains;
using FileOrganizer.Domains.DTO;
using Grassland.Applications;
using System.ComponentModel.DataAnnotations;
using Grassland;

namespace FileOrganizer
{
    public class FileOrganizerProfile : Profile
    {
        #region Configuration Methods

        protected override void Configure()
        {
            
            // The self-map lets one configuration's values be mapped onto another instance of the
            // same type.
            Mapper.CreateMap<FileOrganizerConfiguration, FileOrganizerConfiguration>();     
            

            Mapper.CreateMap<SettingsModel, FileOrganizerConfiguration>();

            Mapper
                .CreateMap<GroupSettingModel, FileOrganizerGroupUnit>()
                .ForMember(x => x.Format, y => 
                {
                    y.ResolveUsing<FormatResolver>();
                });

            Mapper.CreateMap<FileOrganizerGroupUnit, GroupUnitDTO>();


            Mapper.CreateMap<FileOrganizerConfiguration, SettingsModel>();

            Mapper
                .CreateMap<FileOrganizerGroupUnit, GroupSettingModel>()
                .ForMember(x => x.DateTimeSelection, y =>
                {
                    y.ResolveUsing<FormatReverseResolver>();
                });



              
        }


        #endregion

        #region Nested Classes

        /// <summary>
        /// Picks the stored Format: the user's own format when ShowCustomFormat is set, otherwise
        /// yyyy, MM or dd for Year, Month or Date. When ShowDateTimeSelection is off, or the
        /// selection is any other value, Format becomes null.
        /// </summary>
        public class FormatResolver : ValueResolver<GroupSettingModel, string>
        {
            #region Methods

            protected override string ResolveCore(GroupSettingModel source)
            {
                if (source.ShowDateTimeSelection)
                {
                    if (source.ShowCustomFormat)
                    {
                        return source.Format;
                    }
                    else
                    {
                        switch (source.DateTimeSelection)
                        {
                            case DateTimeSelection.Year:
                                {
                                    return "yyyy";
                                }
                            case DateTimeSelection.Month:
                                {
                                    return "MM";
                                }
                            case DateTimeSelection.Date:
                                {
                                    return "dd";
                                }
                        }
                    }
                }
                return null;
            }

            #endregion
        }

        /// <summary>
        /// Maps Format back to a selection, and any other value, including null or a custom format,
        /// falls back to Year. For example, a custom format yyyy-MM is stored as it is but comes
        /// back as Year, so only the three plain tokens round-trip.
        /// </summary>
        public class FormatReverseResolver : ValueResolver<FileOrganizerGroupUnit, DateTimeSelection>
        {
            #region Methods

            protected override DateTimeSelection ResolveCore(FileOrganizerGroupUnit source)
            {
                switch (source.Format)
                {
                    case "yyyy":
                        {
                            return DateTimeSelection.Year;
                        }
                    case "MM":
                        {
                            return DateTimeSelection.Month;
                        }
                    case "dd":
                        {
                            return DateTimeSelection.Date;
                        }
                }
                return DateTimeSelection.Year;
            }

            #endregion
        }
        #endregion
    }
}
