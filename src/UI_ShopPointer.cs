/*
 * Pressing this object asks the UI_Shop on its grandparent to scroll to page room_num through
 * ListShop; in tutorial mode its collider is disabled so it cannot be pressed.
 */
using UnityEngine;

public class UI_ShopPointer : MonoBehaviour {

	tk2dUIItem spriteBtn;
	public int room_num;
	// Use this for initialization
	void Start () {
		if (this.transform.parent.parent.GetComponent<UI_Shop>().isTutorialMode)
			this.gameObject.GetComponent<BoxCollider> ().enabled = false;
		
		spriteBtn = this.GetComponent<tk2dUIItem> ();
		spriteBtn.OnDown += onDownToPointer;
	}
	void onDownToPointer(){
		this.transform.parent.parent.GetComponent<UI_Shop> ().ListShop (room_num);
	}
	// Update is called once per frame
	void Update () {
	
	}

}
