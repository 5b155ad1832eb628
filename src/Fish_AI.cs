/*
 * Fish that swims horizontally along one of four axis headings with a yaw wobble read from
 * swimRotationCurve, and freezes while farther than stopDistance from the player. It falls under
 * full gravity until it first touches ground, then sinks slowly, and when its movement stalls deep
 * down it turns and rises toward TelsaVel.Engine.SeaLevel.
 */
using UnityEngine;

public class Fish_AI : Character_AI {
    public float moveSpeed = 1f;
    public float stopDistance = 20f;
    public AnimationCurve swimRotationCurve;

    private bool bFirstGround;
    private bool bMoveUp;
    private int currentDir;
    private float animTime;
    private float currentRotY;

    private CharacterController m_CharacterController;
    private Vector3 lastMovePos;

    private void Start()
    {
        m_CharacterController = GetComponent<CharacterController>();

        if (!bStartRotationInitialized)
        {
            Rotate(Random.Range(0, 4));
        }

        // The curve's first and last keys bound the looping wobble time.
        animTime = swimRotationCurve[0].time;
    }
    
    private void Update()
    {
        if (transform.position.y < -150)
        {
            Destroy(gameObject);
            return;
        }

        // Out of range the controller is disabled and Update returns early, so the fish neither
        // moves nor turns until the player comes back.
        if (Vector3.Distance(transform.position, Global.playerController.transform.position) > stopDistance)
        {
            if (m_CharacterController.enabled)
            {
                m_CharacterController.Move(Vector3.zero);
                m_CharacterController.enabled = false;
            }
            return;
        }
        else
        {
            if (!m_CharacterController.enabled)
            {
                m_CharacterController.enabled = true;
            }
        }

        animTime += Time.fixedDeltaTime;
        if (animTime > swimRotationCurve[swimRotationCurve.length - 1].time)
        {
            animTime = swimRotationCurve[0].time;
        }

        // Yaw is the base heading plus the curve value, so a curve from -20 to 20 sways a heading
        // of 90 between 70 and 110.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, currentRotY + swimRotationCurve.Evaluate(animTime), transform.eulerAngles.z);

        Vector3 vec = -transform.forward * moveSpeed;
        vec.y = 0;

        // Until the first grounded frame, full gravity per second is added, e.g. 9.81 units/s down
        // at default gravity.
        if (!bFirstGround)
        {
            bFirstGround = m_CharacterController.isGrounded;

            vec += Physics.gravity;
        }

        if (bMoveUp)
        {
            // Rising or sinking uses gravity times the fixed step, e.g. 9.81 × 0.02 ≈ 0.2 units/s,
            // much slower than the first fall.
            vec -= Physics.gravity * Time.fixedDeltaTime;
            if (transform.position.y > TelsaVel.Engine.SeaLevel)
            {
                bMoveUp = false;
            }
        }
        else
        {
            vec += Physics.gravity * Time.fixedDeltaTime;
        }

        vec *= Time.deltaTime;

        if (m_CharacterController != null)
        {
            m_CharacterController.Move(vec);
        }

        // An unchanged x or z since last frame counts as blocked: the fish turns to another
        // heading and, if more than 2 units below sea level, starts rising.
        if (lastMovePos.x == transform.position.x || lastMovePos.z == transform.position.z)
        {
            int dir = 0;
            do
            {
                dir = Random.Range(0, 4);
            }
            while (dir == currentDir);

            Rotate(dir);

            if (!bMoveUp)
            {
                if (transform.position.y < TelsaVel.Engine.SeaLevel - 2)
                {
                    bMoveUp = true;
                }
            }
        }
        lastMovePos = transform.position;
    }

    private void Rotate(int dir)
    {
        if (dir == 0)
        {
            currentRotY = 0f;
        }
        else if (dir == 1)
        {
            currentRotY = 180f;
        }
        else if (dir == 2)
        {
            currentRotY = 270f;
        }
        else if (dir == 3)
        {
            currentRotY = 90f;
        }

        currentDir = dir;
    }

    public override void InitStartRotation(int dir)
    {
        if (bStartRotationInitialized)
            return;

        base.InitStartRotation(dir);

        Rotate(dir);
    }
}
