/*
 * Describes one item by name, path, TransferItemType and a 64-bit length, with no base class.
 */
using Grassland.Foundation;
using System;

namespace FileOrganizer.Domains.DTO
{
    public class TransferItemDTO
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public TransferItemType Type { get; set; }
        public long Length { get; set; }
    }
}
