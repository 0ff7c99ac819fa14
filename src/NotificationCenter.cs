using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's event bus: objects register callbacks by name and are called when that name is posted.
/// A level's LevelEventsManager can delay a name; the delayed post goes through a DelayedNotification.
/// </summary>
public class NotificationCenter
{
	public delegate void callback(UnityEngine.Object sender);

	private static NotificationCenter mgr = new NotificationCenter();

	public static NotificationCenter getI {
		get { return mgr; }
	}

	private Dictionary<string, callback> callbacks = new Dictionary<string, callback>();

	public void addCallback(string name_in, callback callback_in) {
		callback current;
		callbacks.TryGetValue(name_in, out current);
		callbacks[name_in] = current + callback_in;
	}

	public void removeCallback(string name_in, callback callback_in) {
		callback current;
		if (callbacks.TryGetValue(name_in, out current)) {
			callbacks[name_in] = current - callback_in;
		}
	}

	public void postNotification(string name_in, UnityEngine.Object sender_in = null) {
		var eventsManager = UnityEngine.Object.FindObjectOfType<LevelEventsManager>();
		var delay = eventsManager == null ? 0f : eventsManager.getDelayForEvent(name_in);

		if (delay > 0) {
			new GameObject("delayed_" + name_in).AddComponent<DelayedNotification>().configurate(delay, name_in, sender_in);
		} else {
			postNotificationWithoutDelay(name_in, sender_in);
		}
	}

	public void postNotificationWithoutDelay(string name_in, UnityEngine.Object sender_in) {
		callback current;
		if (!callbacks.TryGetValue(name_in, out current) || current == null) {
			return;
		}
		// The invocation list is a copy: handlers may remove themselves while being called.
		foreach (callback cb in current.GetInvocationList()) {
			// Handlers of destroyed objects are skipped, as Unity's fake null says they are gone.
			var target = cb.Target as UnityEngine.Object;
			if (!ReferenceEquals(target, null) && target == null) {
				continue;
			}
			cb(sender_in);
		}
	}
}
