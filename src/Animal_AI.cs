/*
 * Wandering animal that alternates random-length walks with idle pauses and moves through a
 * CharacterController each frame. Update runs the walk and idle timers and the vertical velocity,
 * while a self-rescheduling CheckMove turns the animal when it stops making progress. Swimming
 * lasts only while EnterWater keeps being called, and an animal that falls below -150 is lifted
 * back above the terrain with its mesh hidden until it lands.
 */
using UnityEngine;

public class Animal_AI : Character_AI {
    public float moveSpeed = 1f;

    private bool bMove;
    private bool bSwim;
    private int currentDir;
    private float moveTime;
    private float coolDown;

    private Vector3 velocity;

    private CharacterController m_CharacterController;
    private Animator m_Animator;
    private Vector3 lastMovePos;
    private bool bMeshEnabled = true;

    private void Start()
    {
        // The first walk lasts a random 0.2 to 100 seconds.
        moveTime = Random.Range(0.2f, 100f);

        m_CharacterController = GetComponent<CharacterController>();
        m_Animator = GetComponent<Animator>();
    }

    private void Update()
    {
        // Falling past -150 moves the animal to 5 units above TelsaVel.Engine.highLimit with zero
        // velocity, and the mesh stays hidden until the controller reports grounded.
        if (transform.position.y < -150)
        {
            transform.position = new Vector3(transform.position.x, TelsaVel.Engine.highLimit + 5, transform.position.z);
            velocity = Vector3.zero;
            ShowMesh(false);

            return;
        }

        if (moveTime > 0)
        {
            moveTime -= Time.deltaTime;
            if (!bMove)
            {
                bMove = true;
                Invoke("CheckMove", 0.7f);

                lastMovePos = transform.position;

                // A start rotation set by InitStartRotation is used for the first walk only; every
                // later walk starts in a random quadrant.
                if (bStartRotationInitialized)
                {
                    bStartRotationInitialized = false;
                }
                else
                {
                    Rotate(Random.Range(0, 4));
                }
            }
        }
        else
        {
            if (bMove)
            {
                // While swimming the walk never ends because its timer is refilled, so idling only
                // happens on land.
                if (bSwim)
                {
                    moveTime = Random.Range(0.2f, 100f);
                }
                else
                {
                    bMove = false;
                    CancelInvoke("CheckMove");
                    coolDown = Random.Range(0, 20f);
                }
            }
            else
            {
                if (coolDown > 0)
                {
                    coolDown -= Time.deltaTime;
                }
                else
                {
                    moveTime = Random.Range(0.2f, 100f);
                }
            }
        }

        PlayMoveAnim(bMove);

        Vector3 vec = Vector3.zero;
        if (bMove)
        {
            vec = -transform.forward * moveSpeed;
        }
        vec.y = 0;

        if (bSwim)
        {
            // In water the vertical velocity rises by 11 per second up to 1.2, so the animal
            // floats upward; on land gravity accumulates instead.
            velocity.y += 11f * Time.deltaTime;
            if (velocity.y > 1.2f)
            {
                velocity.y = 1.2f;
            }
        }
        else
        {
            velocity += Physics.gravity * Time.deltaTime;
        }

        // Falling speed is capped at one gravity's worth, e.g. -9.81 when gravity is (0, -9.81,
        // 0).
        if (velocity.y < Physics.gravity.y)
        {
            velocity.y = Physics.gravity.y;
        }

        vec += velocity;
        vec *= Time.deltaTime;

        if (m_CharacterController != null)
        {
            m_CharacterController.Move(vec);
        }

        if (m_CharacterController.isGrounded)
        {
            velocity = Vector3.zero;
            if (!bMeshEnabled)
            {
                ShowMesh(true);
            }
        }
    }

    private void CheckMove()
    {
        if (bMove)
        {
            // Travel under 0.3 × moveSpeed since the last check counts as stuck; at moveSpeed 1 a
            // half-second walk should cover 0.5, so under 0.3 triggers a turn to a different
            // quadrant.
            if (Vector3.Distance(lastMovePos, transform.position) < 0.3f * moveSpeed)
            {
                int dir = 0;
                do
                {
                    dir = Random.Range(0, 4);
                }
                while (dir == currentDir);

                Rotate(dir);
            }
            lastMovePos = transform.position;
        }

        // Runs first 0.7 s after a walk starts, then every 0.5 s until the walk ends and cancels
        // it.
        CancelInvoke("CheckMove");
        Invoke("CheckMove", 0.5f);
    }

    private void ShowMesh(bool enable)
    {
        if (bMeshEnabled == enable)
            return;
        
        bMeshEnabled = enable;
        GetComponent<MeshRenderer>().enabled = enable;
    }

    private void Rotate(int dir)
    {
        if (dir < 0)
            return;

        // Int Random.Range excludes its maximum, so dir 0 gives yaw -45..44, dir 1 135..224, dir 2
        // 225..314 and dir 3 45..134; a dir above 3 changes no angle but is still stored.
        if (dir == 0)
        {
            transform.localEulerAngles = Vector3.up * Random.Range(-45, 45);        }
        else if (dir == 1)
        {
            transform.localEulerAngles = Vector3.up * Random.Range(135, 225);
        }
        else if (dir == 2)
        {
            transform.localEulerAngles = Vector3.up * Random.Range(225, 315);
        }
        else if (dir == 3)
        {
            transform.localEulerAngles = Vector3.up * Random.Range(45, 135);
        }

        currentDir = dir;
    }

    private void PlayMoveAnim(bool value)
    {
        if (m_Animator == null)
            return;

        m_Animator.SetBool("Idle", !value);
        m_Animator.SetBool("Walk", value);
    }

    public void EnterWater()
    {
        // Each call keeps swimming on for another 0.15 s.
        bSwim = true;

        CancelInvoke("EndSwim");
        Invoke("EndSwim", 0.15f);
    }

    private void EndSwim()
    {
        bSwim = false;
    }

    public override void InitStartRotation(int dir)
    {
        if (bStartRotationInitialized)
            return;

        base.InitStartRotation(dir);

        Rotate(dir);
    }
}
