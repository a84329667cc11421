/*
 * Holds pushed and received transfer items in two observable collections, so bound views update as
 * items are added. Push appends to Items. Received stamps the receive time and puts the item at
 * the front of ReceivingItems, which IncomingModeVM searches by Id.
 */
using FileOrganizer.Domains.DTO;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace FileOrganizer
{
    public class PushItem
    {
        public Guid Id { get; set; }
        public String Filename { get; set; }
        public String[] Filenames { get; set; }
        /// <summary>
        /// Prefers FileList: names a.txt and b.txt give "a.txt, b.txt", and an empty list gives an
        /// empty string. Only when FileList is null does it fall back to Filename.
        /// </summary>
        public String Name
        {
            get
            {
                if (FileList != null)
                {
                    return String.Join(", ", FileList.Select(x => x.Name));
                }
                return Filename;
            }
        }
        public Int64 Size { get; set; }
        public Int64[] Sizes { get; set; }
        public String Destination { get; set; }
        public String Path { get; set; }
        public DateTime CreatedTime { get; set; }
        public DateTime ReceivedTime { get; set; }
        public String Message { get; set; }
        public String Remark { get; set; }
        public String OriginAddress { get; set; }
        public String Information { get; set; }

        public System.Collections.Generic.List<TransferItemDTO> FileList { get; set; }
    }

    public class PushManager
    {
        public ObservableCollection<PushItem> Items { get; set; }
        public ObservableCollection<PushItem> ReceivingItems { get; set; }
        public PushManager()
        {
            Items = new ObservableCollection<PushItem>();
            ReceivingItems = new ObservableCollection<PushItem>();
        }
        public void Push(PushItem item)
        {
            Items.Add(item);
        }

        public void Received(PushItem item)
        {
            // Uses local time, not UTC.
            item.ReceivedTime = DateTime.Now;
            ReceivingItems.Insert(0, item);
        }
    }
}
