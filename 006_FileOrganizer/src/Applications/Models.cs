/*
 * Declares two selection enums for the Applications namespace; only their member names are defined
 * here.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace FileOrganizer.Applications
{
    public enum FileOptionSelection
    {
        Alphabet,
    }

    public enum DateTimeSelection
    {
        Year, Month, Date, Custom
    }
}
