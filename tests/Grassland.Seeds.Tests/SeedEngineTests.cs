/*
 * Runs the seed engine over a small item whose seeds replace or modify its properties, checking
 * which actions apply, which are skipped and what the engine logs. Each seed has one action with
 * one parameter naming the property and the value. The item is passed as the single input named
 * Target.
 */
using System;
using System.Collections.Generic;
using Grassland.Seeds;
using Xunit;

namespace Grassland.Seeds.Tests
{
    public class SeedEngineTests
    {
        public class Item : IWithSeed
        {
            public string Code { get; set; }
            public string Name { get; set; }
            public decimal Price { get; set; }
            public int Quantity { get; set; }
            /// <summary>
            /// The seeds the engine reads from the item.
            /// </summary>
            public GrasslandSeeds Seeds { get; } = new GrasslandSeeds();
        }

        private static GrasslandSeed seed(string action, string property, object value, params GrasslandSeedDomain[] domains)
        {
            // Domains are empty unless passed; the first test expects such a seed to apply.
            return new GrasslandSeed
            {
                Domains = new List<GrasslandSeedDomain>(domains),
                Actions = new List<GrasslandSeedAction>
                {
                    new GrasslandSeedAction { Name = action, Parameters = new List<GrasslandSeedParameter> { new GrasslandSeedParameter { Name = property, Value = value } } }
                }
            };
        }

        private static string process(Item item)
        {
            // The engine returns its log as text, with one line per applied action.
            return new SeedEngine().Process(new SeedsStandardF(), new[] { Tuple.Create<string, object>("Target", item) });
        }

        [Fact]
        public void Process_ReplacesAndModifiesTheTargetsProperties()
        {
            var item = new Item { Code = "A1", Name = "Chair", Price = 200m };
            item.Seeds.Add(seed("Replace", "Code", "B2"));
            item.Seeds.Add(seed("Modify", "Name", new SeedTextPlacementAction(TextPlacement.InsertBefore, "Red")));
            item.Seeds.Add(seed("Modify", "Price", new SeedCalculationAction(CalculationType.MarkDownByPercent, 15m)));

            var logs = process(item);

            Assert.Equal("B2", item.Code);
            Assert.Equal("Red Chair", item.Name);
            // 200 marked down by 15 percent gives 200 − 30 = 170. The inserted text is followed by
            // a space.
            Assert.Equal(170m, item.Price);
            // Three applied actions give three log lines.
            Assert.Equal(3, logs.Split(new[] { Environment.NewLine }, StringSplitOptions.None).Length);
        }

        [Fact]
        public void Process_SkipsValuesThatDoNotConvertAndPathsThatDoNotExist()
        {
            var item = new Item { Quantity = 4 };
            item.Seeds.Add(seed("Replace", "Quantity", "many"));
            item.Seeds.Add(seed("Replace", "Missing", "x"));

            // The unconvertible value and the missing path both leave an empty log and the
            // property unchanged.
            Assert.Equal(string.Empty, process(item));
            Assert.Equal(4, item.Quantity);
        }

        [Fact]
        public void Process_RunsNothingWhenNoSeedMatchesTheInputs()
        {
            var item = new Item { Code = "A1" };
            // The seed's Invoice domain matches no input, since the only input is named Target.
            item.Seeds.Add(seed("Replace", "Code", "B2", new GrasslandSeedDomain { Name = "Invoice" }));

            Assert.Equal(string.Empty, process(item));
            Assert.Equal("A1", item.Code);
        }

        [Fact]
        public void Process_RefusesTwoInputsOfOneName()
        {
            var item = new Item();
            // Two inputs named Target are refused with an ArgumentException.
            Assert.Throws<ArgumentException>(() => new SeedEngine().Process(new SeedsStandardF(),
                new[] { Tuple.Create<string, object>("Target", item), Tuple.Create<string, object>("Target", item) }));
        }
    }
}
