/*
 * Opens the shop through UI_Shop.add whenever the attached UI item is released.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<tk2dUIItem>().OnUp += showShop;
	}

	void showShop() {
		Debug.Log ("show");
		UI_Shop.add (true, false, null, string.Empty);
	}
}
