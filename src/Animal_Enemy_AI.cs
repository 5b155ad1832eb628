/*
 * Hostile animal that walks toward the player, stops to play its attack animation inside
 * attackDistance, and dies into a coin after enough damage. Update switches between chase and
 * attack and applies the same gravity and swim physics as the wandering animal. Three
 * self-rescheduling invokes steer it: RotateToEnemy re-aims every 0.1 s, CheckMove turns it when
 * stuck, and CheckGround turns it when it stands on another enemy. A random turn suspends aiming
 * for 3 to 5.5 s.
 */
using UnityEngine;

public class Animal_Enemy_AI : Character_AI {
    public float moveSpeed = 1f;
    public float attackDistance = 40f;
    public GameObject pf_Coin;

    public float m_Damage = 5f;
    public float m_Health = 100;

    private bool bMove;
    private bool bSwim;
    private bool bAttack;
    private int currentDir;

    private Vector3 velocity;

    private CharacterController m_CharacterController;
    private Animator m_Animator;
    private Vector3 lastMovePos;
    private bool bMeshEnabled = true;

    private Transform m_Enemy;

    private void Start()
    {
        // The mesh starts hidden and appears on the first grounded frame, so the spawn drop is not
        // seen.
        ShowMesh(false);
        m_CharacterController = GetComponent<CharacterController>();
        m_Animator = GetComponent<Animator>();

        m_Enemy = Global.playerController.transform;

        // Speed is scaled once by a random 0.75 to 1.2 factor, so enemies from one prefab move at
        // different rates.
        moveSpeed *= Random.Range(0.75f, 1.2f);

        Invoke("CheckGround", 3);
    }

    private void Update()
    {
        if(Vector3.Distance(transform.position, m_Enemy.position) < attackDistance)
        {
            // Entering range halts walking and stuck checks; bAttack then keeps the movement block
            // below from restarting until the player leaves range.
            if (m_CharacterController.enabled && !bAttack)
            {
                PlayMoveAnim(false);
                m_CharacterController.Move(Vector3.zero);
                bAttack = true;
                bMove = false;
                CancelInvoke("CheckMove");

                m_Animator.SetBool("Attack", true);
            }
        }
        else
        {
            // Leaving range clears the attack here, and the movement block later in this same
            // Update restarts the chase that frame.
            if(bAttack)
            {
                bAttack = false;
                m_Animator.SetBool("Attack", false);
            }
        }

        if (transform.position.y < -150)
        {
            transform.position = new Vector3(transform.position.x, TelsaVel.Engine.highLimit + 5, transform.position.z);
            velocity = Vector3.zero;
            ShowMesh(false);

            return;
        }

        // Movement restarts whenever the enemy is neither walking nor attacking; a preset start
        // rotation is kept once, otherwise it faces the player at once.
        if (!bMove && !bAttack)
        {
            bMove = true;
            Invoke("CheckMove", 0.7f);

            lastMovePos = transform.position;

            if (bStartRotationInitialized)
            {
                bStartRotationInitialized = false;
            }
            else
            {
                RotateToEnemy();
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
        Debug.Log("CheckMove");

        if (bMove)
        {
            // Under 0.3 × moveSpeed of travel per half-second triggers a random turn, which also
            // pauses player tracking through Rotate.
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

        CancelInvoke("CheckMove");
        Invoke("CheckMove", 0.5f);
    }

    private void ShowMesh(bool enable)
    {
        if (bMeshEnabled == enable)
            return;

        bMeshEnabled = enable;
        transform.GetChild(0).gameObject.SetActive(enable);
    }

    private void CheckGround()
    {
        RaycastHit hit;
        // The ray skips the Ignore Raycast layer and reaches 5 units down; hitting an Enemy-layer
        // collider means this enemy stands on another one, so it turns away.
        int mask = ~(1 << LayerMask.NameToLayer("Ignore Raycast"));

        if (Physics.Raycast(transform.position, -transform.up, out hit, 5, mask))
        {
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Enemy"))
            {
                int dir = 0;
                do
                {
                    dir = Random.Range(0, 4);
                }
                while (dir == currentDir);

                Rotate(dir);
            }
        }

        Invoke("CheckGround", 1f);
    }

    private void Rotate(int dir)
    {
        if (dir < 0)
            return;

        if (dir == 0)
        {
            transform.localEulerAngles = Vector3.up * Random.Range(-45, 45);
        }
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

        // Replacing any pending re-aim with one 3 to 5.5 s later lets the random heading hold that
        // long before tracking resumes.
        CancelInvoke("RotateToEnemy");
        Invoke("RotateToEnemy", Random.Range(3f, 5.5f));
    }

    private void RotateToEnemy()
    {
        CancelInvoke("RotateToEnemy");

        // LookAt points +forward at the player, and adding 180 degrees of yaw turns -forward, the
        // walking direction, toward them while dropping pitch and roll.
        transform.LookAt(m_Enemy);
        transform.localEulerAngles = Vector3.up * (transform.localEulerAngles.y + 180f);

        // Re-aims every 0.1 s until a Rotate call cancels and delays it.
        Invoke("RotateToEnemy", 0.1f);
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
        bSwim = true;

        CancelInvoke("EndSwim");
        Invoke("EndSwim", 0.15f);
    }

    private void EndSwim()
    {
        bSwim = false;
    }

    public void AttackToPlayer()
    {
        if (m_Enemy == Global.playerController.transform)
        {
            // Damage lands up to 1.2 × attackDistance (48 at the default 40), so a player stepping
            // just out of range is still hit; the push follows the enemy's walking direction
            // tilted up by 0.5.
            if (Vector3.Distance(transform.position, m_Enemy.position) < attackDistance * 1.2f)
            {
                Global.playerController.TakeDamage(m_Damage, -transform.forward + Vector3.up * 0.5f);
            }
        }
    }

    public void TakeDamage(float damage)
    {
        // Hits after death are ignored, so Death and its coin happen once.
        if (IsDied())
            return;

        m_Health -= damage;
        m_Animator.SetInteger("HitIndex", Random.Range(0, 2));
        m_Animator.SetTrigger("TR_Hit");

        if (m_Health <= 0)
        {
            Death(true);
        }
    }

    private bool IsDied()
    {
        return m_Health <= 0;
    }

    private void Death(bool leaveCoin)
    {
        if (leaveCoin)
        {
            Instantiate(pf_Coin, transform.position, Quaternion.identity);
        }

        StopAllCoroutines();

        // The bonus level is told of each death before the object is destroyed.
        Global.bonusLevelController.EnemyDied();

        Destroy(gameObject);
    }

    public override void InitStartRotation(int dir)
    {
        if (bStartRotationInitialized)
            return;

        base.InitStartRotation(dir);

        // The given direction is not used: the enemy turns straight to the player and starts the
        // 0.1 s re-aim loop.
        RotateToEnemy();
    }
}
