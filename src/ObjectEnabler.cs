/*
 * Shows chunk meshes only while they are inside this object's trigger and hides them on exit.
 * Chunks need the "Chunk" tag and a MeshRenderer on the collider's object.
 */
using UnityEngine;

//This is for optimization. Faster than Camera Frustum check. It enable game tile within its map boundary.
public class ObjectEnabler : MonoBehaviour
{
    void Awake()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Chunk")
        {
            other.GetComponent<MeshRenderer>().enabled = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Chunk")
        {
            other.GetComponent<MeshRenderer>().enabled = false;
        }
    }
}
