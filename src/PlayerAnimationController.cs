/*
 * Relays place, remove and idle actions to the player controller. AddBlock, and RemoveBlock
 * outside bonus mode, send button 1 or 2 to cameraEventsSender and reassign CurrentBlockEvent.
 * GoToIdle sets CurrentBlockEvent to 0. In bonus mode RemoveBlock instead casts a ray from 0.75
 * above the player along the camera's view and damages an enemy it hits.
 */
using UnityEngine;
using TelsaVel;

public class PlayerAnimationController : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void AddBlock()
    {
        Global.playerController.cameraEventsSender.OnClickButton((int)ButtonTypes.add);
        Global.playerController.CurrentBlockEvent = Global.playerController.CurrentBlockEvent;
    }

    public void GoToIdle()
    {
        Global.playerController.CurrentBlockEvent = 0;
    }

    public void RemoveBlock()
    {
        if (Global.loadType == Global.LoadType.Bonus)
        {
            RaycastHit hit;
            Transform playerTransform = Global.playerController.transform;
            // This mask lets the ray pass through objects on the Ignore Raycast layer.
            int layermask = ~(1 << LayerMask.NameToLayer("Ignore Raycast"));
            Vector3 rayPos = playerTransform.position + Vector3.up * 0.75f;
            if (Physics.Raycast(rayPos, Camera.main.transform.forward, out hit, Global.playerController.cameraEventsSender.Range, layermask))
            {
                if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
                {
                    // Every collider on the Enemy layer is expected to carry Animal_Enemy_AI.
                    Animal_Enemy_AI ai = hit.collider.gameObject.GetComponent<Animal_Enemy_AI>();
                    ai.TakeDamage(Global.playerController.m_Damage);
                }
            }
        }
        else
        {
            Global.playerController.cameraEventsSender.OnClickButton((int)ButtonTypes.delete);
            Global.playerController.CurrentBlockEvent = Global.playerController.CurrentBlockEvent;
        }
    }
}
