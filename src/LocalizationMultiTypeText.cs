using UnityEngine;

/// <summary>
/// Per-language fonts of the "fonts/Langs Data No Stroke" prefab: slots 17 zh-CHS, 18 ja, 19 ko-KR,
/// 20 he, 22 every other language.
/// </summary>
public class LocalizationMultiTypeText : MonoBehaviour
{
	public tk2dFontData[] fontsData = new tk2dFontData[23];
}
