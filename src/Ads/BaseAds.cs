/*
 * Fallback ad backend that shows nothing. It always reports a video as available, and PlayVideo at
 * once raises started, finished and closed, in that order. It never raises OnVideoFailed.
 */
using System;
using UnityEngine;

namespace Ads
{
	public class BaseAds
	{
		public Action OnVideoStarted;
		public Action OnVideoFinished;
		public Action OnVideoClosed;
		public Action OnVideoFailed;

		public virtual	void	Init(string key){}

		public virtual bool	CanPlayVideo() { return true; }

		public virtual void PlayVideo()
		{
			if (OnVideoStarted != null)
				OnVideoStarted();
			if (OnVideoFinished != null)
				OnVideoFinished();
			if (OnVideoClosed != null)
				OnVideoClosed();
		}
	}
}
