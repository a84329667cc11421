/*
 * A Prism Notification whose Type selects the fixed color string returned by Background and the
 * icon name returned by Icon. Any Type value without its own case gets the default color and an
 * empty icon name. HasTitle reports whether Title holds text.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace Grassland.Infrastructure.Interaction
{
	public class ToastNotification : Notification
	{
		public string Message { get; set; }
		public int Id { get; set; }
		public string ImageUrl { get; set; }
		public string Title { get; set; }
		public ToastType Type { get; set; }

		public string Background
		{
			get
			{
				switch (Type)
				{
					case ToastType.Success:
						return "#51a351";
					case ToastType.Info:
						return "#2f96b4";
					case ToastType.Warning:
						return "#f89406";
					case ToastType.Error:
						return "#bd362f";
					default:
						return "#FFF9FBFD";
				}
			}
		}

		public string Icon
		{
			get
			{
				switch (Type)
				{
					case ToastType.Success:
						return "Check";
					case ToastType.Info:
						return "InfoCircle";
					case ToastType.Warning:
						return "ExclamationCircle";
					case ToastType.Error:
						return "ExclamationTriangle";
					default:
						return "";
				}
			}
		}

		public bool HasTitle
		{
			get { return !string.IsNullOrEmpty(Title); }
		}
	}
}
