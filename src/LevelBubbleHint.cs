/*
 * A speech-bubble hint that slides into place and fades in, then slides and fades out and destroys
 * itself. configurate lifts it by offsetY and hides sprite and text. It loads the text from
 * LanguageManager by key, or, with customLocKit set, uses that kit's child named after the current
 * language. animate (event 0) or forcedAnimate start two fade-in coroutines. hide (events 1 and 2)
 * stops them and starts the fade-outs.
 */
using UnityEngine;
using System.Collections;

public class LevelBubbleHint : LevelObject 
{
	public string localizationKey;
	public Transform customLocKit;
	public float offsetY;
	public float showTime;
	public float hideOffsetY;
	public float hideTime;
	public const int TO_ANIMATE = 0;
	public const int TO_HIDE = 1;
	public const int TO_HIDE_AGAIN = 2;
	private tk2dSprite graphics;
	private tk2dTextMesh hintText;
	private bool isShowed;
	private float moveSpeed;
	private float alphaSpeed;
	private float textAlphaSpeed;

	public override void configurate () {
		base.configurate ();
		// Once shown, a later configurate leaves position and text alone.
		if(isShowed)
		{
			return;
		}
		// Inspector offsets are in hundredths; for example 50 becomes 0.5 world units.
		offsetY = offsetY/100;
		hideOffsetY = hideOffsetY/100;
		transform.position += new Vector3(0.0f, offsetY);
		graphics = transform.FindChild("graphics").GetComponent<tk2dSprite>();
		graphics.gameObject.SetActive(false);
		if(customLocKit == null)
		{
			hintText = transform.FindChild("hint_text").GetComponent<tk2dTextMesh>();
			hintText.gameObject.SetActive(false);
			// Turns literal backslash-n pairs in the localized string into line breaks.
			hintText.text = LanguageManager.Instance.GetTextValue(localizationKey).Replace("\\n","\n");
			hintText.Commit();
		} 
		else
		{
			hintText = customLocKit.FindChild(LanguageManager.Instance.language).GetComponent<tk2dTextMesh>();
			hintText.gameObject.SetActive(false);
		}
	}

	#region FOR ME
	


	/// <summary>
	/// Events 1 and 2 both hide; event 0 detaches itself in animate and the hide events in hide, so
	/// the fade-in and the fade-out each run only once.
	/// </summary>
	public override void addEventsToNotificationCenter() {
		base.addEventsToNotificationCenter();
		if(levelItem.ownEventsEnable[TO_ANIMATE]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		}
		if(levelItem.ownEventsEnable[TO_HIDE]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_HIDE], hide);
		}
		if(levelItem.ownEventsEnable[TO_HIDE_AGAIN]) {
			NotificationCenter.getI.addCallback(levelItem.ownEvents[TO_HIDE_AGAIN], hide);
		}
	}
	
	/// <summary>
	/// Removes all three callbacks whether or not their events were enabled.
	/// </summary>
	protected override void removeEventsFromNotificationCenter() {
		base.removeEventsFromNotificationCenter();
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE], hide);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE_AGAIN], hide);
	}
	
	private void animate(object sender) {
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_ANIMATE], animate);
		isShowed = true;
		StartCoroutine("fadeInAnim");
		StartCoroutine("fadeInTextAnim");
	}
	
	public void forcedAnimate()
	{
		// A hint the level has configured already is not shifted a second time.
		if(graphics == null) configurate ();
		isShowed = true;
		StartCoroutine("fadeInAnim");
		StartCoroutine("fadeInTextAnim");
	}
	
	private IEnumerator fadeInAnim() {
		// Abs keeps the speed positive for a negative offset. With offsetY 0.5 and showTime 2, the
		// bubble moves 0.25 units and gains 0.5 alpha per second. Both finish at 2 seconds, back
		// where it stood before configurate lifted it.
		moveSpeed = Mathf.Abs(offsetY / showTime);
		alphaSpeed = 1.0f / showTime;
		Vector3 targetPosition = transform.position + new Vector3(0.0f, -offsetY);
		graphics.gameObject.SetActive(true);
		graphics.color = new Color(255.0f,255.0f,255.0f,0.0f);
		
		while (true) {
			transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
			graphics.color = new Color(255.0f,255.0f,255.0f,graphics.color.a + alphaSpeed * Time.deltaTime);
			yield return Time.deltaTime;
			// Tested after the yield; both the full alpha and the reached position are needed to
			// stop.
			if(graphics.color.a >= 1.0f && transform.position == targetPosition) {
				break;
			}
		}
	}
	
	private IEnumerator fadeInTextAnim() {
		textAlphaSpeed = 1.0f / showTime;
		hintText.gameObject.SetActive(true);
		hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, 0.0f);
		hintText.Commit();
		while (true) {
			hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, hintText.color.a + textAlphaSpeed * Time.deltaTime);
			hintText.Commit();
			yield return Time.deltaTime;
			// Runs at the same rate as the sprite fade, so text and bubble become opaque together.
			if(hintText.color.a >= 1.0f) {
				break;
			}
		}
	}
	
	private void hide(object sender) {
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE], hide);
		NotificationCenter.getI.removeCallback(levelItem.ownEvents[TO_HIDE_AGAIN], hide);
		// Fade-ins are cut wherever they are; the fade-outs reset alpha to 1 before counting down.
		StopCoroutine("fadeInAnim");
		StopCoroutine("fadeInTextAnim");
		StartCoroutine("fadeOutAnim");
		StartCoroutine("fadeOutTextAnim");
	}
	
	private IEnumerator fadeOutAnim() {
		moveSpeed = Mathf.Abs(hideOffsetY / hideTime);
		alphaSpeed = 1.0f / hideTime;
		// Moves by hideOffsetY from wherever the bubble now stands, upward when it is positive.
		Vector3 targetPosition = transform.position + new Vector3(0.0f, hideOffsetY);
		graphics.color = new Color(255.0f,255.0f,255.0f,1.0f);
		
		while (true) {
			transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);
			graphics.color = new Color(255.0f,255.0f,255.0f,graphics.color.a - alphaSpeed * Time.deltaTime);
			yield return Time.deltaTime;
			if(graphics.color.a <= 0.0f) {
				break;
			}
		}
		// Destroying the object also ends fadeOutTextAnim. That coroutine reaches zero alpha at
		// the same rate, since both use 1/hideTime.
		Destroy(gameObject);
	}
	
	private IEnumerator fadeOutTextAnim() {
		textAlphaSpeed = 1.0f / hideTime;
		hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, 1.0f);
		hintText.Commit();
		while (true) {
			hintText.color = new Color(hintText.color.r, hintText.color.g, hintText.color.b, hintText.color.a - textAlphaSpeed * Time.deltaTime);
			hintText.Commit();
			yield return Time.deltaTime;
			if(hintText.color.a <= 0.0f) {
				break;
			}
		}
	}
	#endregion
}
