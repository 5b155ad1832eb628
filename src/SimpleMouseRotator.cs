/*
 * Turns its object from drag input, either rotating it in place or orbiting it around
 * target_RotateAround. Update chooses the input: one tracked finger on devices, or when
 * Global.bEditorTest is set, left-button mouse drags with a visible cursor or raw Mouse X/Y axes
 * with a hidden one. When orbiting, yaw and pitch build up in xAngle and yAngle and are applied at
 * the end of Update. Without a target, the local Euler angles are changed directly.
 */
using UnityEngine;

public class SimpleMouseRotator : MonoBehaviour
{

    /// <summary>
    /// When this is set, the object orbits the target instead of turning in place, and only this
    /// mode honours Global.bInverseRotation.
    /// </summary>
    public Transform target_RotateAround;
    
    public enum RotationType
    {
        Horizontal,
        Vertical,
        VerticalNHorizondal
    }

    public RotationType rotationType;

	public float minimumY = -90F;
	public float maximumY = 90F;

	public float lSensitivityX = 15.0f;
	public float lSensitivityY = 15.0f;

    /// <summary>
    /// Set when a mouse press starts over UI, and it blocks rotation until the button is released.
    /// </summary>
    private bool bStopRotation;

	float rotationX = 0;

    /// <summary>
    /// The finger that drives rotation, or -1 when none is tracked; only one finger is followed at
    /// a time.
    /// </summary>
    int fingerID = -1;
    float sensitivityX;
    float sensitivityY;

    float xAngle = 0f;
    float yAngle = 0f;

    Vector2 touchPos;
    /// <summary>
    /// The pose captured in Awake. Orbit mode restores it every frame before applying the totals,
    /// so turns don't compound.
    /// </summary>
    Vector3 startLocalPosition;
    Quaternion startLocalRotation;


	// Use this for initialization
	void Awake()
	{
        // Copying the inspector values lets SetSensitivityX and SetSensitivityY change them at run
        // time.
        sensitivityX = lSensitivityX;
        sensitivityY = lSensitivityY;

        startLocalPosition = transform.localPosition;
        startLocalRotation = transform.localRotation;

	}

	void Update()
	{
        if (!Global.bEditorTest)
        {

            if (Input.touchCount > 0)
            {

                // A finger is adopted only in its Began phase and only if it did not start over
                // UI, so taps on buttons never turn the view.
                if (fingerID == -1)
                {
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

                if (fingerID >= 0)
                {
                    // The order of checks matters: GetTouch returns an empty Touch for a missing
                    // finger, so HasTouch runs first. A finger that is lost, ended or cancelled
                    // frees the slot.
                    if (!HasTouch(fingerID) || GetTouch(fingerID).phase == TouchPhase.Ended || GetTouch(fingerID).phase == TouchPhase.Canceled)
                    {
                        fingerID = -1;
                    }
                    else
                    {
                        if (GetTouch(fingerID).phase == TouchPhase.Moved)
                        {

                            if (rotationType == RotationType.Horizontal ||
                                rotationType == RotationType.VerticalNHorizondal)
                            {
                                float diff = 0f;

                                // Scaling by screen width means a full-width drag turns
                                // sensitivityX degrees. For example, with sensitivity 15, a
                                // 540-pixel drag on a 1080-wide screen adds 7.5 degrees.
                                diff = GetTouch(fingerID).position.x - touchPos.x;
                                if (target_RotateAround != null)
                                    xAngle += (diff / Screen.width) * sensitivityX;
                                else
                                {
                                    float newrotationY = transform.localEulerAngles.y + (diff / Screen.width) * sensitivityX;
                                    transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, newrotationY, 0);
                                }
                            }



                            if (rotationType == RotationType.Vertical ||
                                rotationType == RotationType.VerticalNHorizondal)
                            {
                                float diff = 0f;

                                diff = GetTouch(fingerID).position.y - touchPos.y;
                                if (target_RotateAround != null)
                                {
                                    float temp = ((Global.bInverseRotation)? - 1 :1) * (diff / Screen.height) * sensitivityY;

                                    // The step is trimmed so it lands exactly on the limit: with
                                    // yAngle 85, maximumY 90 and a step of 10, temp becomes 5.
                                    if (yAngle + temp < minimumY)
                                        temp = minimumY - yAngle;
                                    else if (yAngle + temp > maximumY)
                                        temp = maximumY - yAngle;

                                    yAngle += temp;
                                }
                                else
                                {
                                    // Without a target, pitch is kept in rotationX, clamped, and
                                    // written negated into the x angle, with roll forced to 0.
                                    rotationX += (diff / Screen.height) * sensitivityY;
                                    rotationX = Mathf.Clamp(rotationX, minimumY, maximumY);
                                    transform.localEulerAngles = new Vector3(-rotationX, transform.localEulerAngles.y, 0);
                                }
                            }

                            // The reference point moves only on Moved frames, so each frame
                            // applies just the new movement.
                            touchPos = GetTouch(fingerID).position;
                        }
                    }
                }
            }
        }
        else
        {

            if (Cursor.visible)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    touchPos = Input.mousePosition;
                    // This is checked only at press time, so a drag that begins on UI stays
                    // blocked even after the pointer leaves the UI.
                    bStopRotation = Global.IsPointerOverUIObject(Input.mousePosition);
                }
                else if (Input.GetMouseButtonUp(0))
                    bStopRotation = false;
                
                if (bStopRotation)
                    return;

                if (Input.GetMouseButton(0))
                {

                    if (rotationType == RotationType.Horizontal ||
                        rotationType == RotationType.VerticalNHorizondal)
                    {
                        float diff = 0f;

                        diff = Input.mousePosition.x - touchPos.x;
                        if (target_RotateAround != null)
                            xAngle += (diff / Screen.width) * sensitivityX;
                        else
                        {
                            float newrotationY = transform.localEulerAngles.y + (diff / Screen.width) * sensitivityX;
                            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, newrotationY, 0);
                        }
                    }



                    if (rotationType == RotationType.Vertical ||
                        rotationType == RotationType.VerticalNHorizondal)
                    {
                        float diff = 0f;

                        diff = Input.mousePosition.y - touchPos.y;
                        if (target_RotateAround != null)
                        {
                            float temp = ((Global.bInverseRotation) ? -1 : 1) * (diff / Screen.height) * sensitivityY;

                            if (yAngle + temp < minimumY)
                                temp = minimumY - yAngle;
                            else if (yAngle + temp > maximumY)
                                temp = maximumY - yAngle;
                                
                            yAngle += temp;
                        }
                        else
                        {
                            rotationX += (diff / Screen.height) * sensitivityY;
                            rotationX = Mathf.Clamp(rotationX, minimumY, maximumY);
                            transform.localEulerAngles = new Vector3(-rotationX, transform.localEulerAngles.y, 0);
                        }
                    }

                    touchPos = Input.mousePosition;
                }
            }
            else
            {
                if (rotationType == RotationType.Horizontal ||
                    rotationType == RotationType.VerticalNHorizondal)
                {
                    float diff = 0f;

                    // Axis values are already per-frame movement, so they are divided by a fixed
                    // 100 rather than the screen size, and no reference point is kept.
                    diff = Input.GetAxis("Mouse X");
                    if (target_RotateAround != null)
                        xAngle += (diff / 100f) * sensitivityX;
                    else
                    {
                        float newrotationY = transform.localEulerAngles.y + (diff / 100f) * sensitivityX;
                        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, newrotationY, 0);
                    }
                }



                if (rotationType == RotationType.Vertical ||
                    rotationType == RotationType.VerticalNHorizondal)
                {

                    float diff = 0f;

                    diff = Input.GetAxis("Mouse Y");
                    if (target_RotateAround != null)
                    {
                        float temp = ((Global.bInverseRotation) ? -1 : 1) * (diff / 100f) * sensitivityY;

                        if (yAngle + temp < minimumY)
                            temp = minimumY - yAngle;
                        else if (yAngle + temp > maximumY)
                            temp = maximumY - yAngle;
                            
                        yAngle += temp;
                    }
                    else
                    {
                        rotationX += (diff / 100f) * sensitivityY;
                        rotationX = Mathf.Clamp(rotationX, minimumY, maximumY);
                        transform.localEulerAngles = new Vector3(-rotationX, transform.localEulerAngles.y, 0);
                    }
                }
            }
        }

        // Rebuilding from the start pose makes the result depend only on the totals. Yaw turns
        // about world up through the target, then pitch turns about the object's right axis after
        // that yaw.
        if (target_RotateAround != null)
        {

            transform.localPosition = startLocalPosition;
            transform.localRotation = startLocalRotation;

            transform.RotateAround(target_RotateAround.position, Vector3.up, xAngle);
            transform.RotateAround(target_RotateAround.position, transform.right, yAngle);

        }
	}

    /// <summary>
    /// The new value takes effect on the next Update, and only when target_RotateAround is set.
    /// </summary>
    public void SetXAngle(float value)
    {
        xAngle = value;
    }

    public float GetXAngle()
    {
        return xAngle;
    }
    public void SetYAnlge(float value)
    {
        yAngle = value;
    }

    public void SetSensitivityX(float value)
    {
        sensitivityX = value;
    }

    public void SetSensitivityY(float value)
    {
        sensitivityY = value;
    }
    
    /// <summary>
    /// Looks the finger up by ID, because its index in Input.touches can change as other fingers
    /// come and go.
    /// </summary>
    private bool HasTouch(int fingerID)
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == fingerID)
                return true;
        }
        return false;
    }

    private Touch GetTouch(int fingerID)
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == fingerID)
                return Input.touches[i];
        }
        return new Touch();
    }
}
