/*
 * Client-side proxies for ERP documents: each per-entity class gets standard operations for its
 * entity type from the generic standard client and adds workflow calls sent over the extended
 * endpoint. Each extra call takes a fresh channel from the injected ERPExtendedProxy's factory,
 * casts it to the entity's extra contract, makes one call and disposes the channel, so no channel
 * is shared between calls. On failure the goods received note and purchase order calls return null
 * without reporting anything. The stock calls first pass the exception to the exception manager,
 * which may rethrow it.
 */
using System;
using Grassland.Client;
using Grassland.Enterprise.Common;
using Grassland.Enterprise.Domain;
using GarbeZo.Common;
using Grassland.Foundation;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Unity;

namespace GarbeZo.Client
{
    /// <summary>
    /// Binds the generic standard client to the standard-center channel contract; T must be a
    /// Grassland entity with a parameterless constructor.
    /// </summary>
    public class StandardERPClient<T> : GrasslandStandardClient<T, IGrasslandStandardCenterChannel> where T : GrasslandEntity, new()
    {
        public StandardERPClient(IGrasslandSecurityGuard securityGuard,
            ILocalSettingsManager localSettingsManager,
            IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
        }
    }

    /// <summary>
    /// Gives every ERP entity proxy access to the extended endpoint, so subclasses can reach
    /// operations beyond the standard channel.
    /// </summary>
    public class ERPProxy<T> : StandardERPClient<T> where T : GrasslandEntity, new()
    {
        public ERPProxy(IGrasslandSecurityGuard securityGuard,
            ILocalSettingsManager localSettingsManager,
            IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
        }

        /// <summary>
        /// Set by Unity property injection after construction, so it is filled only when the proxy
        /// is resolved through the container; if it is null, CreateChannel throws outside any try
        /// block and the exception reaches the caller.
        /// </summary>
        [Dependency]
        public ERPExtendedProxy ExtendedProxy { get; set; }
    }

    /// <summary>
    /// The standard operations come from the base class, and the two methods below go through the
    /// extended endpoint.
    /// </summary>
    public class GoodsReceivedNoteProxy : ERPProxy<GoodsReceivedNote>, IGoodsReceivedNoteService
    {
        public GoodsReceivedNoteProxy(IGrasslandSecurityGuard securityGuard,
            ILocalSettingsManager localSettingsManager,
            IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
        }

        public GoodsReceivedNote PrepareGoodsReceivedNote(int purchaseOrderId)
        {
            // A new channel for this call only; the factory belongs to ExtendedProxy and is reused
            // across calls.
            var channel = ExtendedProxy.ChannelFactory.CreateChannel();

            using (channel)
            {
                try
                {
                    // The cast is inside the try, so a channel whose contract lacks the extra
                    // interface lands in the catch and yields null rather than an
                    // InvalidCastException.
                    return ((IExtraGoodReceivedNoteService)channel).PrepareGoodsReceivedNote(purchaseOrderId);
                }
                catch
                {
                    // Abort tears the channel down without the graceful close Dispose would
                    // attempt, which could throw again on a faulted channel; the exception itself
                    // is dropped, leaving the caller with only null.
                    channel.Abort();
                    return null;
                }
            }
        }


        /// <summary>
        /// Same channel handling as PrepareGoodsReceivedNote, sending the received call for this
        /// note id; any failure returns null.
        /// </summary>
        public GoodsReceivedNote Received(int goodsReceivedNoteId)
        {
            var channel = ExtendedProxy.ChannelFactory.CreateChannel();

            using (channel)
            {
                try
                {
                    return ((IExtraGoodReceivedNoteService)channel).Received(goodsReceivedNoteId);
                }
                catch
                {
                    channel.Abort();
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Adds the stock-received call for purchase orders, handled like the goods received note
    /// calls: any failure aborts the channel and returns null.
    /// </summary>
    public class PurchaseOrderProxy : ERPProxy<PurchaseOrder>, IPurchaseOrderService
    {
        public PurchaseOrderProxy(IGrasslandSecurityGuard securityGuard,
            ILocalSettingsManager localSettingsManager,
            IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
        }

        public PurchaseOrder PurchaseOrderStockReceived(int purchaseOrderId)
        {
            var channel = ExtendedProxy.ChannelFactory.CreateChannel();

            using (channel)
            {
                try
                {
                    return ((IExtraPurchaseOrderService)channel).PurchaseOrderStockReceived(purchaseOrderId);
                }
                catch
                {
                    channel.Abort();
                    return null;
                }
            }
        }
    }

    public class StockIssueProxy : ERPProxy<StockIssue>, IStockIssueService
    {
        public StockIssueProxy(IGrasslandSecurityGuard securityGuard,
            ILocalSettingsManager localSettingsManager,
            IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
        }

        /// <summary>
        /// Processes the stock issue and returns the updated record. A failure (a refusal of the server's
        /// service among them) goes through the "GrasslandPolicy"; when the policy swallows it the call returns null.
        /// </summary>
        public StockIssue StockIssueProcessed(int stockIssueId)
        {
            // Created before the try, so a failure while creating the channel skips the policy and
            // propagates directly.
            var channel = ExtendedProxy.ChannelFactory.CreateChannel();

            using (channel)
            {
                try
                {
                    return ((IExtraStockIssueService)channel).StockIssueProcessed(stockIssueId);
                }
                catch (Exception ex)
                {
                    channel.Abort();
                    // HandleException applies the named policy and returns true when the policy
                    // asks for a rethrow; the bare throw then re-raises the original exception
                    // with its stack trace, after the channel has already been aborted.
                    if (ExceptionManager.HandleException(ex, "GrasslandPolicy"))
                        throw;
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Same shape as StockIssueProxy, calling the stock receive extra contract instead.
    /// </summary>
    public class StockReceiveProxy : ERPProxy<StockReceive>, IStockReceiveService
    {
        public StockReceiveProxy(IGrasslandSecurityGuard securityGuard,
            ILocalSettingsManager localSettingsManager,
            IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
        }

        /// <summary>
        /// Processes the stock receive and returns the updated record; a failure as in StockIssueProxy.
        /// </summary>
        public StockReceive StockReceiveProcessed(int stockReceiveId)
        {
            // One channel per call here too, created outside the try so that creation errors
            // bypass the policy.
            var channel = ExtendedProxy.ChannelFactory.CreateChannel();

            using (channel)
            {
                try
                {
                    return ((IExtraStockReceiveService)channel).StockReceiveProcessed(stockReceiveId);
                }
                catch (Exception ex)
                {
                    channel.Abort();
                    if (ExceptionManager.HandleException(ex, "GrasslandPolicy"))
                        throw;
                    return null;
                }
            }
        }
    }

    public class StockTransferProxy : ERPProxy<StockTransfer>, IStockTransferService
    {
        public StockTransferProxy(IGrasslandSecurityGuard securityGuard,
            ILocalSettingsManager localSettingsManager,
            IEventAggregator eventService)
            : base(securityGuard, localSettingsManager, eventService)
        {
        }

        /// <summary>
        /// Transfer out and transfer in are separate calls, each on its own channel; a failure of one
        /// (as in StockIssueProxy) leaves the other unaffected.
        /// </summary>
        public StockTransfer StockTransferOut(int stockTransferId)
        {
            var channel = ExtendedProxy.ChannelFactory.CreateChannel();

            using (channel)
            {
                try
                {
                    return ((IExtraStockTransferService)channel).StockTransferOut(stockTransferId);
                }
                catch (Exception ex)
                {
                    channel.Abort();
                    if (ExceptionManager.HandleException(ex, "GrasslandPolicy"))
                        throw;
                    return null;
                }
            }
        }

        /// <summary>
        /// Mirrors StockTransferOut for the inbound step; because of the policy rethrow, a caller
        /// must handle both a null result and an exception.
        /// </summary>
        public StockTransfer StockTransferIn(int stockTransferId)
        {
            var channel = ExtendedProxy.ChannelFactory.CreateChannel();

            using (channel)
            {
                try
                {
                    return ((IExtraStockTransferService)channel).StockTransferIn(stockTransferId);
                }
                catch (Exception ex)
                {
                    channel.Abort();
                    if (ExceptionManager.HandleException(ex, "GrasslandPolicy"))
                        throw;
                    return null;
                }
            }
        }
    }
}
