/*
 * Builds a row of page dots by cloning the point template and lights one of them; configurate must
 * run before either change method.
 */
using UnityEngine;
using System.Collections;

public class UI_ChooseRooms_Pointer : MonoBehaviour {
    public GameObject point;

    private ArrayList points;

    public bool isReady = false;

    public void configurate(int numOfPoints, bool isSkinsPage = false)
    {
        isReady = true;

        // The template is shown while cloning so the copies start active.
        point.SetActive(true);

        points = new ArrayList();

        float interval = isSkinsPage ? 0.4f : 0.6f;

        for (int i = 0; i < numOfPoints; i++)
        {
            GameObject newPoint = GameObject.Instantiate(point) as GameObject;

            newPoint.transform.parent = this.transform;

            // Centres the dots on the pointer. With 3 dots at 0.6 spacing, x is -0.6, 0 and 0.6.
            newPoint.transform.localPosition = new Vector3(-interval * (numOfPoints - 1) / 2 + interval * i, 0.36f, -1);

            newPoint.GetComponent<UI_ShopPointer>().room_num = i;

            points.Add(newPoint);
        }

        // The template is hidden again; points[0] is lit next, so a numOfPoints of 0 makes that
        // index throw.
        point.SetActive(false);

        (points[0] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_on");
    }

    //-------------------------------------

    public void changeCurrentRoom(int roomNumber)
    {
        // Room numbers are 1-based here (room 1 lights points[0]), while changeSkinsPage takes a
        // 0-based page.
        for (int i = 0; i < points.Count; i++)
        {
            (points[i] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_off");
        }

        (points[roomNumber - 1] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_on");
    }

	//---

	public void changeSkinsPage( int pageNum ) {
        for (int i = 0; i < points.Count; i++)
        {
            (points[i] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_off");
        }

        (points[pageNum] as GameObject).GetComponent<tk2dSprite>().SetSprite("tochka_on");
	}
}
