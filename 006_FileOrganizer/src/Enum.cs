/*
 * Declares the shared enums for connection type, online status, logger category and transfer kind;
 * only NorrilorConnectionType assigns explicit numeric values.
 */
using System.ComponentModel.DataAnnotations;

namespace FileOrganizer
{
    public enum NorrilorConnectionType{
        Standard = 0,
        Live = 1,
        Web = 2,
    }

    public enum Status
    {
        Online,
        Offline
    }

    public enum LoggerCategory{
        Discovery,
    }

    public enum TransferType { Upload, Download, Play, Share }
}
