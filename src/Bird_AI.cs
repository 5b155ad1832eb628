/*
 * Flying bird that climbs from a standstill to a random cruising height, then flies level with a
 * sine-wave bob, moving along -forward through a CharacterController. Its heading is re-randomized
 * every 20 to 40 s by a self-rescheduling ChangeDirection, or at once when a move is blocked.
 * JumpOver is a coroutine that lifts the bird directly while Update's movement is paused.
 */
using UnityEngine;
using System.Collections;

public class Bird_AI : Character_AI {
    public enum MoveState{
        Idle,
        FlyUp,
        FreeFly
    }
    public float flyingSpeed = 1f;
    public Vector2 heightRange = new Vector2(55f, 80f);

    private bool bJumpOver;
    private float tempSpeed;
    private float currentHeight;

    private Animator m_Animator;
    private Vector3 movePos;
    private Vector3 lastMovePos;
    private MoveState moveState;
    private CharacterController m_CharacterController;

    private void Start()
    {
        m_Animator = GetComponent<Animator>();
        m_CharacterController = GetComponent<CharacterController>();

        moveState = MoveState.FlyUp;
        m_Animator.Play("Fly");

        if (!bStartRotationInitialized)
        {
            transform.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);
        }

        // Cruising height is drawn from heightRange, 55 to 80 by default.
        currentHeight = Random.Range(heightRange.x, heightRange.y);

        Invoke("ChangeDirection", Random.Range(20f, 40f));
    }

    private void Update()
    {
        if (bJumpOver)
            return;

        Vector3 vec = Vector3.zero;

        if (moveState == MoveState.FlyUp)
        {
            // Climbing speed ramps up by 1 per second from zero to flyingSpeed, with vertical
            // speed half the forward speed; at flyingSpeed 1 full speed takes a second.
            vec = -transform.forward * tempSpeed;
            vec.y += tempSpeed / 2;

            if (tempSpeed < flyingSpeed)
            {
                tempSpeed += Time.deltaTime;
            }

            // Crossing the chosen height switches to free flight for good.
            if (transform.position.y > currentHeight)
            {
                moveState = MoveState.FreeFly;
                currentHeight = transform.position.y;
            }
        }
        else if (moveState == MoveState.FreeFly)
        {
            vec = -transform.forward * flyingSpeed;
            // Vertical speed swings between -1 and 1 with a period of 2π/0.8, about 7.9 s.
            vec.y +=  Mathf.Sin(Time.time * 0.8f);
        }

        if (moveState != MoveState.Idle)
        {
            lastMovePos = transform.position;

            vec *= Time.deltaTime;
            if(m_CharacterController != null)
            {
                m_CharacterController.Move(vec);
            }

            // No movement after a nonzero Move means the bird is blocked, so it picks a new heading
            // at once.
            if (lastMovePos == transform.position && vec != Vector3.zero)
            {
                ChangeDirection();
            }

            lastMovePos = transform.position;
        }
    }

    private void ChangeDirection()
    {
        CancelInvoke("ChangeDirection");

        if (moveState != MoveState.Idle)
        {
            transform.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);
        }

        Invoke("ChangeDirection", Random.Range(20f, 40f));
    }

    public override void InitStartRotation(int dir)
    {
        if (bStartRotationInitialized)
            return;

        base.InitStartRotation(dir);

        // The same four quadrants as the walking animals, with narrower back and side ranges of
        // 150..219 and 240..309 degrees.
        if (dir == 0)
        {
            transform.localEulerAngles = new Vector3(0, Random.Range(-45, 45), 0);
        }
        else if (dir == 1)
        {
            transform.localEulerAngles = new Vector3(0, Random.Range(150, 220), 0);
        }
        else if (dir == 2)
        {
            transform.localEulerAngles = new Vector3(0, Random.Range(240, 310), 0);
        }
        else if (dir == 3)
        {
            transform.localEulerAngles = new Vector3(0, Random.Range(45, 135), 0);
        }
    }

    public IEnumerator JumpOver(float force)
    {
        bJumpOver = true;

        Vector3 vec = Vector3.zero;
        // Moves transform.position directly for 10 physics steps, each rising force ×
        // Time.deltaTime; e.g. force 10 at a 0.02 step gives 0.2 per step, 2 units in total.
        for(int i = 0; i < 10; i++)
        {
            vec.y = force * Time.deltaTime;
            transform.position += vec;
            yield return new WaitForFixedUpdate();
        }

        bJumpOver = false;
    }
}
