/*
 * Supplies fixed sample data: three toast notifications with the same title and message, differing
 * only in type, rebuilt as a new list on every read.
 */
using Grassland.Infrastructure.Interaction;
using Microsoft.Practices.Prism.ViewModel;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Grassland
{
	public class GrowlNotificationsSample
	{
		public object Notifications
		{
			get
			{
				return new List<object>
				{
					new ToastNotification { Title = "Message #1", Message = "Testing", Type = ToastType.Success },
					new ToastNotification { Title = "Message #1", Message = "Testing" },
					new ToastNotification { Title = "Message #1", Message = "Testing", Type = ToastType.Warning }
				};
			}
		}
	}
}
