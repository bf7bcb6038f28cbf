/*
 * Runs one reward-drop timer, always slot 0, that releases a chest when it runs out. The timer is
 * stored as a local-clock deadline in the user's reward timer state, so the time left is worked
 * out from DateTime.Now alone. GetChest checks whether the deadline has passed, raises the saved
 * drop count and starts the next wait from an escalating table. SetTimerForNextDrop is the one
 * place that writes the timer: it replaces the local notification and saves the user. The two
 * static time fields feed serverTimeAtTimerStart as they stand whenever a timer is set.
 */
using UnityEngine;
using System;

public class SullyDropBehavior 
{
	public static double serverTimeSeconds;
	public static double localTimeAtServerPullSeconds;
	
	/// <summary>
	/// TIMING 
	/// </summary>
	public static int GetChestsRemaining()
	{
		int chestsRemaining = 0;
		// Before the first crate is unlocked, one chest is always reported, whatever the timer
		// says.
		if (!User.Instance.hasUnlockedFirstCrate)
		{
			return 1;
		}

		// Only slot 0 is checked, so the result is either 0 or 1.
		if (GetTimerForNextDrop(0) <= 0)
		{
			chestsRemaining += 1;
		}

		return chestsRemaining;
	}

	public static string GetStringForNextDrop()
	{
		return GetStringForNextDropPerSlot(0);
	}

	#region First Drop
	public static void SetAllChestTimersAfterFirstDrop()
	{
		// The count starts at 1, so the first timer uses the 5-minute entry and 1 is saved as the
		// drop count.
		int totalDrops = 0;
		totalDrops++;

		SetTimerForNextDrop(GetTimeToAddPerDrop(totalDrops), 0);
		User.Instance.totalDrops = totalDrops;
		User.Save();
	}
	#endregion

	/// <summary>
	/// Determines if the next drop is available, and resets the drop timer if it is
	/// </summary>
	public static bool GetChest()
	{
		bool wasAbleToDrop = false;

		int totalDrops = User.Instance.totalDrops;

		// Zero or negative time left means the deadline has passed. The count is raised before the
		// lookup, so the wait matches the new count: a count of 4 becomes 5, which gives a
		// 40-minute wait.
		if (GetTimerForNextDrop(0) <= 0)
		{
			wasAbleToDrop = true;

			totalDrops += 1;
			SetTimerForNextDrop(GetTimeToAddPerDrop(totalDrops), 0);
		}

		// The count is saved even when no drop happened; it is then unchanged.
		User.Instance.totalDrops = totalDrops;
		User.Save();
		return wasAbleToDrop;
	}

	/// <summary>
	/// This sets a timer to the normal drop, it saves the localTime (current time offset on the system)
	/// so that when the user closes and opens the app, there's 0 need to sync with  server
	/// </summary>
	private static void SetTimerForNextDrop(int secondsUntilNextDrop, int slotNumber)
	{
		// Existing notifications are cleared so that only the newest deadline has one pending.
		NotificationManager.ClearLocalNotifications();

		// These are the local clock's ticks as seconds since year 1, so a change to the device
		// clock moves the deadline's meaning.
		double currentTime = new TimeSpan(DateTime.Now.Ticks).TotalSeconds;

		// Local seconds since the server pull are added to the pulled server time to estimate
		// current server time. For example, server 1000, pulled at local 5000, now 5060 gives
		// 1060.
		double lastServerTimeBasedOnLocalTime = currentTime - localTimeAtServerPullSeconds;
		RewardTimerState state = User.Instance.GetRewardTimerState(slotNumber);

		User.Instance.rewardTimerStates[slotNumber].dropLocalTime = currentTime + secondsUntilNextDrop;
		User.Instance.rewardTimerStates[slotNumber].lengthOfTimer = secondsUntilNextDrop;
		User.Instance.rewardTimerStates[slotNumber].serverTimeAtTimerStart = serverTimeSeconds + lastServerTimeBasedOnLocalTime;

		User.Save();

		// A zero-length timer, as from a speed-up, schedules no notification.
		if (secondsUntilNextDrop > 0)
		{
			NotificationManager.ScheduleLocalNotification(Lingo.localization.Get("local_notification_action").ToUpper(), NotificationManager.GetRandomDropMessage(), new TimeSpan(0, 0, secondsUntilNextDrop));
		}
	}

	/// <summary>
	/// Determine how long until the next drop happens, in seconds
	/// </summary>
	public static int GetTimerForNextDrop(int slotNumber)
	{
		double currentLocalSeconds = new TimeSpan(DateTime.Now.Ticks).TotalSeconds;
		
		double timeRemaining = User.Instance.GetRewardTimerState(slotNumber).dropLocalTime - currentLocalSeconds;
		// The cast truncates toward zero, so 59.9 becomes 59. The value goes negative once the
		// deadline is past.
		int timeAsInt = (int)timeRemaining;

		return timeAsInt;
	}

	private static string GetStringForNextDropPerSlot(int slotNumber)
	{
		int timeLeft = GetTimerForNextDrop(slotNumber);
		// For 3725 s: hours is 1, total minutes is 62, and minutes becomes 62 - 60 = 2.
		int hours = Mathf.FloorToInt(timeLeft / 3600f);
		int minutes = Mathf.FloorToInt(timeLeft / 60f);

		minutes = minutes - (hours * 60);

		// Seconds is what remains after whole minutes: 3725 - 62*60 = 5.
		int seconds = timeLeft - (Mathf.FloorToInt(timeLeft / 60f) * 60);

		string str = hours + Lingo.localization.Get("main_time_label_hours") + " : " + minutes + Lingo.localization.Get("main_time_label_minutes") + " : " + seconds + Lingo.localization.Get("main_time_label_seconds");

		return str;
	}

	private static int GetTimeToAddPerDrop(int totalDrops)
	{
		// From 30 drops on, the wait is capped at 8 hours (28800 s).
		if (totalDrops >= 30)
		{
			return 8 * 60 * 60;
		}
		
		// The wait in minutes grows from 5 at one drop to 480 at drops 28 and 29. A count of 0
		// gives no wait.
		switch (totalDrops)
		{
			case 0:
				{
					return 0;
				}
			case 1:
				{
					return (int)(5 * 60);
				}
			case 2:
				{
					return (int)(10 * 60);
				}
			case 3:
				{
					return (int)(15 * 60);
				}
			case 4:
				{
					return (int)(25 * 60);
				}
			case 5:
				{
					return (int)(40 * 60);
				}
			case 6:
				{
					return (int)(60 * 60);
				}
			case 7:
				{
					return (int)(75 * 60);
				}
			case 8:
				{
					return (int)(85 * 60);
				}
			case 9:
				{
					return (int)(90 * 60);
				}
			case 10:
				{
					return (int)(100 * 60);
				}
			case 11:
				{
					return (int)(115 * 60);
				}
			case 12:
				{
					return (int)(135 * 60);
				}
			case 13:
				{
					return (int)(165 * 60);
				}
			case 14:
				{
					return (int)(205 * 60);
				}
			case 15:
				{
					return (int)(255 * 60);
				}
			case 16:
				{
					return (int)(295 * 60);
				}
			case 17:
				{
					return (int)(325 * 60);
				}
			case 18:
				{
					return (int)(345 * 60);
				}
			case 19:
				{
					return (int)(355 * 60);
				}
			case 20:
				{
					return (int)(360 * 60);
				}
			case 21:
				{
					return (int)(375 * 60);
				}
			case 22:
				{
					return (int)(390 * 60);
				}
			case 23:
				{
					return (int)(405 * 60);
				}
			case 24:
				{
					return (int)(420 * 60);
				}
			case 25:
				{
					return (int)(435 * 60);
				}
			case 26:
				{
					return (int)(450 * 60);
				}
			case 27:
				{
					return (int)(465 * 60);
				}
			case 28:
				{
					return (int)(480 * 60);
				}
			case 29:
				{
					return (int)(480 * 60);
				}
			default:
				{
					break;
				}
		}

		return 8 * 60 * 60;
	}

	public static void SpeedUpDrop()
	{
		// A zero-length timer sets the deadline to now, so the next GetChest finds it expired.
		SetTimerForNextDrop(0, 0);
	}

	public static int GetCostForDropSpeedUp()
	{
		int timeLeft = GetTimerForNextDrop(0);
		// Each started 20-minute block costs the rush price. For 1500 s: 1500/1200 = 1.25, which
		// rounds up to 2 blocks. No time left costs zero.
		int cost = Mathf.CeilToInt(timeLeft / (60 * 20f)) * ApplicationGlobals.COST_TO_RUSH_PER_20_MIN;

		return cost;
	}
}
