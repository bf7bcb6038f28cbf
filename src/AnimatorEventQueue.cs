/*
 * Runs timed callbacks against Time.time: Add creates and starts an AnimatorEvent and stores it,
 * and each Update call fires every event whose due time has passed, dropping one-shot or stopped
 * events and pushing repeating ones forward by their delay.
 */
using System;
using Malee.Hive.Collections;
using UnityEngine;

public class AnimatorEvent {
	
	public AnimatorEvent(float delay, bool repeat, Action<AnimatorEvent> onComplete) {
		Start(delay, repeat, onComplete);
	}
	

	public Action<AnimatorEvent> onComplete { get; private set; }

	public float end { get; private set; }
	
	public float delay { get; private set; }
	
	public bool repeat { get; private set; }

	public bool enabled { get; private set; }


	/// <summary>
	/// Does not remove the event; unless it is restarted first, the queue drops it at its next due
	/// time without invoking the callback.
	/// </summary>
	public void Stop() {
		enabled = false;
	}

	/// <summary>
	/// Moves the due time on from the previous one rather than from now, e.g. delay 0.5 due at 10.5
	/// becomes 11.0 even if Update ran at 10.6.
	/// </summary>
	public void Offset() {
		end += delay;
	}

	public void Offset(float delay) {
		this.delay = delay;

		end += delay;
	}
	

	public void Start() {
		Start(delay, repeat, onComplete);
	}

	public void Start(float delay) {
		Start(delay, repeat, onComplete);
	}

	public void Start(float delay, Action<AnimatorEvent> onComplete) {
		Start(delay, repeat, onComplete);
	}

	public void Start(float delay, bool repeat, Action<AnimatorEvent> onComplete) {
		this.onComplete = onComplete;

		this.delay = delay;

		this.repeat = repeat;
		
		end = Time.time + delay;

		enabled = true;
	}

}

public class AnimatorEventQueue {

	private OrderedStack<AnimatorEvent> events;


	public AnimatorEventQueue() {
		events = new OrderedStack<AnimatorEvent>(10);
	}

	public AnimatorEvent Add(float delay, Action<AnimatorEvent> onComplete) {
		return Add(delay, false, onComplete);
	}

	public AnimatorEvent Add(float delay, bool repeat, Action<AnimatorEvent> onComplete) {
		AnimatorEvent animEvent = new AnimatorEvent(delay, repeat, onComplete);


		events.Push(animEvent);


		return animEvent;
	}

	public void Update() {
		float time = Time.time;


		for (int i = 0; i < events.Length; i++) {
			AnimatorEvent animEvent = events[i];


			if (time >= animEvent.end) {
				// A non-repeating event is already out of the list when its callback runs, so
				// calling Start from the callback does not put it back.
				if (!animEvent.repeat || !animEvent.enabled) {
					// The element at index i is removed, and i is stepped back so the
					// loop revisits the slot after removal.
					events.RemoveAt(i);

					i--;
				} else {
					animEvent.Offset();
				}

				if (animEvent.enabled && animEvent.onComplete != null) {
					animEvent.onComplete(animEvent);
				}
			}
		}
	}

}
