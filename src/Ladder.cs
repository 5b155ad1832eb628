/*
 * Trigger that switches the player into ladder movement on entry and back out on exit.
 */
using UnityEngine;

public class Ladder : MonoBehaviour
{

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.GetComponent<PlayerController>() != null)
		{
			col.gameObject.GetComponent<PlayerController>().MoveToLadder(true);
		}
	}

	void OnTriggerExit(Collider col)
	{
		if (col.gameObject.GetComponent<PlayerController>() != null)
		{
			col.gameObject.GetComponent<PlayerController>().MoveToLadder(false);
		}
	}


}
