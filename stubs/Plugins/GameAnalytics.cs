// Stands in for GameAnalytics: nothing is sent; each design event is printed and its name recorded in GA.API.Design.Events.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GA.API
{
	public static class Design
	{
		public static List<string> Events = new List<string>();

		public static void NewEvent(string eventName, float eventValue)
		{
			Console.WriteLine("Analytics " + eventName + " " + eventValue.ToString(CultureInfo.InvariantCulture));
			Events.Add(eventName);
		}
	}
}
