/*
 * Models a work order request document whose customer fields, status and line collection report
 * each change through NotificationAmender, passing the old and new values. Line edits are tracked
 * as well: lines added with Id 0 and all removed lines are recorded on EntityHandler under
 * "WorkOrderRequestLines". The property setter moves the CollectionChanged handler from the old
 * collection to the new one, and the constructor relies on this.
 */
using System;
using System.Data.Entity.Spatial;
using System.Linq;
using Grassland.Declarative;
using System.Runtime.Serialization;
using Grassland.Domain;
using System.Collections.Specialized;
using Grassland.Enterprise.Domain.EnterpriseData;

namespace Grassland.Enterprise.Domain
{
    /// <summary>
    /// KnownType registers WorkOrderRequestLine for data contract serialization of the
    /// WorkOrderRequestLines member.
    /// </summary>
    [AutoDataContract, UIPresentation(ShortName = "WO", Color = "SaddleBrown"), AutoNotifyPropertyChanged]
    [KnownType(typeof(WorkOrderRequestLine))]
    [DataContract]
    public class WorkOrderRequest : GrasslandDocumentable, INotifyPropertyChangedAmendment
    {
        /// <summary>
        /// The constructor sets the collection through the property setter, so that setter detaches
        /// from any old collection and attaches to the new one. The explicit subscription below first
        /// removes that handler, so only one handler is attached and each change is reported once.
        /// </summary>
        public WorkOrderRequest()
        {
            // Assigning through the property rather than the field makes the setter attach the
            // handler and raise both notifications, with null as the old value.
            WorkOrderRequestLines = new TrackableCollection<WorkOrderRequestLine>();

            // 订阅 WorkOrderRequestLines 的 CollectionChanged 事件，当集合发生变化时触发 workOrderRequestLines_CollectionChanged 方法
            WorkOrderRequestLines.CollectionChanged -= workOrderRequestLines_CollectionChanged;
            WorkOrderRequestLines.CollectionChanged += workOrderRequestLines_CollectionChanged;
        }

        /// <summary>
        /// 当 WorkOrderRequestLines 集合发生变化时触发的方法
        /// </summary>
        /// <param name="sender">事件发送者</param>
        /// <param name="e">集合变更事件参数</param>
        private void workOrderRequestLines_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; Replace, Move, Reset and any other action record
            // nothing on EntityHandler.
            switch (e.Action)
            {
                // OfType skips items that are not WorkOrderRequestLine, and lines with a nonzero
                // Id are left out: adding lines with Id 0 and Id 7 records only the first one.
                case NotifyCollectionChangedAction.Add:
                    // 当向集合中添加新项时，将新添加的项按条件筛选并记录到实体处理程序中
                    e.NewItems.OfType<WorkOrderRequestLine>()
                        .Where(x => x.Id == 0)
                        .ToList()
                        .ForEach(x => this.EntityHandler.RecordAdditionToCollectionProperties("WorkOrderRequestLines", x));
                    break;
                // Unlike additions, every removed WorkOrderRequestLine is recorded whatever its
                // Id, so removing a line with Id 0 is also recorded.
                case NotifyCollectionChangedAction.Remove:
                    // 当从集合中移除项时，将被移除的项记录到实体处理程序中
                    e.OldItems.OfType<WorkOrderRequestLine>()
                        .ToList()
                        .ForEach(x => this.EntityHandler.RecordRemovalFromCollectionProperties("WorkOrderRequestLines", x));
                    break;
            }
        }

        /// <summary>
        /// WorkOrderRequestLines 属性
        /// </summary>
        [DataMember]
        public virtual TrackableCollection<WorkOrderRequestLine> WorkOrderRequestLines
        {
            get { return workOrderRequestLines; }
            // There is no equality check: assigning the same collection removes and re-adds the
            // handler, which leaves one subscription, and still raises both notifications.
            // Assigning null leaves no collection subscribed.
            set
            {
                // 保存旧的集合以便在属性改变时使用
                var oldWorkOrderRequestLines = this.WorkOrderRequestLines;

                // 如果旧集合不为空，则取消订阅旧集合的集合变更事件
                if (this.workOrderRequestLines != null)
                    this.workOrderRequestLines.CollectionChanged -= workOrderRequestLines_CollectionChanged;

                // The store sits between the detach and the attach, so a collection set after
                // construction, such as by a serializer setting this data member, is tracked in
                // the same way.
                this.workOrderRequestLines = value;

                // 如果新集合不为空，则订阅新集合的集合变更事件
                if (this.workOrderRequestLines != null)
                    this.workOrderRequestLines.CollectionChanged += workOrderRequestLines_CollectionChanged;

                // Of this class's setters, only this one also raises OnPropertyChanged directly;
                // the last argument to NotificationAmender reads the getter again, which now
                // returns value.
                OnPropertyChanged("WorkOrderRequestLines");
                NotificationAmender<WorkOrderRequest>.OnPropertyChanged(this,
                    "WorkOrderRequestLines",
                    oldWorkOrderRequestLines,
                    value,
                    WorkOrderRequestLines);
            }
        }

        /// <summary>
        /// CustomerName 属性
        /// </summary>
        [DataMember]
        public string CustomerName
        {
            get
            {
                return customerName;
            }
            set
            {
                // The old value is read before the store, so changing "A" to "B" passes "A", "B",
                // "B": the last argument reads the property again after the assignment.
                var oldValue = this.CustomerName;
                this.customerName = value;
                NotificationAmender<WorkOrderRequest>.OnPropertyChanged(this, "CustomerName", oldValue, value, this.CustomerName);
            }
        }

        /// <summary>
        /// CustomerId 属性
        /// </summary>
        [DisplayLink(LinkDisplayBinding = "CustomerName")]
        [DataMember]
        public int? CustomerId
        {
            get
            {
                return customerId;
            }
            set
            {
                // Only the Id changes here; CustomerName and Customer are stored and notified
                // separately and keep their values.
                var oldValue = this.CustomerId;
                this.customerId = value;
                NotificationAmender<WorkOrderRequest>.OnPropertyChanged(this, "CustomerId", oldValue, value, this.CustomerId);
            }
        }

        /// <summary>
        /// Customer 属性
        /// </summary>
        [DataMember]
        public virtual Customer Customer
        {
            get
            {
                return customer;
            }
            set
            {
                var oldValue = this.Customer;
                this.customer = value;
                NotificationAmender<WorkOrderRequest>.OnPropertyChanged(this, "Customer", oldValue, value, this.Customer);
            }
        }

        /// <summary>
        /// Status 属性
        /// </summary>
        [DataMember]
        public WorkOrderRequestStatus Status
        {
            get
            {
                return status;
            }
            set
            {
                var oldValue = this.Status;
                this.status = value;
                NotificationAmender<WorkOrderRequest>.OnPropertyChanged(this, "Status", oldValue, value, this.Status);
            }
        }
        private TrackableCollection<WorkOrderRequestLine> workOrderRequestLines;
        private string customerName;
        private int? customerId;
        private Customer customer;
        private WorkOrderRequestStatus status;
        /// <summary>
        /// This explicit interface implementation can be called only through
        /// INotifyPropertyChangedAmendment, and it forwards ready-made event args to
        /// NotifyHelper.RaiseArgEvent for this instance.
        /// </summary>
        void INotifyPropertyChangedAmendment.NotifyPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args) { NotifyHelper.RaiseArgEvent(this, args); }
    }
}
