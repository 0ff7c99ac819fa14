/*
 * Relays closeButton presses as toClose_evnt, but only while isEnabled is true.
 */
using UnityEngine;
using System;

public class UI_Localizators : MonoBehaviour
{
    [HideInInspector]
    public bool isEnabled;

    public event Action<UI_Localizators> toClose_evnt;

    public tk2dUIItem closeButton;

    void Start()
    {
		closeButton.OnUp += close;
    }

    void close()
    {
        if (!isEnabled)
            return;

        if (toClose_evnt != null)
            toClose_evnt(this);
    }
}
