/*
 * Tracks pending changes for one entity: a lifecycle state set by the Mark methods, a set of
 * collection property names to save, and per-property lists of objects added to or removed from
 * those collections. Add and removal records cancel each other, so an object added and then
 * removed before AcceptChanges leaves no entry in either dictionary. AcceptChanges resets the
 * state to Unchanged and empties both dictionaries, but leaves CollectionsToSave and
 * ManuallyHandle as they are.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Runtime.Serialization;

namespace Grassland.Foundation
{
    [DataContract]
    public class GrasslandEntityHandler : IGrasslandEntityHandler
    {
        #region Fields

        /// <summary>
        /// Starts as Unchanged, so a new handler reports no pending change until one of the Mark
        /// methods is called.
        /// </summary>
        private GrasslandEntityState state = GrasslandEntityState.Unchanged;

        /// <summary>
        /// These three stay null until their property is first read; the getters create them, so
        /// code should go through the properties and not the fields.
        /// </summary>
        private List<string> collectionsToSave = null;
        private Dictionary<string, List<object>> objectsRemovedFromCollections = null;
        private Dictionary<string, List<object>> objectsAddedFromCollections = null; 

        #endregion

        #region Properties

        [DataMember]
        public GrasslandEntityState State
        {
            get { return state; }
            private set { state = value; }
        }
        /// <summary>
        /// A list of collection properties that need to be saved
        /// </summary>
        [DataMember]
        public List<string> CollectionsToSave
        {
            // Creates the list on first read, so callers never get null even when nothing was
            // recorded.
            get { return (collectionsToSave == null) ? (collectionsToSave = new List<string>()) : collectionsToSave; }
        }
        /// <summary>
        /// A dictionary of collection objects and the collection they were removed from
        /// </summary>
        [DataMember]
        public Dictionary<string, List<object>> ObjectsRemovedFromCollections
        {
            get { return (objectsRemovedFromCollections == null) ? (objectsRemovedFromCollections = new Dictionary<string, List<object>>()) : objectsRemovedFromCollections; }
        }
        /// <summary>
        /// A dictionary of collection objects and the collection they were added to
        /// </summary>
        [DataMember]
        public Dictionary<string, List<object>> ObjectsAddedToCollections
        {
            get { return (objectsAddedFromCollections == null) ? (objectsAddedFromCollections = new Dictionary<string, List<object>>()) : objectsAddedFromCollections; }
        }

        [DataMember]
        public bool ManuallyHandle { get; set; }

        #endregion

        #region Methods

        public void MarkAsDeleted()
        {
            State = GrasslandEntityState.Deleted;
        }

        public void MarkAsModified()
        {
            State = GrasslandEntityState.Modified;
        }

        public void MarkAsAdded()
        {
            State = GrasslandEntityState.Added;
        }

        public void MarkAsUnchanged()
        {
            State = GrasslandEntityState.Unchanged;
        }

        /// <summary>
        /// Record the addition of an object to a collection. Used to support context aware handling of entities being removed before they are saved
        /// </summary>
        public void RecordAdditionToCollectionProperties(string propertyName, object value)
        {
            // If the value was earlier recorded as removed under this property, the addition
            // cancels that removal and nothing is added. For example, removing X from "Items" and
            // then adding X back leaves X in neither dictionary.
            if (ObjectsRemovedFromCollections.ContainsKey(propertyName) && ObjectsRemovedFromCollections[propertyName].Contains(value))
            {
                ObjectsRemovedFromCollections[propertyName].Remove(value);

                // Empty lists are dropped, so a key in ObjectsRemovedFromCollections means at
                // least one removal is pending for that property.
                if (ObjectsRemovedFromCollections[propertyName].Count == 0)
                {
                    ObjectsRemovedFromCollections.Remove(propertyName);
                }
            }
            else
            {
                // Unlike the removal branch, no duplicate check is made here, so recording the
                // same value twice under one property lists it twice.
                if (!ObjectsAddedToCollections.ContainsKey(propertyName))
                {
                    ObjectsAddedToCollections[propertyName] = new List<object>();
                    ObjectsAddedToCollections[propertyName].Add(value);
                }
                else
                {
                    ObjectsAddedToCollections[propertyName].Add(value);
                }
            }
        }

        /// <summary>
        /// Record the removal of an object from a collection. Used to support 
        /// context aware handling of entities being removed before they are saved
        /// </summary>
        public void RecordRemovalFromCollectionProperties(string propertyName, object value)
        {
            // Mirrors the addition logic: removing a value that is pending as added cancels one
            // occurrence of it, matched by default equality, and records no removal.
            if (ObjectsAddedToCollections.ContainsKey(propertyName) && ObjectsAddedToCollections[propertyName].Contains(value))
            {
                ObjectsAddedToCollections[propertyName].Remove(value);

                // Drops the property key once its last pending addition is cancelled.
                if (ObjectsAddedToCollections[propertyName].Count == 0)
                {
                    ObjectsAddedToCollections.Remove(propertyName);
                }
            }
            else
            {
                if (!ObjectsRemovedFromCollections.ContainsKey(propertyName))
                {
                    ObjectsRemovedFromCollections[propertyName] = new List<object>();
                    ObjectsRemovedFromCollections[propertyName].Add(value);
                }
                else if (!ObjectsRemovedFromCollections[propertyName].Contains(value))
                {
                    ObjectsRemovedFromCollections[propertyName].Add(value);
                }
            }
        }

        public void RecordCollectionChanges(string propertyName)
        {
            // Keeps property names unique, so repeated calls for one collection add it only once.
            if (!CollectionsToSave.Contains(propertyName))
            {
                CollectionsToSave.Add(propertyName);
            }
        }

        public void IgnoreCollectionChanges(string propertyName)
        {
            // Removing a name that was never recorded does nothing.
            if (CollectionsToSave.Contains(propertyName))
            {
                CollectionsToSave.Remove(propertyName); 
            }
        }

        public void HandleManually(bool manual)
        {
            ManuallyHandle = manual;
        }

        public void AcceptChanges()
        {
            // Called once changes are persisted: the entity is treated as unchanged from here on.
            State = GrasslandEntityState.Unchanged;

            // Only the add and remove records are cleared; CollectionsToSave keeps its names until
            // IgnoreCollectionChanges removes them.
            ObjectsAddedToCollections.Clear();
            ObjectsRemovedFromCollections.Clear();
        }
        #endregion
    }
}
