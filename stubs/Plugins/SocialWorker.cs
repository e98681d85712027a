// Stands in for the SocialWorker sharing plug-in (SWorker): logs the post; succeeds when the image file exists.
using System;
using System.IO;
using UnityEngine;

namespace SWorker
{
	public enum SocialWorkerResult
	{
		Success,
		NotAvailable,
		Error,
	}

	public static class SocialWorker
	{
		public static void PostTwitter(string message, string url, string imagePath, Action<SocialWorkerResult> onResult)
		{
			Debug.Log("SocialWorker: Twitter post \"" + message + "\" " + url + " " + imagePath);
			onResult(Result(imagePath));
		}

		public static void PostFacebook(string imagePath, Action<SocialWorkerResult> onResult)
		{
			Debug.Log("SocialWorker: Facebook post " + imagePath);
			onResult(Result(imagePath));
		}

		/// <summary>
		/// Only logs; no share chooser opens, unlike the real plug-in.
		/// </summary>
		public static void CreateChooser(string message, string imagePath)
		{
			Debug.Log("SocialWorker: share chooser " + message + " " + imagePath);
		}

		static SocialWorkerResult Result(string imagePath)
		{
			return File.Exists(imagePath) ? SocialWorkerResult.Success : SocialWorkerResult.Error;
		}
	}
}
