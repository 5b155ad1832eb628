/*
 * Static registry of scene controllers and session flags, which the controllers fill in from
 * Awake. It also offers a UI hit test and whole-file text read and write helpers.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.IO;

public class Global : MonoBehaviour
{
	public enum LoadType
	{
		None,
		New,
		Existed,
        Bonus,
	}

	public static PlayerController playerController;
	public static CharacterData characterData;
	public static CloudController cloudController;
	/// <summary>
	/// Must be set before IsPointerOverUIObject is called, since that method raycasts its canvas.
	/// </summary>
	public static UI_Controller uiController = null;
	public static FrameRateDisplay fpsDisplay;
    public static BonusLevel_Controller bonusLevelController;

	public static Global.LoadType loadType;
	public static bool bAudioOn;
	public static bool bInverseRotation;
	public static bool bEditorTest;

	/// <summary>
	/// Raycasts only the GraphicRaycaster on uiController's canvas. It returns true for the first
	/// hit that is neither a Text nor tagged IgnoreUIRayCast, so labels and tagged elements do not
	/// block input.
	/// </summary>
	public static bool IsPointerOverUIObject(Vector2 screenPosition)
	{
        Canvas byPassCanvas = uiController.GetComponent<Canvas>();

		PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
		eventDataCurrentPosition.position = screenPosition;
		GraphicRaycaster uiRaycaster = byPassCanvas.gameObject.GetComponent<GraphicRaycaster>();
		List<RaycastResult> results = new List<RaycastResult>();
		uiRaycaster.Raycast(eventDataCurrentPosition, results);
		
		for (int i = 0; i < results.Count; i++)
		{	
			if (results[i].gameObject.GetComponent<Text>() == null)
			{
				if (results[i].gameObject.tag != "IgnoreUIRayCast")
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns an empty string when the file is missing, so callers cannot tell a missing file from
	/// an empty one.
	/// </summary>
	public static string ReadFile(string filePath)
	{
		string str = string.Empty;
		
		if (File.Exists (filePath)) 
		{
			StreamReader reader = new StreamReader (filePath);
			str = reader.ReadToEnd ();
			reader.Close ();

			return str;
		}

		return str;
	}

	/// <summary>
	/// Creates the file or overwrites it completely.
	/// </summary>
	public static void WriteFile(string filePath, string content)
	{
		StreamWriter writer = new StreamWriter (filePath);
		
		writer.Write (content);
		writer.Flush ();
		writer.Close ();
	}

}
