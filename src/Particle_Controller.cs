/*
 * Optionally destroys its object m_LifeTime seconds after it starts; otherwise the object stays.
 */
using UnityEngine;

public class Particle_Controller : MonoBehaviour
{
    public bool destoryAfterEndPlay = false;
    public float m_LifeTime = 5;

	// Use this for initialization
	void Start () 
    {
        if (destoryAfterEndPlay)
        {
              Destroy(this.gameObject, m_LifeTime);

        }
	}
}
