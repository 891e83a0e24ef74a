/*
 * Picks an ad backend at Awake or Start, depending on InitTime, and forwards that backend's four
 * video events through its own public actions. Callers subscribe to the manager, not to the
 * backend. The AdsModule switch has only a default branch, so every AdsType value logs an error
 * and uses the BaseAds fallback. Init must run before CanPlayVideo or PlayVideo can reach a
 * backend.
 */
using System;

using UnityEngine;
using UnityEngine.SceneManagement;
using Ads;

namespace Ads
{
	public class AdsManager : Singleton<AdsManager> 
	{
		[SerializeField] AdsType AdsModule;

		[SerializeField] PlatformString Key;

		/// <summary>
		/// If InitTime holds a value other than Awake or Start, neither Unity hook calls Init, so
		/// another component must call it.
		/// </summary>
		[SerializeField] StartupMode InitTime = StartupMode.Awake;

		public Action OnVideoStarted;
		public Action OnVideoFinished;
		public Action OnVideoClosed;
		public Action OnVideoFailed;

		BaseAds	Ads;


		void Awake()
		{
			if (InitTime == StartupMode.Awake)
				Init();
		}

		void Start()
		{
			if (InitTime == StartupMode.Start)
				Init();
		}

		public void	Init()
		{
			// The guard stops a second Init from creating another backend and subscribing the
			// handlers twice.
			if (Ads != null)
			{
				Log.Error("Ads already initialized", collectStatistics: true);
				return;
			}

			switch(AdsModule)
			{
				default:
					Log.Error("AdsManagger doesn't support type: " + AdsModule, collectStatistics: true);
					Ads = new BaseAds();
					break;
			}

			if (Ads != null)
			{
				// Handlers are attached before Ads.Init, so any event the backend raises during
				// its own init is still forwarded.
				Ads.OnVideoStarted += VideoStarted;
				Ads.OnVideoFinished += VideoFinished;
				Ads.OnVideoClosed += VideoClosed;
				Ads.OnVideoFailed += VideoFailed;

				Ads.Init(Key.Value);
			}
		}

		/// <summary>
		/// Returns false, with a warning, when Init has not run yet.
		/// </summary>
		public bool	CanPlayVideo()
		{
			if (Ads != null)
				return Ads.CanPlayVideo();
			else
				Log.Warning("Ads is null, cant check video availibility", collectStatistics: true);
			return false;
		}

		/// <summary>
		/// Does nothing, and logs nothing, when Init has not run.
		/// </summary>
		public void PlayVideo()
		{
			if (Ads != null)
				Ads.PlayVideo();
		}

		void VideoStarted()
		{
			if (OnVideoStarted != null)
				OnVideoStarted();
		}

		void VideoFinished()
		{
			if (OnVideoFinished != null)
				OnVideoFinished();
		}

		void VideoClosed()
		{
			if (OnVideoClosed != null)
				OnVideoClosed();
		}

		void VideoFailed()
		{
			if (OnVideoFailed != null)
				OnVideoFailed();
		}

		enum AdsType
		{
			Appodeal,
		}
	}
}
