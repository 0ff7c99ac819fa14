/*
 * Posts one notification after a delay: configurate stores the name and sender and schedules
 * callNotification through Invoke, which posts via NotificationCenter and destroys this
 * GameObject.
 */
using System;
using UnityEngine;

public class DelayedNotification : MonoBehaviour
{
	private string methodName;
	private UnityEngine.Object sender;
	
	public void configurate(float delay_in, string methodName_in, UnityEngine.Object sender_in) {
		methodName = methodName_in;
		sender = sender_in;
		Invoke("callNotification", delay_in);
	}
	
	private void callNotification() {		
		NotificationCenter.getI.postNotificationWithoutDelay(methodName, sender);
		Destroy(gameObject);
	}
}
