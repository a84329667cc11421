/*
 * Checks the naming helpers of Grassland.Declarative. Titles and display names come from splitting
 * a member name before its capitals, unless a Display attribute gives one. Enum values map to
 * names in declaration order, and a selection list begins with a prompt. Identifiers and property
 * paths are read by reflection. The private nested types and the private refreshList method are
 * fixtures that the tests inspect through reflection.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Grassland.Declarative;
using Xunit;

namespace Grassland.Declarative.Tests
{
    public class DeclarativeTests
    {
        [Fact]
        public void ActionTabTitleDefaultsToTheMemberNameInWords()
        {
            // GetMethod needs NonPublic and Instance because refreshList is a private instance
            // method; with the default public-only lookup it returns null, and the next line fails
            // on a null reference.
            var tab = typeof(DeclarativeTests).GetMethod(nameof(refreshList), BindingFlags.NonPublic | BindingFlags.Instance).GetCustomAttribute<GrasslandActionTabAttribute>();
            Assert.Equal("Refresh List", tab.ActionName);
            // A name passed to the constructor comes back with its first letter capitalised, so
            // "print" becomes "Print".
            Assert.Equal("Print", new GrasslandActionTabAttribute("print").ActionName);
        }

        /// <summary>
        /// Fixture only: the attribute is given no name, so its title has to come from the method
        /// name, refreshList.
        /// </summary>
        [GrasslandActionTab]
        private void refreshList() { }

        [Theory]
        [InlineData("OrderDate", "Order Date")]
        [InlineData(null, null)]
        public void ToSeparatedWordsSplitsBeforeCapitals(string value, string expected)
        {
            // A null input is expected to give null back, not an empty string or an exception.
            Assert.Equal(expected, DisplayNameHelper.ToSeparatedWords(value));
        }

        private enum Term
        {
            [Display(Name = "C.O.D.")] COD,
            DueOn
        }

        private class Customer
        {
            [ItemIdentifier] public string Name { get; set; }
        }

        private class Invoice
        {
            [ItemIdentifier] public Customer Customer { get; set; }
            public override string ToString() => "invoice";
        }

        private class Note
        {
            public override string ToString() => "note";
        }

        [Fact]
        public void DisplayNamesComeFromDisplayOrTheSplitName()
        {
            Assert.Equal("C.O.D.", Term.COD.GetDisplayName());
            Assert.Equal("Due On", Term.DueOn.GetDisplayName());
            Assert.Equal("Customer", typeof(Customer).GetDisplayName());
            // GetValueDescription maps each enum value to its display name in declaration order,
            // so COD, with its Display name, comes first.
            Assert.Equal(new[] { "C.O.D.", "Due On" }, typeof(Term).GetValueDescription().Values);
            Assert.Equal(Term.COD, typeof(Term).GetValueDescription().Keys.First());
            var selection = typeof(Term).GetSelectionList("Select");
            // The selection list opens with a null value paired with the prompt text, which lets a
            // caller offer "no choice" ahead of the real values.
            Assert.Null(selection[0].Item1);
            Assert.Equal("Select", selection[0].Item2);
        }

        [Fact]
        public void IdentifierFollowsTheIdentifierPath()
        {
            // The path follows ItemIdentifier attributes through nested types: Invoice marks
            // Customer, and Customer marks Name.
            Assert.Equal(new[] { "Customer", "Name" }, ItemIdentifierHelper.GetIdentifierPath(typeof(Invoice)).Select(x => x.Name));
            Assert.Equal("Acme", ItemIdentifierHelper.GetIdentifier(new Invoice { Customer = new Customer { Name = "Acme" } }));
            // An item without its identifier value yet is named by nothing, so callers say "New ...".
            Assert.Null(ItemIdentifierHelper.GetIdentifier(new Invoice()));
            // Note has no ItemIdentifier property, so the identifier falls back to ToString.
            Assert.Equal("note", ItemIdentifierHelper.GetIdentifier(new Note()));
        }

        [Fact]
        public void PropertyPathIsNullWhenANameIsMissing()
        {
            var invoice = new Invoice { Customer = new Customer { Name = "Acme" } };
            var path = PropertyHelper.GetPropertyPath(invoice, "Customer.Name");
            Assert.Equal("Acme", PropertyHelper.RetrieveValueFromPropertyPath(path, invoice));
            // One missing segment anywhere in the dotted path makes the whole path null rather
            // than a partial one.
            Assert.Null(PropertyHelper.GetPropertyPath(invoice, "Customer.Missing"));
        }
    }
}
