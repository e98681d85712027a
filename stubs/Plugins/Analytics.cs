// Stands in for the IGAWorks (IgaworksUnityAOS) and Google Analytics V4 plug-ins: each call is logged.
using UnityEngine;

namespace IgaworksUnityAOS
{
	public static class IgaworksUnityPluginAOS
	{
		public static void InitPlugin()
		{
			// Only logs; the real plug-in starts the IGAWorks SDK here.
			Debug.Log("IGAWorks: InitPlugin");
		}

		public static class Common
		{
			public static void startApplication()
			{
				Debug.Log("IGAWorks: startApplication");
			}

			public static void startSession()
			{
				Debug.Log("IGAWorks: startSession");
			}

			public static void endSession()
			{
				Debug.Log("IGAWorks: endSession");
			}
		}

		public static class Adbrix
		{
			public static void firstTimeExperience(string name)
			{
				Debug.Log("IGAWorks: firstTimeExperience " + name);
			}
		}
	}
}

public class GoogleAnalyticsV4
{
	public static readonly GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

	public void LogScreen(string title)
	{
		Debug.Log("GoogleAnalytics: LogScreen " + title);
	}
}
