/*
 * Base for the AI creatures, holding voxelID and whether a start rotation was assigned; negative
 * directions leave it unassigned.
 */
using UnityEngine;

/// <summary>
/// character ai entity base
/// </summary>

public class Character_AI : MonoBehaviour {

    [System.NonSerialized]
    public int voxelID;

    [System.NonSerialized]
    public bool bStartRotationInitialized;

    public virtual void InitStartRotation(int dir)
    {
        if (dir < 0)
            return;

        bStartRotationInitialized = true;
    }
}
