/*
 * Works out the name of a grouping folder for one file from the rule held in Model, and raises
 * change notification for the bound FolderName.
 */
using Microsoft.Practices.Prism.ViewModel;
using Grassland.Declarative;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace FileOrganizer.Domains.DTO
{
    [QuickPropertyChanged]
    public class FolderUnitVM : NotificationObject
    {
        [RaiseChanged]
        public string FolderName { get; set; }

        public GroupUnitDTO Model { get; set; }

        /// <summary>
        /// Returns null in four cases: no rule is set, the reference is absent or null, or the file
        /// name is empty; DropTime formats the current local time and UserTime formats the given
        /// time, both with Model.Format.
        /// </summary>
        public string GetFolderName(DateTime userDateTime, Dictionary<string,string>references, string fileName)
        {
            if (Model == null) return null;
            switch (Model.GroupBy)
            {
                case GroupBy.DropTime:
                    return DateTime.Now.ToString(Model.Format);

                case GroupBy.UserTime:
                    return userDateTime.ToString(Model.Format);

                case GroupBy.Reference:
                    string reference;
                    if (!references.TryGetValue(Model.ReferenceName, out reference) || reference == null) return null;
                    else return reference.ToString();

                case GroupBy.File:
                    // Only the first character is kept, so "report.pdf" gives "r".
                    return string.IsNullOrEmpty(fileName) ? null : (fileName.First()).ToString();

                default: return null;
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }
    }
}
