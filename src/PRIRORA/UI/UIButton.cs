/*
 * Wraps a transform as a touch button: its owner reports touch events through the Notify methods
 * and advances it each frame with Update. NotifyButtonDownIsHovering is the hub. It tracks whether
 * the touch is on the button, fires the hover callbacks, and applies the hover look that
 * SetAnimation configured: a colour change, a sprite or SVG swap, or a popup scale. Update
 * finishes the timed work, calling the hover-on delegate after DelegTimeout seconds and lerping
 * the scale. SetAnimation must run before hovering for any look to apply, since it finds the
 * renderer and records the resting colour, sprite or scale that hover-off restores.
 */
using UnityEngine;

namespace PRIRORA.UI
{
    /// <summary>
    /// Simple interactive Button class
    /// </summary>
    public class UIButton : UIElement
    {
        public enum ButtonTypes
        {
            TOGGLE,
            TRANSITION_OUT_APP,
            NONE
        }
        /// <summary>
        /// Signature shared by the success and hover callbacks: no arguments and no result.
        /// </summary>
        public delegate void ButtonDelegate();
        /// <summary>
        /// Hover look that SetAnimation sets up; NONE leaves the renderer and the scale untouched
        /// when hover changes.
        /// </summary>
        public enum HoverAnimTypes
        {
            COLOR_CHANGE,
            SPRITE_SWAP,
            POPUP_SCALE,
            NONE
        }
        /// <summary>
        /// Renderer that SetAnimation found on the transform; a SpriteRenderer wins over an
        /// SVGRenderer when both exist.
        /// </summary>
        public enum RendererTypes
        {
            SPRITE,
            SVG,
            NONE
        }

        /// <summary>
        /// Direction of the popup-scale lerp that Update is running; NONE means no scale animation
        /// is active.
        /// </summary>
        protected enum AnimState
        {
            SCALE_UP,
            SCALE_DOWN,
            NONE,
        }
        const float DEFAULT_PERC_COLOR_CHANGE = 0.65f;
        const float DEFAULT_PERC_SCALE_CHANGE = 1.1f;
        const float DEFAULT_ANIMATION_DURATION = 0.1f;
        /// <summary>
        /// Hover factors: alpha is multiplied by PERC_COLOR_CHANGE, so a default alpha of 1 becomes
        /// 0.65. The popup target is the rest scale times PERC_SCALE_CHANGE, so 1 becomes 1.1. Each
        /// scale lerp lasts ANIMATION_DURATION seconds.
        /// </summary>
        protected float PERC_COLOR_CHANGE = DEFAULT_PERC_COLOR_CHANGE;
        protected float PERC_SCALE_CHANGE = DEFAULT_PERC_SCALE_CHANGE;
        protected float ANIMATION_DURATION = DEFAULT_ANIMATION_DURATION;

        /// <summary>
        /// Seconds the touch must stay on the button before the hover-on delegate fires. Zero fires
        /// it at once on hover, and Update then never fires it.
        /// </summary>
        protected float DELEG_CALL_TIMEOUT;

        protected UIButton.HoverAnimTypes m_hoverAnimType = UIButton.HoverAnimTypes.NONE;
        protected UIButton.RendererTypes m_rendType = UIButton.RendererTypes.NONE;

        protected SVGImporter.SVGAsset m_defaultVG;
        protected SVGImporter.SVGAsset m_pressedVG;

        protected SVGImporter.SVGRenderer m_svgRenderer;

        protected Sprite m_defaultSprite;
        protected Sprite m_pressedSprite;
        protected SpriteRenderer m_renderer;

        /// <summary>
        /// Optional replacement colour for hover; only indices 0 to 2 are read, as red, green and
        /// blue, so it needs at least three entries.
        /// </summary>
        protected float[] m_newColor;
        /// <summary>
        /// Resting colour and alpha, captured by SetAnimation for COLOR_CHANGE and written back on
        /// hover-off.
        /// </summary>
        protected Color m_defaultColor = Color.white;
        protected float m_defaultAlpha;

        /// <summary>
        /// Rest scale captured by SetAnimation, and the scale at the moment the latest popup lerp
        /// started, so a reversal mid-animation continues from wherever the scale is.
        /// </summary>
        protected Vector3 m_defaultScale = Vector3.one;
        protected Vector3 m_currentScale = Vector3.one;

        /// <summary>
        /// m_animTimer counts seconds into the current scale lerp. m_delegTimer counts seconds of
        /// hovering toward DELEG_CALL_TIMEOUT and is reset only when hovering begins.
        /// </summary>
        protected float m_animTimer;
        protected float m_delegTimer;

        /// <summary>
        /// Whether the touch currently lies on the button; NotifyButtonDownIsHovering uses it to
        /// ignore repeated reports of the same state.
        /// </summary>
        protected bool m_isTouchOnButton;

        protected UIButton.AnimState m_animScale = AnimState.NONE;

        protected UIButton.ButtonTypes m_currentType = UIButton.ButtonTypes.NONE;
        public ButtonTypes CurrentType
        {
            get
            {
                return m_currentType;
            }
            set
            {
                m_currentType = value;
            }
        }

        protected bool m_isEnabled = true;

        protected UIButton.ButtonDelegate m_successDelegate;
        protected UIButton.ButtonDelegate m_hoverOnDelegate;
        protected UIButton.ButtonDelegate m_hoverOffDelegate;

        /// <summary>
        /// Set once the hover-off delegate has run, so later hover-off reports skip the hook and
        /// the delegate until the next hover or button down. It stays false if no hover-off
        /// delegate is assigned.
        /// </summary>
        protected bool m_hasCalledHoverOff;

        public ButtonDelegate HoverOverDeleg
        {
            set
            {
                m_hoverOnDelegate = value;
            }
        }
        public ButtonDelegate HoverOffDeleg
        {
            set
            {
                m_hoverOffDelegate = value;
            }
        }
        public bool IsEnabled
        {
            get
            {
                return m_isEnabled;
            }
            set
            {
                m_isEnabled = value;
            }
        }
        public bool IsTouchOnButton
        {
            get
            {
                return m_isTouchOnButton;
            }
        }
        public float DelegTimeout
        {
            get
            {
                return DELEG_CALL_TIMEOUT;
            }
            set
            {
                DELEG_CALL_TIMEOUT = value;
            }
        }


        /// <summary>
        /// Creates a button with no type; successDeleg runs on each NotifyButtonPressSuccess and
        /// may be null.
        /// </summary>
        public UIButton(Transform trans, UIButton.ButtonDelegate successDeleg)
            : base(trans)
        {
            _Initialize(ButtonTypes.NONE, successDeleg);
        }
        public UIButton(Transform trans, UIButton.ButtonTypes buttonType, UIButton.ButtonDelegate successDeleg)
            : base(trans)
        {
            _Initialize(buttonType, successDeleg);
        }

        private void _Initialize(UIButton.ButtonTypes buttonType, UIButton.ButtonDelegate successDeleg)
        {
            m_currentType = buttonType;
            m_successDelegate = successDeleg;
            m_isEnabled = true;
        }

        /// <summary>
        /// Forces the pressed look on whichever renderers are present and runs the hover-on
        /// delegate, without touching m_isTouchOnButton or the timers.
        /// </summary>
        public void SetPressedSprite()
        {
            if (m_renderer != null)
            {
                m_renderer.sprite = m_pressedSprite;
            }
            if(m_svgRenderer != null)
            {
                m_svgRenderer.vectorGraphics = m_pressedVG;
            }
            if(m_hoverOnDelegate != null)
            {
                m_hoverOnDelegate();
            }
        }

        /// <summary>
        /// Restores the default look and runs the hover-off delegate. A non-null def replaces the
        /// stored default SVG for this and every later restore, so hover-off shows it too.
        /// </summary>
        public void SetUnpressedSprite(SVGImporter.SVGAsset def = null)
        {
            if(m_renderer != null)
            {
                m_renderer.sprite = m_defaultSprite;
            }
            if(def != null)
            {
                m_defaultVG = def;
            }
            if (m_svgRenderer != null)
            {
                m_svgRenderer.vectorGraphics = m_defaultVG;
            }
            if (m_hoverOffDelegate != null)
            {
                m_hoverOffDelegate();
            }
        }

        /// <summary>
        /// Shows s without changing m_defaultVG, so the next hover-off or SetUnpressedSprite puts
        /// the stored default back.
        /// </summary>
        public void ChangeSVG(SVGImporter.SVGAsset s)
        {
            if (m_svgRenderer != null)
            {
                m_svgRenderer.vectorGraphics = s;
            }
        }

        /// <summary>
        /// Call this after the renderer shows its resting look, because each mode records the
        /// current colour, sprite, SVG or scale as the state to restore. Does nothing when
        /// construction left no transform.
        /// </summary>
        public void SetAnimation(UIButton.HoverAnimTypes animType, Sprite pressedSprite = null, SVGImporter.SVGAsset btn_unpressed = null, float[] newColor = null)
        {
            if(m_transform == null)
            {
                return;
            }
            // The SVG renderer is looked up only when there is no SpriteRenderer. If neither
            // exists, m_rendType keeps its earlier value and the colour and swap modes change
            // nothing.
            m_renderer = m_transform.GetComponent<SpriteRenderer>();
            if(m_renderer != null)
            {
                m_rendType = RendererTypes.SPRITE;
            }
            else
            {
                m_svgRenderer = m_transform.GetComponent<SVGImporter.SVGRenderer>();
                if(m_svgRenderer != null)
                {
                    m_rendType = RendererTypes.SVG;
                }
            }
            switch(animType)
            {
                case HoverAnimTypes.COLOR_CHANGE:
                    if (m_rendType == RendererTypes.SPRITE && m_renderer != null)
                    {
                        m_defaultAlpha = m_renderer.color.a;
                        m_defaultColor = m_renderer.color;
                    }
                    else if (m_rendType == RendererTypes.SVG && m_svgRenderer != null)
                    {
                        m_defaultAlpha = m_svgRenderer.color.a;
                        m_defaultColor = m_svgRenderer.color;
                    }
                    // Without newColor, any earlier replacement colour stays in effect.
                    if(newColor != null)
                    {
                        m_newColor = newColor;
                    }
                    break;
                case HoverAnimTypes.SPRITE_SWAP:
                    if(m_rendType == RendererTypes.SPRITE)
                    {
                        m_pressedSprite = pressedSprite;
                        if(m_renderer != null)
                        {
                            m_defaultSprite = m_renderer.sprite;
                        }
                        
                    }
                    else if(m_rendType == RendererTypes.SVG)
                    {
                        // For SVG, the btn_unpressed argument is stored as the asset shown while
                        // pressed.
                        m_pressedVG = btn_unpressed;
                        if(m_svgRenderer != null)
                        {
                            m_defaultVG = m_svgRenderer.vectorGraphics;
                        }
                    }
                    break;
                case HoverAnimTypes.POPUP_SCALE:
                    // Resets any running popup so the captured scale is the rest size that both
                    // lerps return to.
                    m_defaultScale = m_transform.localScale;
                    m_currentScale = m_defaultScale;
                    m_animTimer = 0f;
                    m_animScale = AnimState.NONE;
                    break;
            }
            // Recorded last, so even a mode whose renderer was missing is kept and checked on each
            // hover change.
            m_hoverAnimType = animType;
        }

        public void NotifyButtonDown()
        {
            // Clearing the flag first gets past the same-state guard in
            // NotifyButtonDownIsHovering. A new touch therefore always replays the hover-over
            // hook, the delegate or timer reset, and the hover look before _OnButtonDown runs,
            // even if the previous touch never ended.
            m_isTouchOnButton = false;
            NotifyButtonDownIsHovering(true);
            _OnButtonDown();

            //Reset this flag, since we know the player has touched the screen again
            m_hasCalledHoverOff = false;
        }
        /// <summary>
        /// isPressed true means the touch entered or stays on the button; false means it left.
        /// Nothing happens when it matches the current state.
        /// </summary>
        public void NotifyButtonDownIsHovering(bool isPressed)
        {
            if(m_isTouchOnButton == isPressed)
            {
                return;
            }
            m_isTouchOnButton = isPressed;
            if (isPressed)
            {
                m_hasCalledHoverOff = false;
                _OnButtonHoverOver();
                // With a timeout the delegate is deferred: restarting the timer lets Update fire
                // it once after DELEG_CALL_TIMEOUT seconds of continuous hover.
                if(DELEG_CALL_TIMEOUT == 0f)
                {
                    if (m_hoverOnDelegate != null)
                    {
                        m_hoverOnDelegate();
                    }
                }
                else
                {
                    m_delegTimer = 0f;
                }

                
            }
            else if(!m_hasCalledHoverOff)
            {
                // Leaving the button runs the hook and the delegate only once per touch, while the
                // visual reset below still runs on every change.
                _OnButtonHoverOff();
                if (m_hoverOffDelegate != null)
                {
                    m_hoverOffDelegate();
                    m_hasCalledHoverOff = true;
                }
            }

            // The look follows isPressed for the mode chosen in SetAnimation, and the hover-off
            // branch restores the values recorded there.
            switch (m_hoverAnimType)
            {
                case HoverAnimTypes.COLOR_CHANGE:
                    if (m_rendType == RendererTypes.SPRITE && m_renderer != null)
                    {
                        Color col = m_renderer.color;
                        if (isPressed)
                        {
                            // Example: a default alpha of 0.8 gives 0.52 while hovering. With
                            // m_newColor set, the whole colour is replaced, and since it is built
                            // from three components it has alpha 1.
                            col.a = m_defaultAlpha * PERC_COLOR_CHANGE;
                            if (m_newColor != null)
                            {
                                col = new Color(m_newColor[0], m_newColor[1], m_newColor[2]);
                            }
                        }
                        else
                        {
                            // The recorded default colour is written back whole, alpha included.
                            col.a = m_defaultAlpha;
                            col = m_defaultColor;
                        }
                        m_renderer.color = col;
                    }
                    else if (m_rendType == RendererTypes.SVG && m_svgRenderer != null)
                    {
                        Color col = m_svgRenderer.color;
                        if (isPressed)
                        {
                            col.a = m_defaultAlpha * PERC_COLOR_CHANGE;
                            if (m_newColor != null)
                            {
                                col = new Color(m_newColor[0], m_newColor[1], m_newColor[2]);
                            }
                        }
                        else
                        {
                            col.a = m_defaultAlpha;
                            col = m_defaultColor;
                        }
                        m_svgRenderer.color = col;
                        m_svgRenderer.color = col;
                    }
                    break;
                case HoverAnimTypes.SPRITE_SWAP:
                    if (m_rendType == RendererTypes.SPRITE && m_renderer != null)
                    {
                        if (isPressed)
                        {
                            m_renderer.sprite = m_pressedSprite;
                        }
                        else
                        {
                            m_renderer.sprite = m_defaultSprite;
                        }
                    }
                    else if(m_rendType == RendererTypes.SVG && m_svgRenderer != null)
                    {
                        if (isPressed)
                        {
                            m_svgRenderer.vectorGraphics = m_pressedVG;
                        }
                        else
                        {
                            m_svgRenderer.vectorGraphics = m_defaultVG;
                        }
                    }
                    break;
                case HoverAnimTypes.POPUP_SCALE:
                    // Restarting from the current scale means a press released halfway, say at
                    // 1.05, lerps from 1.05 back to the rest scale over a full ANIMATION_DURATION.
                    m_animTimer = 0f;
                    m_currentScale = m_transform.localScale;
                    if (isPressed)
                    {
                        m_animScale = AnimState.SCALE_UP;
                    }
                    else
                    {
                        m_animScale = AnimState.SCALE_DOWN;
                    }
                    break;
            }
        }
        /// <summary>
        /// Touch left without a press. Presetting the flag to true makes sure the same-state guard
        /// does not swallow the false report, so the hover-off look is applied.
        /// </summary>
        public void NotifyButtonPressCanceled()
        {
            m_isTouchOnButton = true;
            NotifyButtonDownIsHovering(false);
        }
        /// <summary>
        /// Press completed: the hover-off handling runs first, then the success delegate, then the
        /// _OnButtonUp hook.
        /// </summary>
        public void NotifyButtonPressSuccess()
        {
            m_isTouchOnButton = true;
            NotifyButtonDownIsHovering(false);
            if (m_successDelegate != null)
            {
                m_successDelegate();
            }
            _OnButtonUp();
        }

        public override void Update(float dt)
        {
            // Counts only while the touch stays on the button. Once the timer reaches the timeout
            // it stops growing, so the delegate fires once per hover.
            if(m_isTouchOnButton)
            {
                if (m_delegTimer < DELEG_CALL_TIMEOUT)
                {
                    m_delegTimer += dt;
                    if (m_delegTimer >= DELEG_CALL_TIMEOUT)
                    {
                        if (m_hoverOnDelegate != null)
                        {
                            m_hoverOnDelegate();
                        }
                    }
                }
            }

            switch(m_animScale)
            {
                case AnimState.SCALE_DOWN:
                    m_animTimer += dt;
                    // Vector3.Lerp clamps t to 1. With the default 0.1 s duration and 0.05 s
                    // frames, a scale-down from 1.1 goes to 1.05 and then 1.0, landing on the
                    // target; Unity's tolerant vector equality detects this and stops the
                    // animation.
                    m_transform.localScale = Vector3.Lerp(m_currentScale, m_defaultScale, m_animTimer / ANIMATION_DURATION);
                    if (m_transform.localScale == m_defaultScale)
                    {
                        m_animScale = AnimState.NONE;
                    }
                    break;
                case AnimState.SCALE_UP:
                    m_animTimer += dt;
                    // Scaling up targets the rest scale times PERC_SCALE_CHANGE; for example, a
                    // rest scale of 2 gives 2.2.
                    m_transform.localScale = Vector3.Lerp(m_currentScale, m_defaultScale * PERC_SCALE_CHANGE, m_animTimer / ANIMATION_DURATION);
                    if (m_transform.localScale == m_defaultScale * PERC_SCALE_CHANGE)
                    {
                        m_animScale = AnimState.NONE;
                    }
                    break;
            }
        }

        //May be overriden by subclasses
        protected virtual void _OnButtonDown()
        {
        }
        /// <summary>
        /// Runs on entering hover, before the hover-on delegate or its timer reset.
        /// </summary>
        protected virtual void _OnButtonHoverOver()
        {
        }
        /// <summary>
        /// Runs on leaving hover only while m_hasCalledHoverOff is false, before the hover-off
        /// delegate.
        /// </summary>
        protected virtual void _OnButtonHoverOff()
        {
        }
        /// <summary>
        /// Runs after the success delegate when a press completes.
        /// </summary>
        protected virtual void _OnButtonUp()
        {

        }
    }
}
