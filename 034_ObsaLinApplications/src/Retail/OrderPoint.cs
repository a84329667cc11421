/*
 * Declares four order point status values and two interfaces. An order point exposes its ordered
 * cart items, status, update and end times, a reminded flag, a called time and a read-only
 * payload. A layout returns order points by number, lists the current ones, raises an event when
 * one is selected, and refreshes, saves and closes order points or itself.
 */
namespace ObsaLin.Applications.Retail
{
    using System;
    using System.Collections.Generic;
    using Grassland.Enterprise.Common;
    using Microsoft.Practices.Prism.ViewModel;

    public enum OrderPointStatus
    { 
        Open,
        Active,
        Pending,
        Blocked
    }

    public interface IOrderPoint
    {
        DateTime LastUpdated{get;set;}
        System.Collections.ObjectModel.ObservableCollection<CartListItem> ItemsOrdered { get; set; }
        OrderPointStatus Status { get; set; }
        string OrderPointName { get; }
        /// <summary>
        /// EndTime and Called are nullable, so null can stand for a time not yet set.
        /// </summary>
        DateTime? EndTime { get; set; }
        bool Reminded { get; set; }
        DateTime? Called { get; set; }

        string Payload { get; }
    }

    public interface IOrderPointLayout
    {
        /// <summary>
        /// Handlers receive the selected order point as the only argument.
        /// </summary>
        event Action<IOrderPoint> OrderPointSelected;
        IOrderPoint RetrieveOrderPoint(int number);
        List<IOrderPoint> CurrentOrderPoints { get; }
        void Refresh(IOrderPoint item);
        void Save();
        void Close();
        void CloseOrderPoint(IOrderPoint item);
    }   

}
