/*
 * Counts game time for code that drives util.Updateable.Update, adding Time.deltaTime on each call
 * while playing. Each playing call first raises updateTimerHandler and then, once the count
 * exceeds seconds, raises completeTimerHandler. A looping timer restarts from zero, while a
 * one-shot timer stops. Dispose detaches the timer from a GameScene and stops it.
 */
using UnityEngine;

namespace util 
{
	public class Timer : util.Updateable
	{
		private float secondsPassed;
		private float secondsPassedLastTime;
		
		private bool isLooping;
		
		private bool isPlay;
		
		private float delta0;
		
		
		public event TimerCompleteHandler updateTimerHandler;
		public event TimerCompleteHandler completeTimerHandler;
		
		public float seconds {get; set;}
		
		public object data{get; set;}
		
		public Timer (float seconds) : this(seconds, false, true)
		{
		}

		public Timer (float seconds, bool isLooping) : this(seconds, isLooping, true)
		{
		}
		
		public Timer (float seconds, bool isLooping, bool isPlay)
		{
			this.seconds = seconds;
			this.isLooping = isLooping;
			this.isPlay = isPlay;
		}
		
		public Timer (float seconds, bool isLooping, bool isPlay, float delta0) : this(seconds, isLooping, isPlay)
		{
			this.delta0 = delta0;
		}
		
		public void pause()
		{
			isPlay = false;
		}
		
		public void start()
		{
			isPlay = true;
		}
		
		public bool isRuning()
		{
			return isPlay;
		}
		
		public void Dispose(GameScene gameScene)
		{
			gameScene.RemoveUpdateable(this);
			this.isPlay = false;
		}

		
		public void setCompleted ()
		{
			// Puts the count past seconds, so the next playing Update completes the timer.
			secondsPassed = seconds + 1;
		}
		
		public void reset ()
		{
			secondsPassed = 0;
		}


		void util.Updateable.Update ()
		{
			// A non-positive duration disables the timer, and no events are raised.
			if (seconds <= 0) {
				return;
			}
			if (isPlay) {

				if (updateTimerHandler != null) {
					updateTimerHandler();
				}

				if (isLooping) {
					secondsPassed += Time.deltaTime;
					
					if (secondsPassed > seconds) {
						// Time beyond seconds is dropped rather than carried over: with seconds at
						// 1 and a count of 1.02, the next cycle starts from 0.
						secondsPassed = 0;
						if (completeTimerHandler != null) {
							completeTimerHandler();
						}
					}
					secondsPassedLastTime = secondsPassed;
				} else {
						secondsPassed += Time.deltaTime;
						if (secondsPassed > seconds) {
							isPlay = false;
							if (completeTimerHandler != null) {
								completeTimerHandler();
							}
						}
				}
			}
		}
		
		
	
		
		
	}


}
