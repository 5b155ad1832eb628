/*
 * Drives a player character on a CharacterController. Each frame it turns touch or mouse presses
 * into block add/remove events, turns keyboard or virtual-joystick input into movement with
 * gravity, jumping, swimming, ladders and flying, and keeps the first- or third-person animations
 * in step. Update is the hub: it sets CurrentBlockEvent, whose setter plays the matching
 * animation, then builds desiredMove from input, speeds and the carried velocity field and moves
 * the controller once. Loading, started from Awake, keeps the controller disabled until the UI
 * exists and the saved pose is restored, and only then sets bLoaded. Public methods let other
 * components change jump, swim, ladder, pose, camera and health state, and
 * CompressData/DecompressData save and restore the pose as a short character string.
 */
using UnityEngine;
using System.Collections;
using TelsaVel;

/// <summary>
/// Awake fetches this CharacterController with GetComponent and moves it every frame, so the
/// attribute keeps that lookup from coming back empty.
/// </summary>
[RequireComponent (typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Flying also needs bLoaded, so setting this before Loading finishes has no effect on
    /// movement.
    /// </summary>
    [HideInInspector]
    public bool bCanFly;

	/// <summary>
	/// Forward input is multiplied by this when the vertical input axis dominates and is positive.
	/// </summary>
	public float forwardSpeed = 4.0F;
	/// <summary>
	/// Used instead of forwardSpeed when the dominant vertical input is negative.
	/// </summary>
	public float backwardSpeed = 1.0F;
	/// <summary>
	/// Used whenever the horizontal input magnitude is at least the vertical one, diagonals
	/// included.
	/// </summary>
	public float sidestepSpeed = 1.0F;
	/// <summary>
	/// A ground jump sets vertical velocity to this; swimming and flying climb at a third of it.
	/// </summary>
	public float jumpSpeed = 8.0F;
    /// <summary>
    /// Scales desiredMove's horizontal part into the take-off velocity, so air momentum is a
    /// fraction of walking speed.
    /// </summary>
    public float inAirMultiplier = 0.25f;
	/// <summary>
	/// Its value at Start becomes maxHealth, the denominator of the health bar ratio.
	/// </summary>
	public float m_Health = 100;
    public float m_Damage = 20;

    public Joystick moveTouchPad;   //only when using mobile input
    private CharacterController characterController;

    //////////
    //For first-person and third-person
    [System.Serializable]
    public class CustomPerson
    {
        /// <summary>
        /// Each CustomPerson bundles the objects for one view; SetCameraMode activates one set, and
        /// most animation and rotation calls pick a set by cameraMode.
        /// </summary>
        public GameObject camera;
        public GameObject character;
        public SkinnedMeshRenderer skinnedMesh;
        public Transform inventoryPoint;
        public Animator animator;
        public SimpleMouseRotator cameraRotator;
    }
    /// <summary>
    /// Update skips input and movement while this is anything but Stand; ChangeCondition is the
    /// only shown writer.
    /// </summary>
    [HideInInspector]
    public Condition currentCondition;

    /// <summary>
    /// Stand is the normal moving state; Lie and Sit freeze the player in a pose laid out by
    /// ChangeCondition.
    /// </summary>
    public enum Condition
    {
        Stand,
        Lie,
        Sit
    }

    /// <summary>
    /// SetCameraMode handles FirstPerson in one branch and every other value, None included, with
    /// the third-person setup.
    /// </summary>
    public enum CameraMode
    {
        None,
        FirstPerson,
        ThirdPerson
    }
    public CustomPerson firstPerson;
    public CustomPerson thirdPerson;
    public Material[] charMaterials;
    public CameraMode cameraMode;
    //
    //////////

    public TelsaVel.CameraEventsSender cameraEventsSender;
    public GameObject audioSrc_AddBlock;
    public GameObject ps_DeleteBlock, ps_WaterSplash;
    public GameObject m_BlockInventory;
    public Transform skyDome;
    
    private SimpleMouseRotator simpleRotator;
    private SoundController soundController;
    /// <summary>
    /// Momentum carried between frames: jumps, gravity and swimming write it, Update adds it to
    /// desiredMove and zeroes it on landing.
    /// </summary>
    private Vector3 velocity = new Vector3();
    /// <summary>
    /// Seconds a press must be held before a remove-block event; the range keeps eventDelay - 0.05
    /// passed to the fill indicator at 0.05 or more.
    /// </summary>
    [Range(0.1f, 1f)]
    public float eventDelay = 0.1f;
    /// <summary>
    /// canJump mirrors the jump key or button as held, not a one-shot press; bLoaded turns true at
    /// the end of Loading.
    /// </summary>
    private bool canJump, bLoaded;

    /// <summary>
    /// bStartSwim is true for 0.38 s after entering water, during which swim sinking applies even
    /// with jump held; bStartMove marks an ongoing third-person walk.
    /// </summary>
    private bool bSwim, bStartSwim, bStartMove;
    private bool bTouchMoved;
    /// <summary>
    /// Counts ladder volumes the player is in, so overlapping ladders keep climbing on until the
    /// last one is left.
    /// </summary>
    private int ladderCount;
    /// <summary>
    /// Range amount added to cameraEventsSender for third person and taken off again for first
    /// person.
    /// </summary>
    private int eventRange;
    private Vector2 touchPos;

    ////Standing Condition.///
    private Vector3 standPos, standRot;
    /// <summary>
    /// Captured by ChangeCondition on leaving Stand and written back on returning, so the pose can
    /// be undone exactly.
    /// </summary>
    private Vector3 standFPSCameraRot;
    private Vector3 standTPSCharacterRot, standTPSCameraPos, standTPSCameraRot;
    /// <summary>
    /// Body yaw the third-person rig turns relative to; it is updated when a walk starts and after
    /// loading.
    /// </summary>
    private Vector3 currentThirdPersonRotation;
    ///////////////

    private int m_CurrentBlockEvent;
    /// <summary>
    /// Assigning 0, 1 or 2 plays idle, add-block or remove-block on animator layer 1 of the active
    /// view; the setter runs on every assignment, even of an unchanged value, and other values only
    /// store the number.
    /// </summary>
    public int CurrentBlockEvent
    {
        get
        {
            return m_CurrentBlockEvent;
        }
        set
        {
            m_CurrentBlockEvent = value;
            //Play idle animation when on touch end
            if (m_CurrentBlockEvent == 0)
            {
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.Play("Idle", 1);
                }
                else
                {
                    firstPerson.animator.Play("FPS_Idle", 1);
                }
            }
            else if (m_CurrentBlockEvent == 1)
            {
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.Play("AddBlock", 1);
                }
                else
                {
                    firstPerson.animator.Play("AddBlock", 1);
                }
            }
            else if (m_CurrentBlockEvent == 2)
            {
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.Play("RemoveBlock", 1);
                }
                else
                {
                    firstPerson.animator.Play("RemoveBlock", 1);
                }
            }
        }
    }

    //Random Idle animation variables.
    private int fingerID = -1;
    /// <summary>
    /// Time of the press that started the current remove-block hold, compared against eventDelay.
    /// </summary>
    private float mouseDownTime;
    /// <summary>
    /// Reference time for the random idle timer; Start sets it 20 s ahead, so the first random idle
    /// can begin after 30 s.
    /// </summary>
    private float startIdleTime;
    /// <summary>
    /// Seconds of standing still before a random idle plays; PlayRandomIdleAnimations doubles it
    /// and PlayDefaultIdleAnimation sets it back to 10.
    /// </summary>
    private float randomIdleTime = 10;

    //State
    private float maxHealth;

    //GameObject
    private GameObject currentInventoryObject;

    //Mouse/Touch position
    private Vector3 mousePos;

    //Non-stand condition
    private Vector3 noneStandConditionPos;
    /// <summary>
    /// Pose arguments of the last non-stand ChangeCondition, kept so SetCameraMode can re-enter
    /// that pose after switching views.
    /// </summary>
    private Vector3 noneStandConditionRot;

    //////////
    //When awaking
    void Awake()
    {
        // Publishes this instance through the Global registry for other components.
        Global.playerController = this;
        characterController = GetComponent<CharacterController>();

        simpleRotator = GetComponent<SimpleMouseRotator>();
        soundController = GetComponent<SoundController>();

        // The coroutine's first step disables the controller at once, before any Update can move
        // the player.
        StartCoroutine(Loading());
    }

    //////////
    //When starting
    void Start()
    {
        // Must run before any damage, since TakeDamage divides current health by this value.
        maxHealth = m_Health;

        SetCameraMode(cameraMode);

        startIdleTime = Time.time + randomIdleTime * 2.0f;
    }

    /// <summary>
    /// Scans the current touches for one with the tracked finger id; a finger that has lifted off
    /// is gone from the list after its Ended frame.
    /// </summary>
    private bool HasTouch(int fingerID)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].fingerId == fingerID)
            {
                return true;
            }
        }

        return false;
    }
    private Touch GetTouch(int fingerID)
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (Input.touches[i].fingerId == fingerID)
            {
                return Input.touches[i];
            }
        }

        // When the finger is absent a default Touch is returned; callers test HasTouch first, so
        // this value is not acted on.
        return new Touch();
    }

    //////////
    //When updating
    void Update()
	{
        // Outside the engine's vertical limits by more than 5 units, the player is put back 5
        // above highLimit and momentum cleared, so a fall through the world restarts from above.
        if (transform.position.y < Engine.lowLimit - 5 || transform.position.y > Engine.highLimit + 5)
        {
            transform.position = new Vector3(transform.position.x, Engine.highLimit + 5, transform.position.z);
            velocity = Vector3.zero;
        }

        // The sky dome follows the player horizontally only, keeping its own height.
        skyDome.position = new Vector3(transform.position.x, skyDome.position.y, transform.position.z);

        // While lying or sitting, all input and movement is skipped; ChangeCondition has already
        // disabled the controller.
        if (currentCondition != Condition.Stand) //When player laying, sitting...
            return;

        //Mouse/Touch control
        if (!Global.bEditorTest) //Touch control
        {
            // Touches are handled in two modes chosen by the held item: a tap adds a block, while
            // holding the sword (id 156, as SetCurrentBlock shows) makes a long press remove one.
            if (Input.touchCount > 0)
            {
                //Add block//
                if (Inventory.HeldBlock != 156) //If not sword
                {
                    //Get initial touch's finger ID
                    if (fingerID == -1)
                    {
                        // Only the first new touch not over UI is tracked, so a finger on the
                        // joystick or a button does not trigger block events.
                        for (int i = 0; i < Input.touchCount; i++)
                        {
                            if (Input.touches[i].phase == TouchPhase.Began && !Global.IsPointerOverUIObject(Input.touches[i].position))
                            {
                                fingerID = Input.touches[i].fingerId;
                                touchPos = Input.touches[i].position;
                                break;
                            }
                        }
                    }

                    //Input for specific initial
                    if (fingerID >= 0)
                    {
                        if (HasTouch(fingerID))
                        {
                            // The add happens on release, and only if the finger ended within 5
                            // pixels of where it began: a drag of 3 pixels counts as a tap, one of
                            // 8 does not.
                            if (GetTouch(fingerID).phase == TouchPhase.Canceled || GetTouch(fingerID).phase == TouchPhase.Ended)
                            {
                                float distance = Vector2.Distance(touchPos, GetTouch(fingerID).position);
                                if (distance >= 0 && distance <= 5)
                                {
                                    // Going through 0 first plays idle, then assigning 1 restarts
                                    // AddBlock even if the last event was also 1.
                                    if (CurrentBlockEvent != 0)
                                        CurrentBlockEvent = 0;
                                    CurrentBlockEvent = 1;
                                }
                                // Clearing the id lets the next new touch be tracked.
                                fingerID = -1;
                            }
                        }
                    }
                }
                //Remove block//
                else
                {
                    //Get initial touch's finger ID
                    if (fingerID == -1)
                    {
                        for (int i = 0; i < Input.touchCount; i++)
                        {
                            if (Input.touches[i].phase == TouchPhase.Began && !Global.IsPointerOverUIObject(Input.touches[i].position))
                            {
                                fingerID = Input.touches[i].fingerId;
                                touchPos = Input.touches[i].position;
                                mouseDownTime = Time.time;
                                bTouchMoved = false;
                                // Starts the on-screen hold indicator with timings derived from
                                // eventDelay; with eventDelay 0.1 the arguments are 0.05 and 0.05.
                                Global.uiController.touchIndicator.StartFill(0.05f, eventDelay - 0.05f);
                                break;
                            }
                        }
                    }

                    //Input for specific initial
                    if (fingerID >= 0)
                    {
                        // A finger that lifted or was cancelled ends the hold: tracking stops, the
                        // indicator stops and a running remove event returns to idle.
                        if (!HasTouch(fingerID) || GetTouch(fingerID).phase == TouchPhase.Canceled || GetTouch(fingerID).phase == TouchPhase.Ended)
                        {
                            fingerID = -1;
                            bTouchMoved = false;

                            Global.uiController.touchIndicator.StopFilling();

                            if (m_CurrentBlockEvent != 0)
                                CurrentBlockEvent = 0;
                        }
                        else
                        {
                            // A stationary finger that has not strayed fires remove once
                            // eventDelay has passed; the event-0 check keeps it from re-firing
                            // every frame of the hold.
                            if (GetTouch(fingerID).phase == TouchPhase.Stationary && !bTouchMoved)
                            {
                                if (Time.time - mouseDownTime >= eventDelay)
                                {
                                    if (m_CurrentBlockEvent == 0)
                                        CurrentBlockEvent = 2;
                                }
                            }
                            else if (GetTouch(fingerID).phase == TouchPhase.Moved)
                            {
                                // Moving more than 15 pixels from the start cancels this hold for
                                // good, since bTouchMoved stays true until the finger lifts.
                                if (Vector2.Distance(touchPos, GetTouch(fingerID).position) > 15.0f)
                                {
                                    bTouchMoved = true;
                                    Global.uiController.touchIndicator.StopFilling();
                                }
                            }
                        }
                    }
                }
            }
        }
        else //Mouse control
        {
            //Add block
            if (Inventory.HeldBlock != 156) //If not sword
            {
                // The press position is stored only when it is not over UI, and release is judged
                // against it with the same 5-pixel tap rule as touch.
                if (Input.GetMouseButtonDown(0))
                {
                    if (!Global.IsPointerOverUIObject(Input.mousePosition))
                    {
                        mousePos = Input.mousePosition;
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    if (!Global.IsPointerOverUIObject(Input.mousePosition))
                    {
                        // A press that began over UI leaves mousePos from an earlier press, so the
                        // tap test is made against that older point.
                        float distance = Vector3.Distance(mousePos, Input.mousePosition);
                        if (distance >= 0 && distance <= 5)
                        {
                            if (CurrentBlockEvent != 0)
                                CurrentBlockEvent = 0;
                            CurrentBlockEvent = 1;
                        }
                    }
                }
            }
            //Remove block
            else
            {
                // The fill indicator starts on every press, even over UI, while the hold start is
                // recorded only off UI.
                if (Input.GetMouseButtonDown(0))
                {
                    if (!Global.IsPointerOverUIObject(Input.mousePosition))
                    {
                        mousePos = Input.mousePosition;
                        mouseDownTime = Time.time;
                    }
                    Global.uiController.touchIndicator.StartFill(0.05f, eventDelay - 0.05f);
                }
                else if (Input.GetMouseButton(0))
                {
                    // Holding within 5 pixels of the press point for eventDelay seconds fires
                    // remove once.
                    float distance = Vector3.Distance(mousePos, Input.mousePosition);
                    if (distance >= 0 && distance <= 5)
                    {
                        if (Time.time - mouseDownTime >= eventDelay)
                        {
                            if (m_CurrentBlockEvent == 0)
                                CurrentBlockEvent = 2;
                        }
                    }
                    else
                    {
                        // Zeroing mousePos makes the rest of this press measure from the screen
                        // origin, so leaving the press point cancels the hold.
                        mousePos = Vector3.zero;
                        Global.uiController.touchIndicator.StopFilling();
                    }
                }
                else
                {
                    // With the button up, any remove event returns to idle and the indicator
                    // stops.
                    if (m_CurrentBlockEvent != 0)
                        CurrentBlockEvent = 0;

                    Global.uiController.touchIndicator.StopFilling();
                }
            }
        }
        //Mouse/Touch control

        //Only when flying
        bool bFly = bCanFly && bLoaded;

        //When player controlling
		Vector2 m_Input = Vector2.zero;

        //Random Idle Animation when time passed.
        if (!bFly && !bSwim && cameraMode == CameraMode.ThirdPerson)
        {
            // Only while standing still on the ground with no block event does a random idle
            // start; any action or airborne state resets to the default idle and restarts the
            // timer.
            if (Time.time - startIdleTime > randomIdleTime)
            {
                if (CurrentBlockEvent != 0 || bStartMove || (!characterController.isGrounded && !bStartMove))
                {
                    PlayDefaultIdleAnimation();
                }
                else if (CurrentBlockEvent == 0)
                {
                    // An Idle_ID other than 0 means a random idle or the walk state is already
                    // set, so none is stacked on top.
                    if (thirdPerson.animator.GetInteger("Idle_ID") == 0)
                        PlayRandomIdleAnimations();
                }
            }
        }

        //When computer controlling
        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
        {
            m_Input.y = 1.0f;
        }
        else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
		{
			m_Input.y = -1.0f;
		}

        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
        {
            m_Input.x = 1.0f;
        }
        else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
        {
            m_Input.x = -1.0f;
        }

        // Diagonal keys are scaled so their length stays near 1: (1, 1) becomes (0.7, 0.7), length
        // about 0.99.
        if (m_Input.x != 0 && m_Input.y != 0)
        {
            m_Input *= 0.7f;
        }
        
        // Jump only records whether Space is held; the jump itself happens in the grounded block
        // below.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Jump(true);
        }
        else if (Input.GetKeyUp(KeyCode.Space))
        {
            Jump(false);
        }

        //When touch control
        if (moveTouchPad.virtualAxes != Vector2.zero)
		{
			// Any non-zero joystick value replaces the keyboard input entirely.
			m_Input = moveTouchPad.virtualAxes;
		}

        //Third-person view
        if (cameraMode == CameraMode.ThirdPerson)
        {
            //If any input appearing
            if (m_Input != Vector2.zero)
            {
                // When a third-person walk starts, the body yaw is set to the stored rotation plus
                // the orbit camera's local yaw, so forward becomes where the camera looks.
                if (!bStartMove)
                {
                    Vector3 rot = transform.eulerAngles;
                    rot.y = currentThirdPersonRotation.y + thirdPerson.camera.transform.localEulerAngles.y;
                    transform.eulerAngles = rot;

                    currentThirdPersonRotation = transform.eulerAngles;
                    // The camera's X angle is set to 0 after its yaw is folded into the body.
                    thirdPerson.cameraRotator.SetXAngle(0);

                    bStartMove = true;
                    PlayMoveAnim(true);
                }

                //Turn player
                float angle = Vector2.Angle(new Vector2(0, 1), m_Input);

                // The model turns by the angle between straight ahead and the input; Vector2.Angle
                // gives 0 to 180, so the sign comes from x: input (-1, 0) gives -90, (1, 0) gives
                // 90.
                Vector3 rotation = thirdPerson.character.transform.localEulerAngles;

                if (m_Input.x < 0) //If move left
                    rotation.y = -angle;
                else
                    rotation.y = angle;

                thirdPerson.character.transform.localEulerAngles = rotation;
            }
            else
            {
                // Releasing input ends the walk and goes back to the default idle.
                if (bStartMove)
                {
                    bStartMove = false;
                    PlayMoveAnim(false);
                }
            }
        }

        Vector3 desiredMove;
        //Rotate the input vector into camera space
        if (ladderCount > 0)
        {
            // On a ladder, forward input also climbs: (0, 1) becomes (0, 0.5, 1), about (0, 0.45,
            // 0.89) after normalizing, so backward input climbs down.
            desiredMove = transform.TransformDirection(new Vector3(m_Input.x, m_Input.y / 2, m_Input.y));
        }
        else if (bFly)
        {
            // First-person flight follows the camera's full direction, so looking up while
            // pressing forward rises.
            if (cameraMode == CameraMode.FirstPerson)
            {
                desiredMove = firstPerson.camera.transform.TransformDirection(new Vector3(m_Input.x, 0, m_Input.y));
            }
            else
            {
                // Third-person flight takes only the vertical part of the camera's forward
                // direction and adds it to the body-relative move, so any key press rises or sinks
                // with the camera pitch.
                Vector3 cameraMovement = thirdPerson.camera.transform.TransformDirection(new Vector3(0, 0, Mathf.Abs(m_Input.x) + m_Input.y));
                cameraMovement.x = 0;
                cameraMovement.z = 0;
                desiredMove = transform.TransformDirection(new Vector3(m_Input.x, 0, m_Input.y)) + cameraMovement;
            }            
        }
        else
        {
            // Walking is kept horizontal; vertical motion comes only from velocity and gravity.
            desiredMove = transform.TransformDirection(new Vector3(m_Input.x, 0, m_Input.y));
            desiredMove.y = 0;
        }
		// Normalizing removes input magnitude here; the speed lines below put it back from
		// absInput.
		desiredMove.Normalize();

        Vector2 absInput = new Vector2(Mathf.Abs(m_Input.x), Mathf.Abs(m_Input.y));
        // Speed follows the dominant axis: input (0.5, 0.9) uses forwardSpeed times 0.9, while
        // (0.7, 0.7) is a tie and uses sidestepSpeed times 0.7.
        if (absInput.y > absInput.x)
        {
            if (m_Input.y > 0)
            {
                desiredMove *= forwardSpeed * absInput.y;
            }
            else
            {
                desiredMove *= backwardSpeed * absInput.y;
            }
        }
        else
        {
            desiredMove *= sidestepSpeed * absInput.x;
        }

        // Once the entry phase is over, holding jump in water rises at a third of jumpSpeed and
        // otherwise vertical velocity is cleared, leaving only the reduced sinking below.
        if (!bStartSwim && bSwim)
        {
            if (canJump)
            {
                velocity.y = jumpSpeed / 3;
            }
            else
            {
                velocity.y = 0;
            }
        }

        // Flying works the same way: jump held climbs at a third of jumpSpeed, otherwise the
        // height holds.
        if (bFly)
        {
            if (canJump)
            {
                velocity.y = jumpSpeed / 3;
            }
            else
            {
                velocity.y = 0;
            }
        }

        //When on ground
        if (characterController.isGrounded)
        {
            // A ground jump happens only when not flying or swimming and jump is held, so holding
            // Space hops again on each landing.
            bool bJump = false;
            if (!bFly && !bSwim)
            {
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.SetBool("Falling", false);
                }

                if (canJump)
                {
                    bJump = true;
                    PlayDefaultIdleAnimation();
                }
                else if (cameraMode == CameraMode.ThirdPerson)
                {
                    // Any Idle_ID other than -1 ends the walk flag, while -1 (set by PlayMoveAnim)
                    // keeps it.
                    if (thirdPerson.animator.GetInteger("Idle_ID") != -1)
                    {
                        bStartMove = false;
                    }
                }
            }

            //Jump
            if (bJump)
            {
                // Take-off starts from the controller's current velocity with jumpSpeed
                // vertically, then replaces x and z by desiredMove scaled by inAirMultiplier.
                velocity = characterController.velocity;
                velocity.y = jumpSpeed;

                if (velocity.x > desiredMove.x * inAirMultiplier)
                {
                    velocity.x = desiredMove.x * inAirMultiplier;
                }
                else if (velocity.x < desiredMove.x * inAirMultiplier)
                {
                    velocity.x = desiredMove.x * inAirMultiplier;
                }

                if (velocity.z > desiredMove.z * inAirMultiplier)
                {
                    velocity.z = desiredMove.z * inAirMultiplier;
                }
                else if (velocity.z < desiredMove.z * inAirMultiplier)
                {
                    velocity.z = desiredMove.z * inAirMultiplier;
                }

                // The controller's sound and, in third person, the jump trigger and falling flag
                // accompany every take-off.
                soundController.PlaySound();
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.SetTrigger("Jump");
                    thirdPerson.animator.SetBool("Falling", true);
                }
            }
        }
        else
        {
            // Gravity builds velocity.y only in free fall, and stops adding once it is at -15 or
            // lower.
            if (ladderCount == 0 && !bFly && !bSwim) //If not on ladder
            {
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.SetBool("Falling", true);
                }
                if (velocity.y > -15)
                {
                    velocity.y += Physics.gravity.y * Time.deltaTime;
                }
            }
        }

        //Add speed
        desiredMove += velocity;

        // A constant gravity push is added on top of velocity; in water it is a tenth and applies
        // only while sinking is allowed.
        if (!bFly)
        {
            if (bSwim)
            {
                if (!canJump || bStartSwim)
                {
                    // The swim push is added only while desiredMove.y is above gravity's y, so it
                    // stops growing at that value.
                    if (desiredMove.y > Physics.gravity.y)
                    {
                        desiredMove += Physics.gravity / 10;
                    }
                }
            }
            else
            {
                // On land off ladders the full gravity push is added each frame, also on the
                // ground, which keeps pressing the controller down.
                if (ladderCount == 0)
                {
                    desiredMove += Physics.gravity;
                }
            }
        }

        // Values below -11 are set to -9: with gravity -9.81 and velocity.y -5 the sum -14.81
        // becomes -9, while standing at -9.81 stays as is.
        if (desiredMove.y < -11)
            desiredMove.y = -9;

        //Only do this Time.deltaTime once
        //Max it useful for framerate depedency
        desiredMove *= Time.deltaTime;

        //Move the controller
        if (characterController != null && characterController.enabled)
        {
            // Every part of desiredMove is a per-second rate until the deltaTime scaling above, so
            // this is the frame's one displacement.
            characterController.Move(desiredMove);
        }

        //Reset velocity to 0
        if (characterController.isGrounded)
        {
            // Landing clears all momentum, so no horizontal drift continues on the ground.
            velocity = Vector3.zero;
        }
        else
        {
            // In the air, horizontal momentum loses a deltaTime fraction each frame: at 60 fps
            // 1/60 of it per frame.
            velocity.x -= velocity.x * Time.deltaTime;
            velocity.z -= velocity.z * Time.deltaTime;
        }

        if (bSwim)
        {
            // Schedules DisableSwim 0.3 s ahead every frame while swimming; each Swim call cancels
            // those pending, so swimming lasts while Swim keeps being called.
            Invoke("DisableSwim", 0.3f);
        }
	}
    //When updating

    //Play random idle animation after a while
    private void PlayRandomIdleAnimations()
    {
        // Random idles exist only for the third-person animator.
        if (cameraMode != CameraMode.ThirdPerson)
            return;

        int index = 0;
        if (Random.Range(0.0f, 1.0f) < 0.8f)
        {
            // Integer Random.Range excludes its upper bound: 80% pick 1 to 4, 20% pick 5 or 6.
            index = Random.Range(1, 5);
        }
        else
        {
            index = Random.Range(5, 7);
        }

        thirdPerson.animator.SetInteger("Idle_ID", index);
        // Ids 3 to 6 return to the default idle after 1.5 s and ids 1 and 2 after 9 s.
        if (index > 2)
        {
            Invoke("PlayDefaultIdleAnimation", 1.5f);
        }
        else
        {
            Invoke("PlayDefaultIdleAnimation", 9.0f);
        }

        // Doubling takes effect only until PlayDefaultIdleAnimation sets the value back to 10.
        randomIdleTime *= 2;
    }

    private void PlayDefaultIdleAnimation()
    {
        if (cameraMode != CameraMode.ThirdPerson)
            return;

        // Cancelling the pending return keeps a scheduled call from cutting into a later random
        // idle.
        CancelInvoke("PlayDefaultIdleAnimation");
        thirdPerson.animator.SetInteger("Idle_ID", 0);

        // Restarts the idle timer, so the next random idle needs a further 10 s of stillness.
        startIdleTime = Time.time;
        randomIdleTime = 10;
    }

    private void PlayMoveAnim(bool value)
    {
        // Returns without effect when the third-person animator is absent or disabled.
        if (thirdPerson.animator == null)
            return;
        if (!thirdPerson.animator.enabled)
            return;

        if (value)
        {
            // Idle_ID -1 marks the walk state, which Update's grounded check reads to keep
            // bStartMove true.
            thirdPerson.animator.SetInteger("Idle_ID", -1);
            thirdPerson.animator.SetTrigger("Walk");
        }
        else
        {
            PlayDefaultIdleAnimation();
        }
    }

    public void SetCurrentBlock(int id)
    {
        //Hide the currently held object
        if (currentInventoryObject != null)
            currentInventoryObject.SetActive(false);

        // With -1 the old object is hidden and nothing else is shown.
        if (id == -1) //No block selected
            return;

        // Id 156 uses the sword object; other ids pick a character or block child depending on
        // whether the engine's voxel prefab for that id has VoxelCharacterEvents, e.g. id 12 maps
        // to Blocks/Block_12 or Characters/Char_12.
        if (id == 156)
        {
            //Sword
            currentInventoryObject = m_BlockInventory.transform.FindChild("Sword_156").gameObject;
        }
        else
        {
            //Template
            if (Engine.GetVoxelGameObject((ushort)id).GetComponent<VoxelCharacterEvents>() != null)
            {
                //Characters
                currentInventoryObject = m_BlockInventory.transform.FindChild("Characters").FindChild("Char_" + id.ToString()).gameObject;
            }
            else
            {
                //Blocks
                currentInventoryObject = m_BlockInventory.transform.FindChild("Blocks").FindChild("Block_" + id.ToString()).gameObject;
            }
        }

        // The chosen child is activated as the visible held item.
        if (currentInventoryObject != null)
            currentInventoryObject.SetActive(true);
    }

    private void DisableSwim()
    {
        // Swim(false) is called while bSwim is still true, so it does not splash again.
        Swim(false);
        ShowCameraEffect(false);

        // Leaving water with jump held adds upward velocity, 0.7 times the gravity magnitude.
        if (canJump)
        {
            velocity.y -= Physics.gravity.y * 0.7f; //fake slow falling when swimming at the surface.
        }
    }

    IEnumerator Loading()
    {
        // Collision and collider events stay off until the saved pose is placed and the world has
        // loaded.
        characterController.enabled = false;
        GetComponent<ColliderEventsSender>().enabled = false;

        // Waits until the UI controller has registered itself in Global before touching the
        // loading screen.
        while (Global.uiController == null)
        {
            yield return new WaitForFixedUpdate();
        }

        Global.uiController.loadingScreen.SetActive(true);
        // Saved player data is loaded in every mode except Bonus.
        if (Global.loadType != Global.LoadType.Bonus)
        {
            Global.uiController.loadingScreen.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = Global.uiController.m_NormalLoadingText;

            yield return new WaitForSeconds(0.5f);

            // Runs while the controller is disabled, so setting the position is not undone by
            // collision.
            LoadPlayerData();
        }
        else
        {
            Global.uiController.loadingScreen.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = Global.uiController.m_SurvivalLoadingText;
        }

        yield return new WaitForSeconds(2.0f);

        // Collision returns 2 s after the pose is restored.
        characterController.enabled = true;
        GetComponent<ColliderEventsSender>().enabled = true;

        Global.cloudController.Initialize();

        // The loading screen stays for a random 2.3 to 4.5 s more after clouds start.
        yield return new WaitForSeconds(Random.Range(2.3f, 4.5f));

        Global.uiController.loadingScreen.SetActive(false);
        // A newly created world is written to disk once loading ends.
        if (Global.loadType == Global.LoadType.New)
        {
            Engine.SaveWorldInstant();
        }

        // Bonus mode starts spawning; other modes load character data.
        if (Global.loadType == Global.LoadType.Bonus)
        {
            Global.bonusLevelController.StartSpawning();
        }
        else
        {
            Global.characterData.LoadData();
        }

        // Gates flying movement in Update; bFly stays false until this point.
        bLoaded = true;
    }

    //Public///////////////////////////////////////////////////////////////////

    public void Jump(bool bValue)
    {
        // Holds the current state of the jump input; Update reads it every frame for ground jumps,
        // swimming and flying.
        canJump = bValue;
    }

    /// <summary>
    /// Lifts the player straight up over 15 fixed-update steps by force times deltaTime each, with
    /// collision off, then clears momentum so the rise does not carry into the next fall.
    /// </summary>
    public IEnumerator JumpOver(float force)
    {
        characterController.enabled = false;

        Vector3 vec = Vector3.zero;
        for (int i = 0; i < 15; i++)
        {
            vec.y = force * Time.deltaTime;
            transform.position += vec;

            yield return new WaitForFixedUpdate();
        }

        characterController.enabled = true;

        velocity = Vector3.zero;
    }

    /// <summary>
    /// Calls with true and false are meant to pair up as ladder volumes are entered and left; the
    /// count is kept from going below 0.
    /// </summary>
    public void MoveToLadder(bool move)
    {
        if (move)
            ladderCount++;
        else
            ladderCount--;

        if (ladderCount < 0)
            ladderCount = 0;
    }

    /// <summary>
    /// All three rotators get the same value, computed from simpleRotator's lSensitivityX and
    /// lSensitivityY times coe, so first and third person match the player rotator.
    /// </summary>
    public void MultiplySensitivity(float coe)
    {
        simpleRotator.SetSensitivityX(simpleRotator.lSensitivityX * coe);
        simpleRotator.SetSensitivityY(simpleRotator.lSensitivityY * coe);

        firstPerson.cameraRotator.SetSensitivityX(simpleRotator.lSensitivityX * coe);
        firstPerson.cameraRotator.SetSensitivityY(simpleRotator.lSensitivityY * coe);

        thirdPerson.cameraRotator.SetSensitivityX(simpleRotator.lSensitivityX * coe);
        thirdPerson.cameraRotator.SetSensitivityY(simpleRotator.lSensitivityY * coe);
    }

    public void SetCameraMode(CameraMode camMode)
    {
        // Asking for the current mode returns without touching cameras or inventory.
        if (cameraMode == camMode)
            return;

        // The pose is stood up before switching and re-entered afterwards, so the offsets and
        // animations for the new view are applied.
        Condition cond = currentCondition;
        if (currentCondition != Condition.Stand)
        {
            ChangeCondition(Condition.Stand, Vector3.zero, Vector3.zero);
        }

        cameraMode = camMode;
        if (cameraMode == CameraMode.FirstPerson)
        {
            // Takes back the range third person added; before any third-person switch eventRange
            // is 0, so nothing changes.
            cameraEventsSender.Range -= eventRange;

            firstPerson.camera.SetActive(true);

            thirdPerson.camera.SetActive(false);
            thirdPerson.character.SetActive(false);
            
            simpleRotator.enabled = true;

            firstPerson.animator.Play("FPS_Idle", 1);

            // The first-person camera's pitch is reset to level, keeping yaw and roll.
            firstPerson.camera.transform.eulerAngles = new Vector3(0, firstPerson.camera.transform.eulerAngles.y, firstPerson.camera.transform.eulerAngles.z);

            // The held-item root is reparented to the active view's hand point and reset to zero
            // offset, zero rotation and unit scale.
            m_BlockInventory.transform.parent = firstPerson.inventoryPoint;
            m_BlockInventory.transform.localPosition = Vector3.zero;
            m_BlockInventory.transform.localEulerAngles = Vector3.zero;
            m_BlockInventory.transform.localScale = Vector3.one;
        }
        else
        {
            // A range of R becomes R + 3 in third person and returns to R on the way back.
            eventRange = 3;
            cameraEventsSender.Range += eventRange;

            firstPerson.camera.SetActive(false);

            thirdPerson.camera.SetActive(true);
            thirdPerson.character.SetActive(true);
            
            simpleRotator.enabled = false;

            thirdPerson.animator.Play("Idle", 1);

            if (thirdPerson.character != null)
            {
                m_BlockInventory.transform.parent = thirdPerson.inventoryPoint;
                m_BlockInventory.transform.localPosition = Vector3.zero;
                m_BlockInventory.transform.localEulerAngles = Vector3.zero;
                m_BlockInventory.transform.localScale = Vector3.one;
            }
        }

        // Re-enters the saved lie or sit pose with the arguments stored by the earlier
        // ChangeCondition.
        if (cond != Condition.Stand)
        {
            ChangeCondition(cond, noneStandConditionPos, noneStandConditionRot);
        }
    }

    /// <summary>
    /// index is 1-based: index 1 uses charMaterials[0], applied to both views' meshes.
    /// </summary>
    public void SetThirdPersonCharacter(int index)
    {
        firstPerson.skinnedMesh.material = charMaterials[index - 1];
        thirdPerson.skinnedMesh.material = charMaterials[index - 1];
    }

    /// <summary>
    /// On entry into water it spawns one splash, clears momentum and starts the 0.38 s entry phase.
    /// </summary>
    public void Swim(bool value)
    {
        if (!bSwim) //Only splash onetime
        {
            Instantiate(ps_WaterSplash, transform.position, ps_WaterSplash.transform.rotation);

            velocity = Vector3.zero;
            bStartSwim = true;

            CancelInvoke("ResetStartSwim");
            // Cancelling first means only the latest entry's timer clears bStartSwim.
            Invoke("ResetStartSwim", 0.38f);
        }

        // Cancelling the pending DisableSwim calls keeps swimming on while this is called
        // repeatedly.
        bSwim = value;
        CancelInvoke("DisableSwim");
    }

    public void ShowCameraEffect(bool enable)
    {
        // Skips SetActive when the water overlay is already in the requested state.
        if (Global.uiController.waterEffect.activeSelf == enable)
            return;
        Global.uiController.waterEffect.SetActive(enable);
    }

    private void ResetStartSwim()
    {
        bStartSwim = false;
    }

    /// <summary>
    /// On Stand the saved standing transforms are written back and collision is re-enabled; on Lie
    /// or Sit the standing transforms are saved first, collision is disabled and the player is
    /// placed at pos and rot with per-view offsets.
    /// </summary>
    public void ChangeCondition(Condition cond, Vector3 pos, Vector3 rot)
    {
        currentCondition = cond;
        if (currentCondition == Condition.Stand)
        {
            // standPos and the others hold what was captured when the player last left Stand.
            transform.position = standPos;
            transform.localEulerAngles = standRot;

            firstPerson.camera.transform.localEulerAngles = standFPSCameraRot;

            thirdPerson.character.transform.localEulerAngles = standTPSCharacterRot;
            thirdPerson.camera.transform.position = standTPSCameraPos;
            thirdPerson.camera.transform.localEulerAngles = standTPSCameraRot;

            //Collider on
            characterController.enabled = true;
            GetComponent<ColliderEventsSender>().enabled = true;

            if (cameraMode == CameraMode.ThirdPerson)
            {
                thirdPerson.animator.Play("Idle");
            }
        }
        else
        {
            // Kept so SetCameraMode can lay the same pose out again for the other view.
            noneStandConditionPos = pos;
            noneStandConditionRot = rot;

            // Saving happens before the player is moved, so the pre-pose position and rotations
            // are what Stand restores.
            standPos = transform.position;
            standRot = transform.localEulerAngles;


            standFPSCameraRot = firstPerson.camera.transform.localEulerAngles;

            standTPSCharacterRot = thirdPerson.character.transform.localEulerAngles;
            standTPSCameraPos = thirdPerson.camera.transform.position;
            standTPSCameraRot = thirdPerson.camera.transform.localEulerAngles;

            //Collider off
            characterController.enabled = false;
            GetComponent<ColliderEventsSender>().enabled = false;

            // First person only lifts the camera body: 0.5 units when lying, 0.2 when sitting,
            // using rot as given.
            if (cameraMode == CameraMode.FirstPerson)
            {
                if (currentCondition == Condition.Lie)
                {
                    pos.y += 0.5f;
                }
                else if (currentCondition == Condition.Sit)
                {
                    pos.y += 0.2f;
                }

                transform.position = pos;
                transform.localEulerAngles = rot;
            }
            else
            {
                if (currentCondition == Condition.Lie)
                {
                    // Third-person lying lifts 0.75 units, keeps only the yaw of rot and slides
                    // 0.7 units along the resulting forward.
                    pos.y += 0.75f;
                    transform.position = pos;

                    rot.x = 0;
                    rot.z = 0;
                    transform.localEulerAngles = rot;
                    // Moving after the rotation is set makes the slide follow the new facing.
                    transform.position += transform.forward * 0.7f;

                    thirdPerson.character.transform.localEulerAngles = Vector3.zero;
                    thirdPerson.animator.Play("Lying");
                }
                else if (currentCondition == Condition.Sit)
                {
                    pos.y += 0.7f;
                    transform.position = pos;
                    transform.localEulerAngles = rot;
                    
                    thirdPerson.character.transform.localEulerAngles = Vector3.zero;
                    thirdPerson.animator.Play("Sitting");
                }
            }
        }
    }

    /// <summary>
    /// Creates the world folder when missing, then writes the string from CompressData to
    /// PlayerData.pix inside it.
    /// </summary>
    public void SavePlayerData()
    {
        if (!System.IO.Directory.Exists(Engine.WorldPath))
        {
            System.IO.Directory.CreateDirectory(Engine.WorldPath);
        }
        Global.WriteFile(Engine.WorldPath + "PlayerData.pix", CompressData());

        Debug.Log("Player Saved");
    }

    /// <summary>
    /// Writes six pairs of characters: a sign flag (1 if the value is above 0, else 0) and the
    /// truncated magnitude, for position x, y, z in tenths and rotation x, y, z in whole degrees.
    /// </summary>
    public string CompressData()
    {
        System.IO.StringWriter writer = new System.IO.StringWriter();

        int temp = 0;
        if (transform.position.x > 0)
            temp = 1;
        writer.Write((char)temp);
        // Position x -12.34 writes 0 then 123, which DecompressData reads back as -12.3.
        writer.Write((char)(int)Mathf.Abs(transform.position.x * 10));

        temp = 0;
        if (transform.position.y > 0)
            temp = 1;
        writer.Write((char)temp);
        writer.Write((char)(int)Mathf.Abs(transform.position.y * 10));

        temp = 0;
        if (transform.position.z > 0)
            temp = 1;
        writer.Write((char)temp);
        writer.Write((char)(int)Mathf.Abs(transform.position.z * 10));

        //When lying down in first-person view, save the standing rotation instead.
        Vector3 rot = transform.localEulerAngles;
        if (currentCondition == Condition.Lie && cameraMode == CameraMode.FirstPerson)
        {
            rot = standRot;
        }

        temp = 0;
        if (rot.x > 0)
            temp = 1;
        writer.Write((char)temp);
        // Euler angles come as 0 to 360, so a rotation y of 275.8 writes 1 then 275.
        writer.Write((char)(int)Mathf.Abs(rot.x));

        temp = 0;
        if (rot.y > 0)
            temp = 1;
        writer.Write((char)temp);
        writer.Write((char)(int)Mathf.Abs(rot.y));

        temp = 0;
        if (rot.z > 0)
            temp = 1;
        writer.Write((char)temp);
        writer.Write((char)(int)Mathf.Abs(rot.z));

        // The result is taken before the writer is disposed.
        string result = writer.ToString();

        writer.Flush();
        writer.Dispose();

        return result;
    }

    /// <summary>
    /// Without a save file the current transform is kept, so the scene's start pose is used.
    /// </summary>
    private void LoadPlayerData()
    {
        Vector3 pos = transform.position, rot = transform.localEulerAngles;
        if (System.IO.File.Exists(Engine.WorldPath + "PlayerData.pix"))
        {
            DecompressData(Global.ReadFile(Engine.WorldPath + "PlayerData.pix"), out pos, out rot);
        }
        transform.position = pos;
        transform.localEulerAngles = rot;

        // Gives the third-person walk code the loaded yaw to turn relative to.
        currentThirdPersonRotation = transform.eulerAngles;
    }

    /// <summary>
    /// Reads the six sign-and-magnitude pairs in the order CompressData wrote them; a 0 flag
    /// negates the value and positions are divided by 10, e.g. flag 0 with 123 gives -12.3.
    /// </summary>
    public void DecompressData(string data, out Vector3 pos, out Vector3 rot)
    {
        System.IO.StringReader reader = new System.IO.StringReader(data);
        int temp = 0;

        // StringReader.Read returns each character's code, which is how the magnitude written as a
        // char is recovered.
        temp = reader.Read();
        if (temp == 0)
            pos.x = -reader.Read() / 10.0f;
        else
            pos.x = reader.Read() / 10.0f;
        temp = reader.Read();
        if (temp == 0)
            pos.y = -reader.Read() / 10.0f;
        else
            pos.y = reader.Read() / 10.0f;
        temp = reader.Read();
        if (temp == 0)
            pos.z = -reader.Read() / 10.0f;
        else
            pos.z = reader.Read() / 10.0f;

        temp = reader.Read();
        if (temp == 0)
            rot.x = -reader.Read();
        else
            rot.x = reader.Read();
        temp = reader.Read();
        if (temp == 0)
            rot.y = -reader.Read();
        else
            rot.y = reader.Read();
        temp = reader.Read();
        if (temp == 0)
            rot.z = -reader.Read();
        else
            rot.z = reader.Read();

        reader.Dispose();
    }

    public void TakeDamage(float damage, Vector3 dir)
    {
        // Once health is 0, further damage causes no change and no effects.
        if (IsDied())
            return;

        // Health is clamped at 0, and reaching it shows the bonus level result.
        m_Health -= damage;
        if (m_Health <= 0)
        {
            m_Health = 0;
            Global.uiController.ShowBonusLevelResult(false, 0.0f);
        }

        //Calculate angle
        float sign = Mathf.Sign(Vector3.Cross(transform.forward, dir).y);
        // The angle from forward to dir is 0 to 180, and a positive cross y maps it to 360 minus
        // that: dir equal to transform.right gives cross y 1 and so 270, and -right gives 90.
        float angle = Vector3.Angle(transform.forward, dir);
        if (sign > 0)
            angle = 360.0f - angle;
        Global.uiController.ShowDamageEffect(angle);
        // The bar gets a 0 to 1 ratio: 60 health of 100 gives 0.6.
        Global.uiController.SetHealthBar(m_Health / maxHealth);
    }

    /// <summary>
    /// Pushes the player along dir for 15 fixed steps with collision off: with dir of length 1,
    /// force 10 and fixedDeltaTime 0.02 that is 3 units, then momentum is cleared.
    /// </summary>
    private IEnumerator IEHit(Vector3 dir, float force)
    {
        characterController.enabled = false;

        for (int i = 0; i < 15; i++)
        {
            transform.position += dir * force * Time.fixedDeltaTime;

            yield return new WaitForFixedUpdate();
        }

        characterController.enabled = true;
        velocity = Vector3.zero;
    }

    /// <summary>
    /// Health at or below 0 counts as dead.
    /// </summary>
    private bool IsDied()
    {
        return m_Health <= 0.0f;
    }
}
