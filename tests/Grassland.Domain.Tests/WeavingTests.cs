/*
 * Checks property change notification on domain entities. DocumentTemplate, Role, Profile and
 * AccessConfigurationDTO each get a listener that records changed property names in the order they
 * are raised. The tests assert exactly which names, and how many, a single assignment raises.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Grassland.Domain;
using Xunit;

namespace Grassland.Domain.Tests
{
    public class WeavingTests
    {
        /// <summary>
        /// The handler stays attached for as long as the item lives, so the returned list keeps
        /// growing; read it only after the assignments under test.
        /// </summary>
        private static List<string> changesOf(INotifyPropertyChanged item)
        {
            var names = new List<string>();
            item.PropertyChanged += (s, e) => names.Add(e.PropertyName);
            return names;
        }

        [Fact]
        public void AutoNotifyEntity_RaisesPropertyChangedOnSet()
        {
            var template = new DocumentTemplate();
            var changes = changesOf(template);

            template.Filename = "invoice.docx";

            Assert.Equal(new[] { "Filename" }, changes);
        }

        [Fact]
        public void AlreadyWovenEntities_RaiseOnceNotTwice()
        {
            var role = new Role();
            var profile = new Profile();
            var roleChanges = changesOf(role);
            var profileChanges = changesOf(profile);

            role.Name = "Sales";
            profile.PropertyNames = "Theme";

            // A single entry per list shows the notification was raised once, not twice.
            Assert.Equal(new[] { "Name" }, roleChanges);
            Assert.Equal(new[] { "PropertyNames" }, profileChanges);
        }

        [Fact]
        public void RaiseChangedProperty_RaisesItselfAndTheNamesItGives()
        {
            var access = new Grassland.Domain.DTO.AccessConfigurationDTO();
            var changes = changesOf(access);

            access.View = true;

            // One assignment raises the set property first and then FullRestrict, in that order.
            Assert.Equal(new[] { "View", "FullRestrict" }, changes);
        }
    }
}
