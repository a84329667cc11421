/*
 * Serves HTTP endpoints for point-of-sale clients that read and change the orders held on order
 * points. The order points come from an "OrderLayout" entry in runtime storage, and the Change,
 * Orders and Waiter actions edit that shared object in place. Order and Confirm do not touch it:
 * they publish the posted carts with the order point id through the event aggregator, leaving the
 * handling to that event's subscribers. Configuration values are read through the configuration
 * manager. Cart items are matched by their Guid, which GetOrders assigns to any item that lacks
 * one.
 */
using System.Web.Http;
using ObsaLin.Applications;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Net.Http;
using ObsaLin.Common;
using Grassland.Foundation;
using ObsaLin.Applications.Retail;

namespace Enterprise.AppServer.WebAPI
{
    [RoutePrefix("api/POS")]
    public class POSController : ApiController
    {
        /// <summary>
        /// Unity sets these properties through property injection after it builds the controller,
        /// so they are null if the controller is created any other way.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator { get; set; }

        [Dependency]
        public IRuntimeStorage RuntimeStorage { get; set; }


        [Dependency]
        public IConfigurationManager ConfigurationManager { get; set; }

        [Route("Order")]
        public object PostOrder(OrderModel model)
        {

            // The response is Ok whatever the subscribers do with the published carts.
            EventAggregator.GetEvent<POSSubmissionEvent>().Publish(new Tuple<List<CartListItem>, int>(model.Carts, model.OrderPointId));



            return Ok();
        }

        [Route("Change")]
        public object PostChange(OrderChangeModel model)
        {
            // Returns Ok even when the layout or the order point is missing, so the client can't
            // tell whether anything changed.
            var orderPointsLayout = RuntimeStorage.GetConfiguration<IOrderPointLayout>("OrderLayout");

            if (orderPointsLayout != null)
            {
                var orderPoint = orderPointsLayout.RetrieveOrderPoint(model.OrderPointId);


                if (orderPoint != null)
                {
                    // A non-empty Delete Guid removes only that item and ignores Carts; an empty
                    // Guid treats Carts as the new contents.
                    if (model.Delete != Guid.Empty)
                    {


                        var deleting = orderPoint.ItemsOrdered.FirstOrDefault(x => x.Guid == model.Delete);
                        if (deleting != null)
                        {
                            orderPoint.ItemsOrdered.Remove(deleting);

                        }
                    }
                    else
                    {
                        // Each line total is recomputed on the server, for example UnitPrice 2.5
                        // and Quantity 4 give Price 10.
                        model.Carts.ToList().ForEach(x =>
                        {
                            x.Price = x.UnitPrice * x.Quantity;
                        });
                        var oldOrder = orderPoint.ItemsOrdered.ToList();
                        var newOrder = model.Carts.ToList();
                        // An empty posted cart clears every item on the order point.
                        if (newOrder.Count == 0)
                        {
                            orderPoint.ItemsOrdered = new System.Collections.ObjectModel.ObservableCollection<CartListItem>();
                        }
                        else
                        {
                            // Merge example: stored [A, B, C] and posted [A', D] give [A', D, B,
                            // C]. Posted items replace stored ones with the same Guid and come
                            // first, and stored items the client didn't send are appended after
                            // them.
                            var orderItems = model.Carts.Select(y => y.Guid).ToList();
                            var newItems = oldOrder.Where(x => !orderItems.Contains(x.Guid)).ToList();
                            orderPoint.ItemsOrdered = new System.Collections.ObjectModel.ObservableCollection<CartListItem>(model.Carts);
                            newItems.ForEach(x =>
                            {
                                orderPoint.ItemsOrdered.Add(x);
                            });
                        }

                    }
                    // Runs after both the delete and the replace branch.
                    orderPointsLayout.Refresh(orderPoint);

                }
            }





            return Ok();
        }

        [Route("Confirm")]
        public object PostConfirm(OrderModel model)
        {
            EventAggregator.GetEvent<POSConfirmEvent>().Publish(new Tuple<List<CartListItem>, int>(model.Carts, model.OrderPointId));

            return Ok();
        }

        public object GetOrders(int orderPointId)
        {
            var orderPointsLayout = RuntimeStorage.GetConfiguration<IOrderPointLayout>("OrderLayout");

            if(orderPointsLayout != null)
            {
                var orderPoint = orderPointsLayout.RetrieveOrderPoint(orderPointId);

                if(orderPoint != null)
                {
                    // Items without a Guid get one here so that later Change calls can match them
                    // for deletion and merging.
                    orderPoint.ItemsOrdered.ToList().ForEach(x =>
                    {
                        x.IsSelected = false;
                        if(x.Guid == Guid.Empty)
                        {
                            x.Guid = Guid.NewGuid();
                        }
                    });

                    // Reading the orders stamps the order point with the current time, which is
                    // returned as LastUpdate.
                    orderPoint.LastUpdated = DateTime.Now;
                    var model = new OrderPointModel
                    {
                        LastUpdate = orderPoint.LastUpdated,
                        OrderPointId = orderPointId,
                        OrderPointName = orderPoint.OrderPointName,
                        Carts = orderPoint.ItemsOrdered.ToList()
                };


                return model;
                }
            }

            // Reached when the layout or the order point id is not found.
            return BadRequest();


        }

        [Route("Configuration")]
        public object GetConfiguration()
        {
            return new { TakeAwayPrice = ConfigurationManager.Set<CRMConfiguration>().Get(x=>x.Retail.TakeAwayPrice) };

        }

        [Route("Layout")]
        public object GetLayout()
        {
            var orderLayout = RuntimeStorage.GetConfiguration<IOrderPointLayout>("OrderLayout");

            return orderLayout.CurrentOrderPoints;
        }

        [Route("Waiter")]
        public object GetWaiter()
        {
            var param = Request.GetQueryStrings()["payload"];

            var orderLayout = RuntimeStorage.GetConfiguration<IOrderPointLayout>("OrderLayout");
            if(orderLayout != null)
            {
                // The order point is matched by the "payload" query value, compared exactly to
                // each point's Payload.
                var orderPoint = orderLayout.CurrentOrderPoints.FirstOrDefault(x => x.Payload == param);
                if(orderPoint != null)
                {
                    // Only the first call is stored, so repeated calls keep the earliest time.
                    if (orderPoint.Called == null)
                    {
                        orderPoint.Called = DateTime.Now;
                    }
                    orderPoint.Called = orderPoint.Called;
                    return Ok();
                }
            }

            return BadRequest();
        }

        public object GetHasOrderPoint()
        {
            return new { EnableOrderPoint = ConfigurationManager.Set<CRMConfiguration>().Get(x => x.Retail.EnableOrderPoint) };
        }
    }
    public static class HttpRequestMessageExtensions
    {
        /// <summary>
        /// Keys are compared without regard to case, so ?Payload= and ?payload= both work.
        /// ToDictionary throws if two keys differ only in case.
        /// </summary>
        public static Dictionary<string, string> GetQueryStrings(this System.Net.Http.HttpRequestMessage request)
        {
            return request.GetQueryNameValuePairs()
                          .ToDictionary(kv => kv.Key, kv => kv.Value, StringComparer.OrdinalIgnoreCase);
        }
    }


    public class OrderModel
    {
        public int OrderPointId { get; set; }

        public List<CartListItem> Carts { get; set; }
    }
    /// <summary>
    /// Delete set to Guid.Empty means a full cart replacement rather than a single removal.
    /// </summary>
    public class OrderChangeModel
    {
        public DateTime LastUpdate { get; set; }
        public int OrderPointId { get; set; }
        public string Change { get; set; }
        public Guid Delete { get; set; }

        public List<CartListItem> Carts { get; set; }

    }

    public class OrderPointModel
    {
        public DateTime LastUpdate { get; set; }
        public int OrderPointId { get; set; }
        public string OrderPointName { get; set; }

        public List<CartListItem> Carts { get; set; }



    }
}
