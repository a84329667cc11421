/*
 * One file entry inside a directory node: its name, path, type description, last update time and a
 * free-text remark, all serialized as data members.
 */
using System;
using System.Runtime.Serialization;
using Grassland.Declarative;

using FileOrganizer.WebModels;
using Grassland.Foundation;

namespace FileOrganizer.Domains.DTO
{
    [AutoDataContract]
    [AutoNotifyPropertyChanged]
    public class NorrilorFile : GrasslandEntity
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public FileTypeVM FileType { get; set; }

        [DataMember]
        public DateTime LastUpdate { get; set; }

        [DataMember]
        public string Remark { get; set; }
    }
}
