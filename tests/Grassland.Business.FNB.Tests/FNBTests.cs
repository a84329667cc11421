/*
 * Tests for the table layout editor and the table map view models, run against the shared test
 * database and a per-test Shell that supplies the container, settings and a private data folder.
 * The editor tests save through the container's layout service and read the tables back from the
 * database. The map tests build OrderPointsLayoutVM over StoredLayout, a fixed layout of three
 * tables, so what they check comes only from the view model and the state file in the data folder.
 * The KTV test stands up a local HTTP listener to capture the booking calls the map makes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Grassland.Business.FNB.Applications;
using Grassland.Business.FNB.Domains;
using Grassland.Foundation;
using Grassland.Foundation.DTO;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using ObsaLin.Applications;
using ObsaLin.Applications.Retail;
using Xunit;

namespace Grassland.Business.FNB.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time and gives them a single
    /// DatabaseFixture, so the database is made once for all of them.
    /// </summary>
    [Collection("Database")]
    public class FNBTests : Shell
    {
        /// <summary>The stored layout the table map reads.</summary>
        class StoredLayout : IServiceBase<Layout>
        {
            public readonly Layout Layout = new Layout();
            /// <summary>
            /// Always returns the one layout, ignoring the query and includes. Every other member
            /// throws, so any other use of this service fails the test.
            /// </summary>
            public IEnumerable<Layout> GetCollection(string query = null, params string[] includes) => new[] { Layout };
            public Layout GetItemById(int? id, params string[] includes) => throw new NotSupportedException();
            public Layout GetItem(string id, params string[] includes) => throw new NotSupportedException();
            public IResultSet<Layout> Query(QueryModel query) => throw new NotSupportedException();
            public Layout Submit(Layout model) => throw new NotSupportedException();
            public void Delete(Layout item) => throw new NotSupportedException();
        }

        /// <summary>
        /// xUnit builds a new test class instance for each test, so each test starts from the three
        /// tables added in the constructor.
        /// </summary>
        readonly StoredLayout stored = new StoredLayout();

        public FNBTests()
        {
            // Table 1 is the only usable one. Its Payload R1 is what appears after the room=
            // prefix in the KTV requests.
            stored.Layout.OrderPoints.Add(new OrderPoint { Id = 1, Number = 1, Name = "A1", Payload = "R1" });
            // The map shows a non-functional table with Blocked status, and a hidden one not at
            // all.
            stored.Layout.OrderPoints.Add(new OrderPoint { Id = 2, Number = 2, NonFunctional = true });
            stored.Layout.OrderPoints.Add(new OrderPoint { Id = 3, Number = 3, Hide = true });
        }

        /// <summary>
        /// Each call builds a new map over the same stored layout and data folder, so a later map
        /// sees the state an earlier one saved.
        /// </summary>
        OrderPointsLayoutVM Map() => new OrderPointsLayoutVM(stored, Container.Resolve<ILocalSettingsManager>(), Settings, Container.Resolve<IEventAggregator>());

        /// <summary>
        /// Reads through the registered LayoutService, so this reflects the database rather than
        /// StoredLayout. The result is ordered by table number.
        /// </summary>
        List<OrderPoint> StoredTables() => Container.Resolve<IServiceBase<Layout>>().GetCollection(null, "OrderPoints").Single().OrderPoints.OrderBy(x => x.Number).ToList();

        [Fact]
        public void LayoutEditor_SavesTheGeneratedTablesInRowsOfTen_ASavedLayoutDeletesTheTablesTakenOff()
        {
            // Leaves a map state file in place so the test can check that saving a new layout
            // removes it.
            File.WriteAllText(TempFile, "[]");
            var editor = Container.Resolve<LayoutSettingsVM>();
            // Navigating with an empty context is what makes the editor load before the generate
            // commands run.
            editor.OnNavigatedTo(new NavigationContext(null, null));
            // Generating 23 tables and removing one leaves 22, which is why the saved numbers run
            // 1 to 22.
            editor.GenerateCount = 23;
            editor.GenerateTableCommand.Execute(null);
            editor.RemoveTableCommand.Execute(null);
            editor.AcceptCommand.Execute(null);

            var tables = StoredTables();
            Assert.Equal(Enumerable.Range(1, 22), tables.Select(x => x.Number));
            // Tables of the default 50 px with 5 px between them.
            Assert.Equal(Enumerable.Range(0, 10).Select(x => x * 55), tables.Take(10).Select(x => x.Left));
            Assert.All(tables.Take(10), x => Assert.Equal(0, x.Top));
            // The eleventh table (index 10) starts the second row: column 0 gives Left 0, and row
            // 1 gives Top 55.
            Assert.Equal(new[] { 0, 55 }, new[] { tables[10].Left, tables[10].Top });
            // Index 20 is in the third row, so its Top is past 55. Index 21 is the next column
            // over, at Left 55.
            Assert.True(tables[20].Top > 55 && tables[20].Left == 0 && tables[21].Left == 55);
            // The table map's saved state belongs to the old layout.
            Assert.False(File.Exists(TempFile));

            // A table taken off the stored layout is deleted when the layout is saved.
            var layouts = Container.Resolve<IServiceBase<Layout>>();
            // Asking for OrderPoints loads the tables with the layout, so the removal below acts
            // on the saved collection.
            var layout = layouts.GetCollection(null, "OrderPoints").Single();
            layout.OrderPoints.Remove(layout.OrderPoints.Single(x => x.Number == 22));
            // Adding a table in the same Submit shows that additions are saved while the removed
            // table is deleted.
            layout.OrderPoints.Add(new OrderPoint { Number = 30 });
            layouts.Submit(layout);

            Assert.Equal(Enumerable.Range(1, 21).Concat(new[] { 30 }), StoredTables().Select(x => x.Number));
        }

        [Fact]
        public void TableMap_ShowsTheVisibleTablesAndRestoresTheirStateFromTheDataFolder()
        {
            // Turns off the KTV handling, so Refresh makes no booking calls in this test.
            Settings.Set<FNBConfiguration>().Configure(x => x.KTV.Enable, false);
            var map = Map();
            // Table 3 is hidden and left out, and table 2 is shown but Blocked.
            Assert.Equal(new[] { 1, 2 }, map.OrderPoints.Select(x => x.Number));
            Assert.Equal(OrderPointStatus.Blocked, map.OrderPoints[1].Status);
            // Three teas at 2 each give the price of 6 that the restored map must show.
            map.RetrieveOrderPoint(1).ItemsOrdered.Add(new CartListItem { Item = "Tea", UnitPrice = 2m, Quantity = 3 });
            map.Refresh(map.RetrieveOrderPoint(1));
            map.Save();
            map.Dispose();

            // This second map reads the state the first one saved to TempFile.
            var restored = Map();
            restored.Dispose();
            var table = restored.RetrieveOrderPoint(1);
            Assert.Equal(OrderPointStatus.Active, table.Status);
            Assert.Equal(6m, table.ItemsOrdered.Single().Price);
            Assert.Equal(OrderPointStatus.Blocked, restored.RetrieveOrderPoint(2).Status);

            // A state file that cannot be read leaves the tables as the layout has them.
            File.WriteAllText(TempFile, "{ not json");
            var fresh = Map();
            fresh.Dispose();
            Assert.Equal(OrderPointStatus.Open, fresh.RetrieveOrderPoint(1).Status);
            // So does an empty one.
            File.WriteAllText(TempFile, "");
            var empty = Map();
            empty.Dispose();
            Assert.Equal(new[] { 1, 2 }, empty.OrderPoints.Select(x => x.Number));
        }

        [Fact]
        public void TableMap_TableIsInUseWhileItemsAreOrderedFromTheFirstOrder()
        {
            Settings.Set<FNBConfiguration>().Configure(x => x.KTV.Enable, false);
            var map = Map();
            map.Dispose();
            // The cast exposes StartTime on the concrete table view model.
            var table = (OrderPointVM)map.RetrieveOrderPoint(1);

            table.ItemsOrdered.Add(new CartListItem { Item = "Tea" });
            map.Refresh(table);
            // StartTime is taken when the first item is ordered. Adding the second item must leave
            // it unchanged.
            var started = table.StartTime;
            table.ItemsOrdered.Add(new CartListItem { Item = "Cake" });
            map.Refresh(table);

            Assert.Equal(OrderPointStatus.Active, table.Status);
            Assert.NotNull(started);
            Assert.Equal(started, table.StartTime);

            // Emptying the order returns the table to Open and clears its start time.
            table.ItemsOrdered.Clear();
            map.Refresh(table);
            Assert.Equal(OrderPointStatus.Open, table.Status);
            Assert.Null(table.StartTime);
        }

        [Fact]
        public void TableMap_WithKTV_ABookingPastItsAllowanceRemindsEndsAndExpiresTheTable()
        {
            // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so
            // HttpListener can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var http = new HttpListener();
            http.Prefixes.Add($"http://127.0.0.1:{port}/");
            http.Start();
            // Answers exactly two requests on a background task and returns their raw URLs. The
            // Wait below gives it ten seconds.
            var calls = Task.Run(() => Enumerable.Range(0, 2).Select(_ =>
            {
                var context = http.GetContext();
                context.Response.Close();
                return context.Request.RawUrl;
            }).ToList());
            Settings.Set<FNBConfiguration>().Configure(x => x.KTV.Enable, true);
            Settings.Set<FNBConfiguration>().Configure(x => x.KTV.BaseAddress, $"http://127.0.0.1:{port}/");
            Settings.Set<FNBConfiguration>().Configure(x => x.KTV.InvokeReminder, "remind?room=");
            Settings.Set<FNBConfiguration>().Configure(x => x.KTV.InvokeExternalEnd, "end?room=");
            // Together with AllowanceTime, this sets the reminder window and the grace period
            // after the end time.
            Settings.Set<FNBConfiguration>().Configure(x => x.KTV.RemindBeforeMinutes, 10);
            Settings.Set<FNBConfiguration>().Configure(x => x.KTV.AllowanceTime, 5.0);
            var map = Map();
            map.Dispose();
            var table = (OrderPointVM)map.RetrieveOrderPoint(1);
            table.ItemsOrdered.Add(new CartListItem { Item = "Room" });
            // A booking that started two hours ago and ended six minutes ago is past the allowance
            // of 5, so Refresh must remind, end and expire it.
            table.StartTime = DateTime.Now.AddHours(-2);
            table.EndTime = DateTime.Now.AddMinutes(-6);

            // The test needs both Refresh calls before asserting. Between them they send the
            // reminder and the end requests and leave the table Pending.
            map.Refresh(table);
            map.Refresh(table);

            Assert.Equal(OrderPointStatus.Pending, table.Status);
            Assert.Null(table.StartTime);
            Assert.Null(table.EndTime);
            Assert.True(table.Reminded);
            Assert.True(calls.Wait(TimeSpan.FromSeconds(10)));
            // The URLs are sorted so the check does not depend on the order in which the two
            // requests arrive.
            Assert.Equal(new[] { "/end?room=R1", "/remind?room=R1" }, calls.Result.OrderBy(x => x));
            http.Stop();
        }
    }
}
