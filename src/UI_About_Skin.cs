/*
 * Panel describing what a locked shop skin needs. configurate picks one of two layouts. The
 * standard layout shows a star or puzzle icon with a required count, plus a chapter number for
 * puzzles. The other layout shows a custom description prefab loaded from Resources by name.
 * Closing deactivates every section, destroys any custom instance, then raises onClose_evnt so the
 * owner can react.
 */
using System;
using UnityEngine;

public class UI_About_Skin : MonoBehaviour
{
		public event Action<UI_About_Skin> onClose_evnt;
		
		public tk2dUIItem closeButton;

		public tk2dSprite itemIcon;
		
		public tk2dTextMesh numOfNeedItemsText;
		public GameObject needItemDescription;
	
		public GameObject description;
		
		public GameObject chapterText;
		public tk2dTextMesh chaperNumText;
	
		
		public GameObject descriptionUsual;
		
	
		private GameObject customDescription;
	
	
		// Use this for initialization
		void Start ()
		{
			SoundsManager.getI ().callAction ("item_locked");
				
			closeButton.OnUp += close;
		}
	
		/// <summary>
		/// For star or puzzle, numOfItems is used, and chapterNum too for puzzle; any other type
		/// ignores both and uses customPrefabName.
		/// </summary>
		public void configurate (string type,string numOfItems = "",string customPrefabName = "",string chapterNum = "")
		{
				if (type == "star" || type == "puzzle") {
		
						needItemDescription.SetActive(true);
						// The sprite name comes from type, e.g. puzzle gives puzzle_fo_open_panel.
						itemIcon.SetSprite(type+"_fo_open_panel");
						numOfNeedItemsText.text = numOfItems;
						numOfNeedItemsText.Commit();
						descriptionUsual.SetActive(true);
						
						if(type == "puzzle"){
							
								chapterText.SetActive(true);
								chaperNumText.gameObject.SetActive(true);
								chaperNumText.text = chapterNum;
								chaperNumText.Commit();
							}
				
				} else {
							
							descriptionUsual.SetActive(false);
							description.SetActive(true);
							UnityEngine.Object loadedPrefab = Resources.Load("prefabs/UI/custom_shop_skin_descriptions/"+customPrefabName);
							customDescription = UnityEngine.Object.Instantiate(loadedPrefab) as GameObject;
							// Parented under description at local zero so it sits at the
							// description's position; close destroys it.
							customDescription.transform.parent = description.transform;
							customDescription.transform.localPosition = Vector3.zero;
					}
		}
		private void close ()
		{
				UnityEngine.Object.Destroy(customDescription);
		
				descriptionUsual.SetActive(false);
				needItemDescription.SetActive(false);
				chapterText.SetActive(false);
				chaperNumText.gameObject.SetActive(false);
				
				description.SetActive(false);

				if (onClose_evnt != null) {
						onClose_evnt.Invoke (this);
				}
		}
}
