/*
 * A node in the permission tree built from reflected properties. Path is the dotted property
 * chain, the two arrays hold the access types and permissions inherited down to the node, and a
 * node with no children counts as a rule.
 */
using System.Collections.Generic;
using System.Linq;
using Grassland.Foundation;

namespace Grassland.Security
{
    public class PermissionAccessRule
    {
        /// <summary>
        /// Initializes a new instance of <see cref="PermissionAccessRule"/> class.
        /// </summary>
        public PermissionAccessRule()
        {
            // Children starts empty, so a new node reports IsRule as true until children are
            // assigned.
            this.Children = new List<PermissionAccessRule>();
        }

        /// <summary>
        /// Gets or sets the path
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the children
        /// </summary>
        public List<PermissionAccessRule> Children { get; set; }

        /// <summary>
        /// Gets or sets the permission access types
        /// </summary>
        public System.Type[] PermissionAccessTypes { get; set; }

        /// <summary>
        /// Gets or sets the access permission
        /// </summary>
        public AccessPermission[] AccessPermissions { get; set; }

        /// <summary>
        /// Gets a value indicating whether is rule or not
        /// </summary>
        public bool IsRule
        {
            get
            {
                // A null child list also counts as a leaf, so IsRule holds even when Children is
                // set to null.
                return this.Children == null || this.Children.Count == 0;
            }
        }

        /// <summary>
        /// Convert instance to string
        /// </summary>
        /// <returns>String represents the instance</returns>
        public override string ToString()
        {
            // Access types are shown by their short Name and joined with ", ", followed by the
            // permissions in their ToString form.
            return string.Format("{0}: {1} Access: {2}",
                                    this.Path, 
                                    string.Join(", ", this.PermissionAccessTypes.Select(x => x.Name)),
                                    string.Join(", ", this.AccessPermissions.Select(x => x.ToString()))
            );
        }
    }
}
