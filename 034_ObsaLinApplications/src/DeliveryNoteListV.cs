/*
 * Declares the delivery note list view as an empty subclass of ListV.
 */
using Grassland.Applications;

namespace ObsaLin.Applications
{
	internal class DeliveryNoteListV : ListV
	{
		#region Constructors

        public DeliveryNoteListV()
        {
        }

        #endregion
	}
}
