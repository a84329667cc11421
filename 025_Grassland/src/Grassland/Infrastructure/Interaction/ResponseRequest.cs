/*
 * A Prism Confirmation that also carries a ButtonType number and a nullable Result.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Grassland.Infrastructure.Interaction
{
	public class ResponseRequest : Confirmation
	{
		public int ButtonType { get; set; }

		public bool? Result { get; set; }
	}
}
