/*
 * Raises toClose_evnt when the close button is released, but only while isEnabled is true, which
 * it is not by default.
 */
using UnityEngine;
using System;

public class UI_Testers : MonoBehaviour
{
	public event Action<UI_Testers> toClose_evnt;

	[HideInInspector]
	public bool isEnabled;
	public tk2dUIItem closeButton;

	void Start()
	{
		closeButton.OnUp += close;
	}

	private void close()
	{
		if(!isEnabled) return;
		if (toClose_evnt != null) toClose_evnt(this);
	}
}
