/*
 * Keeps the cloud groups wrapped around the player. Initialize must run after
 * Global.playerController is set. It centres this object on the player horizontally and collects
 * its direct children. It then schedules CheckDistance once per second, which shifts any group
 * more than 205 units away on x or z by 400 units toward the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudController : MonoBehaviour {

    private List<Transform> cloudGroups = new List<Transform>();

	void Awake()
	{
        Global.cloudController = this;
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

    public void Initialize()
    {
        //cloud & ground is center of map
        Vector3 pos = Global.playerController.transform.position;
        pos.y = transform.position.y;
        transform.position = pos;

        //add cloud group to list
        for (int i = 0; i < transform.childCount; i++)
        {
            cloudGroups.Add(transform.GetChild(i));
        }

        InvokeRepeating("CheckDistance", 1f, 1f);      
    }

    void CheckDistance()
    {
        Vector3 groupPos;
        Vector3 playerPos = Global.playerController.transform.position;

        for (int i = 0; i < cloudGroups.Count; i++)
        {
            groupPos = cloudGroups[i].transform.position;

            // For example, a group 210 units ahead on x moves to 190 units behind, so the clouds
            // tile endlessly.
            if (groupPos.x - playerPos.x > 205f)
            {
                groupPos.x -= 400f;
            }
            else if (groupPos.x - playerPos.x < -205f)
            {
                groupPos.x += 400f;
            }

            if (groupPos.z - playerPos.z > 205f)
            {
                groupPos.z -= 400f;
            }
            else if (groupPos.z - playerPos.z < -205f)
            {
                groupPos.z += 400f;
            }

            cloudGroups[i].transform.position = groupPos;
           
        }
    }
}
