/*
 * Record of one web request for display: caller name, device, IP address, request type and time
 * added.
 */
using System;
using Grassland.Declarative;

namespace FileOrganizer
{
    [AutoNotifyPropertyChanged]
    public class WebRequestDashboard
    {
        public string Name { get; set; }

        public string DeviceName { get; set; }

        public string IPAddress { get; set; }

        public string Type { get; set; }

        public DateTime Added { get; set; }
    }
}
