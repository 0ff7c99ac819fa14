/*
 * Creates and drives a full-screen transition layer in one of two forms. The plain form is a
 * sprite that fades black in or out. The loading form plays the skeleton animation "appearance" or
 * "disappearance" and finishes 0.8 s later. add instantiates the prefab, Start picks the form and
 * shows or hides it, and callers subscribe to onShowed_evnt or onHiden_evnt to act once the screen
 * is covered or clear.
 */
using UnityEngine;
using System.Collections;

public class RestartLayer : MonoBehaviour
{
	public event System.Action<RestartLayer> onShowed_evnt;

	public event System.Action<RestartLayer> onHiden_evnt;

	bool isLoadingLayer = false;

	public bool isToShowOnStart;

	tk2dSprite restartLayer;

	public static RestartLayer add(bool isLoading = true, bool isToShowOnStart_in = false)
	{
		Object layerPrefab = null;
		if(isLoading)
		{
			// The default isLoading of true picks the loading form.
			layerPrefab = Resources.Load("prefabs/UI/loading_layer");
		}
		else
		{
			layerPrefab = Resources.Load("prefabs/UI/restart_layer");
		}

		GameObject layer = Instantiate(layerPrefab) as GameObject;

		// Placed 50 units further along z than the camera.
		layer.transform.position = new Vector3(0f, 0f, tk2dCamera.Instance.transform.position.z + 50f);

		layer.name = "Restart Layer";

		layer.GetComponent<RestartLayer>().isToShowOnStart = isToShowOnStart_in;

		return layer.GetComponent<RestartLayer>();
	}

	void Start()
	{
		// The form is chosen by whether a SkeletonAnimation is present; until Start runs, show and
		// hide take the fade path.
		if(this.GetComponent<SkeletonAnimation>() != null)
		{
			isLoadingLayer = true;
		}

		if(isToShowOnStart)
		{
			show ();
		}
		else
		{
			hide ();
		}
	}

	public void show()
	{
		this.gameObject.SetActive(true);

		if(isLoadingLayer)
		{
			showLoadingLayer();
		}
		else
		{
			StartCoroutine("showRestartLayer");
		}
	}

	public void hide()
	{
		if(isLoadingLayer)
		{
			hideLoadingLayer();
		}
		else
		{
			StartCoroutine("hideRestartLayer");
		}
	}

	IEnumerator showRestartLayer()
	{
		restartLayer = this.gameObject.GetComponent<tk2dSprite>();

		restartLayer.color = new Color(0f, 0f, 0f, 0f);

		// Alpha rises by 0.05 per frame, so a full fade takes about 20 frames whatever the frame
		// time; yielding a number waits one frame.
		while(true)
		{
			restartLayer.color = new Color(0f, 0f, 0f, restartLayer.color.a + 0.05f);

			yield return Time.deltaTime;

			if(restartLayer.color.a >= 1f)
			{
				break;
			}
		}

		if(onShowed_evnt != null)
		{
			onShowed_evnt(this);
		}
	}

	IEnumerator hideRestartLayer()
	{
		restartLayer = this.gameObject.GetComponent<tk2dSprite>();

		restartLayer.gameObject.SetActive(true);

		// Starts from full black even if the layer is already partly faded.
		restartLayer.color = new Color(0f, 0f, 0f, 1f);

		while(true)
		{
			restartLayer.color = new Color(0f, 0f, 0f, restartLayer.color.a - 0.05f);

			yield return Time.deltaTime;

			if(restartLayer.color.a <= 0f)
			{
				break;
			}
		}

		// The object is deactivated before listeners hear that it is hidden.
		this.gameObject.SetActive(false);

		if(onHiden_evnt != null)
		{
			onHiden_evnt(this);
		}
	}

	void showLoadingLayer()
	{
		this.GetComponent<SkeletonAnimation>().AnimationName = "appearance";

		// Invoke runs on scaled time, so the shown event waits 0.8 s of game time.
		Invoke("isLoadingShowed", 0.8f);
	}

	void isLoadingShowed()
	{
		this.gameObject.SetActive(true);

		if(onShowed_evnt != null)
		{
			onShowed_evnt(this);
		}
	}

	void hideLoadingLayer()
	{
		this.GetComponent<SkeletonAnimation>().AnimationName = "disappearance";
		
		Invoke("isLoadingHidden", 0.8f);
	}

	void isLoadingHidden()
	{
		this.gameObject.SetActive(false);

		if(onHiden_evnt != null)
		{
			onHiden_evnt(this);
		}
	}
}
