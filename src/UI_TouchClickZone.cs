/*
 * Holds a single cursor state name, "hand" unless changed.
 */
using UnityEngine;

public class UI_TouchClickZone : MonoBehaviour
{
	public string cursorState = "hand";
}
