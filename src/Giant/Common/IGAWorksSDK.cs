/*
 * Starts the IGAWorks plugin once for a persistent instance and keeps an analytics session open
 * while the app is in the foreground. Start opens the session, pausing ends it and resuming opens
 * a new one. StartSession reports a named step to Adbrix and sends the same name as a screen to
 * Google Analytics.
 */
using UnityEngine;
using UnityEngine.UI;
using IgaworksUnityAOS;
using TELSALIA.Foundation;

namespace Giant.Common
{
	/// <summary>
	/// IGAWorks SDK
	/// </summary>
	public class IGAWorksSDK : Singleton<IGAWorksSDK>
	{

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Awake()
		{
			if ( IsOwner )
			{
				// 2重生成抑制
				if ( CheckInstance() == false )
				{
					return;
				}
				// DontDestroyOnLoad
				DontDestroyOnLoad( gameObject );
			}
			
			// IGAWorksプラグイン初期化
			IgaworksUnityPluginAOS.InitPlugin();
			IgaworksUnityPluginAOS.Common.startApplication();
		}

		void Start ()
		{
			IgaworksUnityPluginAOS.Common.startSession();
		}

		/// <summary>
		/// アクティブ/非アクティブ時の呼出
		/// </summary>
		private void OnApplicationPause( bool pauseStatus )
		{
			if ( pauseStatus )
			{
				IgaworksUnityPluginAOS.Common.endSession();
			}
			else
			{
				IgaworksUnityPluginAOS.Common.startSession();
			}
		}

		//
		//　adbrix階層定義でのセッション
		//
		public static void StartSession( string sessionName )
		{
			IgaworksUnityPluginAOS.Adbrix.firstTimeExperience( sessionName );
			GoogleAnalyticsV4.instance.LogScreen( sessionName );			// セッションをGAに送信
		}

	}

} // namespace Giant.Common
