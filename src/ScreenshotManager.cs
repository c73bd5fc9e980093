/*
 * Lets the player move, pinch-resize and tap an on-screen capture rectangle, then captures the
 * area it covers as a texture. Each frame, _Update reads touches through _DetectTouch and then
 * pushes the rectangle back inside world-space screen bounds computed once in _Initialize. One
 * finger held past the tap threshold on the rectangle drags it toward the finger, and a quick tap
 * that ends on it starts a capture. Two fingers switch to resizing, where the change in finger
 * distance between frames drives the scale. A capture hides the rectangle, calls the start
 * delegate, and passes the finished texture to the screenshot delegate.
 */
using PRIRORA.UI;

using System;

using TMPro;

using UnityEngine;

/**
 * Manages the on-screen capture rect used to take screenshots
 */
public class ScreenshotManager : Manager {

    /// <summary>
    /// Compared against m_tapTimer, which sums frame dt in seconds; a touch ending under 0.15 s
    /// counts as a tap, while one held at least that long may begin a drag.
    /// </summary>
    private const float TAP_TIME_THRESHOLD = 0.15f; // time between taps to register as a tap
    /// <summary>
    /// Used as a Lerp factor of 10 * dt; at dt 0.0167 the rectangle covers about 17% of the
    /// remaining gap each frame, and a dt above 0.1 reaches a factor of 1, so it lands on the
    /// finger.
    /// </summary>
    private const float RECT_MOVEMENT_SPEED = 10f;

    /// <summary>
    /// Scales the per-frame change in finger distance, e.g. fingers spreading 20 pixels in a frame
    /// at dt 0.0167 add about 20 * 5 * 0.0167 = 1.67 to each scale axis.
    /// </summary>
    private const float RESIZE_SPEED = 5f;

    /// <summary>
    /// Limits are multiples of BASE_SIZE.x: 256 * 0.75 = 192 and 256 * 1.5 = 384 in localScale
    /// units.
    /// </summary>
    public const float MIN_SCALE = 0.75f;
    public const float MAX_SCALE = 1.50f;

    public const float SCALE_TO_TEXTURE_WIDTH = 0.77f;

    public static ScreenshotManager Instance {
        get { return s_instance; }
    }
    /// <summary>
    /// Assigned in _Initialize before the parameter check, so Instance is set even when
    /// initialization returns early.
    /// </summary>
    private static ScreenshotManager s_instance = null;

    // used to manage clicks in the camera
    private PRIRORA.UI.UIElement m_capRect;
    private Transform m_capTrans;

    public static readonly Vector2 BASE_SIZE = new Vector2(256f, 256f);
    /// <summary>
    /// 256 * 0.77 = 197.12 on each axis, fixed regardless of the rectangle's current scale.
    /// </summary>
    public static Vector2 TextureSize {
        get { return BASE_SIZE * SCALE_TO_TEXTURE_WIDTH; }
    }

    public delegate void OnStartDeleg();
    private OnStartDeleg m_startDeleg;

    private UICamera.OnScreenShotDone m_ssDeleg;
    public void SetScreenshotDeleg(UICamera.OnScreenShotDone newDeleg) {
        m_ssDeleg = newDeleg;
    }
    public OnStartDeleg StartDelegate {
        set { m_startDeleg = value; }
    }

    /// <summary>
    /// m_prevVal holds the previous frame's finger distance in pixels and is only read while
    /// already RESIZING.
    /// </summary>
    private InputState m_currState = InputState.NONE;
    private float m_tapTimer;
    private float m_prevVal;
    private enum InputState { MOVING, RESIZING, NONE };

    /// <summary>
    /// Filled once in _Initialize, so it keeps the screen size from that moment.
    /// </summary>
    private Rect m_screenBounds = new Rect();

    // debug
    private TMPro.TextMeshPro[] m_debugText;
    private bool m_isDebug;

    // --------------------------------------------------

    protected override void _Initialize(params object[] param) {
        s_instance = this;

        // Exactly two parameters are expected, the done delegate and the Transform; any other
        // count leaves m_capTrans and m_capRect null, so _HasInitialized keeps returning false.
        if(param == null || param.Length != 2)
            return;

        // grab the 'done' delegate
        if(param[0] is UICamera.OnScreenShotDone)
            m_ssDeleg = (UICamera.OnScreenShotDone)param[0];

        // capture rect transform
        m_capTrans = (Transform)param[1];

        // Debug mode depends on the player name containing "debug"; it then requires a child
        // "debug" with four numbered children, each with a TextMeshPro.
        m_isDebug = ((string)DataManager.Instance.Get(DataManager.DataID.PlayerName)).Contains("debug");

        if(m_isDebug) {
            // debug text refs for human testing
            m_debugText = new TextMeshPro[5];
            m_debugText[0] = m_capTrans.FindChild("debug").GetComponent<TextMeshPro>();
            m_debugText[1] = m_capTrans.FindChild("debug/0").GetComponent<TextMeshPro>();
            m_debugText[2] = m_capTrans.FindChild("debug/1").GetComponent<TextMeshPro>();
            m_debugText[3] = m_capTrans.FindChild("debug/2").GetComponent<TextMeshPro>();
            m_debugText[4] = m_capTrans.FindChild("debug/3").GetComponent<TextMeshPro>();
        }

        // creates an element based on a transform's placement in the UI
        m_capRect = new UIElement(m_capTrans);

        // reset rect size
        m_capTrans.localScale = BASE_SIZE;

        // set screen bounds
        Vector3 screenMin = UILib.ScreenToWorldPos(Vector2.zero);
        // The bottom-left and top-right pixel corners converted to world space give the bounds
        // used for clamping.
        Vector3 screenMax = UILib.ScreenToWorldPos(Screen.width, Screen.height);

        m_screenBounds.xMin = screenMin.x;
        m_screenBounds.xMax = screenMax.x;
        m_screenBounds.yMin = screenMin.y;
        m_screenBounds.yMax = screenMax.y;
    }

    protected override bool _HasInitialized() {
        if(UtilityLib.CheckIfOneIsNull(
            m_capRect, m_capTrans
        ))return false;

        return true;
    }

    protected override void _Update(float dt) {
        _DetectTouch(dt);
        _LimitToScreenBounds();

        // debug - human testing
        if(m_isDebug && (int)Time.timeSinceLevelLoad % 2 == 0) {
            // The outer check passes only in even whole seconds since level load, so the text
            // refreshes for one second and then holds for the next.
            m_debugText[0].text = "center:"
                + "\n" + m_capRect.Center.ToString()
                + "\n" + Screen.width.ToString() + "," + Screen.height.ToString();
            m_debugText[1].text = "top: " + Mathf.RoundToInt(m_capRect.Top);
            m_debugText[2].text = "right: " + Mathf.RoundToInt(m_capRect.Right);
            m_debugText[3].text = "left: " + Mathf.RoundToInt(m_capRect.Left);
            m_debugText[4].text = "bottom: " +Mathf.RoundToInt(m_capRect.Bottom);
        }
    }

    // --------------------------------------------------

    // check for drag or zoom
    private void _DetectTouch(float dt) {

        // set state to none and freeze
        if(TapHandler.TouchCount < 1) {
            // Lifting every finger resets the tap timer and state, so the next touch is timed from
            // zero.
            m_tapTimer = 0;
            m_currState = InputState.NONE;

            return;
        }

        TapHandler.Touch mainTouch = TapHandler.GetTouch(0);

        /*  
            if main touch in rect and sub touch
            (since screen is small, won't do diagonal raycasts)
         */
        if(TapHandler.TouchCount == 1) {
            // Default covers every phase other than Ended, including Began, Moved and Stationary.
            switch(mainTouch.phase) {
                default:
                    // move the capture rect towards the touch
                    if(m_currState == InputState.MOVING) {
                        Vector3 touchPos = UILib.ScreenToWorldPos(mainTouch.position);
                        Vector3 pos = m_capTrans.position;
                        pos = Vector3.Lerp(pos, touchPos, RECT_MOVEMENT_SPEED * dt);
                        m_capTrans.position = pos;
                    }

                    else if(m_tapTimer >= TAP_TIME_THRESHOLD) {

                        // Returning here skips the timer increment, so a held touch outside the
                        // rectangle is rechecked each frame and starts a drag once it slides onto
                        // the rectangle.
                        if(!m_capRect.IsHit(UILib.ScreenToWorldPos(mainTouch.position)))
                            return; // don't move

                        m_currState = InputState.MOVING;
                    }
                    else
                        m_currState = InputState.NONE;

                    break;

                case TouchPhase.Ended:
                    // A long press that ends falls through to break; its timer only clears when
                    // all touches lift.
                    if(m_tapTimer < TAP_TIME_THRESHOLD) {
                        if(m_capRect.IsHit(UILib.ScreenToWorldPos(mainTouch.position)))
                            _OnScreenShotStart();

                        m_currState = InputState.NONE;
                        m_tapTimer = 0;
                        m_prevVal = 0;

                        return;
                    }
                    break;
            }

            // Counts single-touch time; frames that returned early above do not add to it.
            m_tapTimer += dt;
        }
        else if(TapHandler.TouchCount == 2) {
            TapHandler.Touch subTouch = TapHandler.GetTouch(1);

            float distance = Vector2.Distance(mainTouch.position, subTouch.position);
            
            // On the first two-finger frame the state is not yet RESIZING, so only the distance is
            // recorded, avoiding a jump from a stale m_prevVal.
            if(m_currState == InputState.RESIZING)
                _ResizeTransform((distance - m_prevVal) * RESIZE_SPEED * dt);

            m_prevVal = distance;
            m_currState = InputState.RESIZING;
            return;
        }
    }

    // don't let the transform go offscreen
    private void _LimitToScreenBounds() {

        if(m_capRect != null && m_capTrans != null) {
            Vector3 pos = m_capTrans.position;

            // Shifts by the overhang, e.g. Left at -5 with xMin 0 moves the rectangle 5 units
            // right; if both edges overhang, only the left or bottom one is corrected.
            if(m_capRect.Left < m_screenBounds.xMin)
                pos.x += Mathf.Abs(m_capRect.Left - m_screenBounds.xMin);
            else if(m_capRect.Right > m_screenBounds.xMax)
                pos.x -= Mathf.Abs(m_capRect.Right - m_screenBounds.xMax);

            if(m_capRect.Bottom < m_screenBounds.yMin)
                pos.y += Mathf.Abs(m_capRect.Bottom - m_screenBounds.yMin);
            else if(m_capRect.Top > m_screenBounds.yMax)
                pos.y -= Mathf.Abs(m_capRect.Top - m_screenBounds.yMax);

            m_capTrans.position = pos;
        }
    }

    // --------------------------------------------------

    private void _ResizeTransform(float sizeChange) {
        if(m_capTrans != null) {

            Vector3 oldScale = m_capTrans.localScale;
            // Adds the same amount to x, y and z, so the rectangle stays square while resizing.
            m_capTrans.localScale += Vector3.one * sizeChange;

            // clamp to size and locations

            // shrink
            if(sizeChange < 0) {
                // An overshoot is undone entirely rather than clamped, so shrinking can stop
                // slightly above 192.
                if(m_capTrans.localScale.x < BASE_SIZE.x * MIN_SCALE)
                    m_capTrans.localScale = oldScale;
            }
            // grow
            else if(sizeChange > 0) {
                // scale
                if(m_capTrans.localScale.x > BASE_SIZE.x * MAX_SCALE && sizeChange > 0)
                    m_capTrans.localScale = oldScale;

                // X
                else if(m_capRect.Left < m_screenBounds.xMin || m_capRect.Bottom < m_screenBounds.yMin)
                    m_capTrans.localScale = oldScale;

                // Y
                else if(m_capRect.Right > m_screenBounds.xMax || m_capRect.Top > m_screenBounds.yMax)
                    m_capTrans.localScale = oldScale;
            }

            // update element
            m_capRect.UpdateCollider();
        }
    }

    // --------------------------------------------------

    // capture screenshot
    private void _OnScreenShotStart() {

        // notify that the capture is starting
        if(m_startDeleg != null)
            m_startDeleg.Invoke();

        // Hidden so it does not appear in the capture; _OnScreenShotEnd shows it again.
        m_capTrans.gameObject.SetActive(false);

        // start the function execution to create the screenshot
        UILib.CreateScreenshot(m_capRect, _OnScreenShotEnd);
    }

    // tell the HUD manager that the screenshot was taken and it can do stuff
    private void _OnScreenShotEnd(Texture2D t) {

        // restore the 'paint' rect
        m_capTrans.gameObject.SetActive(true);

        // The texture is passed on only when a delegate was set through _Initialize or
        // SetScreenshotDeleg.
        if(m_ssDeleg != null)
            m_ssDeleg(t);
    }
}
