/*
 * Builds a vertical credits list out of TextMeshPro objects and scrolls it upward. Callers call
 * Initialize, then add groups (a heading plus member names) and blank spacer entries in order,
 * calling InitializeMembers on each group after its AddMember calls. Finish comes last: it places
 * each heading on a line index and computes the scroll range. Groups read their layout and font
 * settings from the static Instance set in Awake, so a creator must have woken first. After
 * Finish, UpdateAnimation advances a 0..1 timer that drives a SmoothStep between the starting y
 * and the end y, while IsPausing and Pan let input take over that timer.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class CreditsCreator : MonoBehaviour
{
    /// <summary>
    /// One credits entry: a heading GameObject plus one child object per member, laid out below the
    /// heading in the group's own local space. A group built with an empty name is a spacer: the
    /// constructor returns before creating any GameObject or member list, and _Finish counts it as
    /// one blank line.
    /// </summary>
    public class Group
    {
        /// <summary>
        /// Shrinks only the line spacing used for members, not their font size: with the default
        /// character size of 5, member lines step 24.84375 units instead of the heading step of
        /// 31.875.
        /// </summary>
        private const float SIZE_RATIO = 0.75f;

        public Group(string name, Transform parent)
        {
            if (name == string.Empty) return;
            m_groupName = name;
            _Initialize(parent);
        }

        /// <summary>
        /// Local y of the last member created by InitializeMembers, relative to the heading; it
        /// stays 0 when the group has no members, and _Finish reads 0 as a group that takes a
        /// single line.
        /// </summary>
        public float LastMemberYPosition
        {
            get { return m_lastMemberLocalYCoordinate; }
        }

        public string Name
        {
            get { return m_groupName; }
        }

        public void AddMember(string memberName)
        {
            m_members.Add(memberName);
        }

        public void InitializeMembers() { _InitializeMembers(); }

        public GameObject GroupObj
        {
            get { return m_groupObj; }
        }

        private void _Initialize(Transform parent)
        {
            m_groupObj = new GameObject(m_groupName);
            // The heading is parented under CreditsCreator.Instance, so each group ends up a child
            // of whichever creator last ran Awake.
            m_groupObj.transform.parent = CreditsCreator.Instance.transform;
            m_groupObj.transform.localScale = Vector3.one;
            m_groupObj.layer = LayerMask.NameToLayer("UI");
            m_members = new List<string>();
        }

        /// <summary>
        /// Creates one child object per member name, in list order. It reads the creator's
        /// character size and spacing at call time, so later Multiply calls or inspector changes do
        /// not move members already created. Call it after the group's last AddMember and before
        /// Finish, since Finish reads LastMemberYPosition.
        /// </summary>
        private void _InitializeMembers()
        {
            for(int i = 0; i < m_members.Count; i++)
            {
                GameObject member = new GameObject(m_members[i]);
                member.transform.parent = m_groupObj.transform;
                member.transform.localScale = Vector3.one;
                member.transform.localPosition = _GetTransformLocalPosition(i + 1, CreditsCreator.Instance.m_characterSize * CreditsCreator.Group.SIZE_RATIO);
                // Overwritten on each pass, so after the loop it holds the y of the lowest member.
                m_lastMemberLocalYCoordinate = member.transform.localPosition.y;
                member.layer = LayerMask.NameToLayer("UI");

                MeshRenderer renderer = member.AddComponent<MeshRenderer>();
                renderer.castShadows = false;
                renderer.receiveShadows = false;
                renderer.material = CreditsCreator.Instance.m_fontMaterial;
                renderer.sortingLayerName = CreditsCreator.Instance.m_sortingLayerName;
                renderer.sortingOrder = CreditsCreator.Instance.m_sortingOrder;

                TextMeshPro memberText = member.AddComponent<TextMeshPro>();
                memberText.text = m_members[i];
                memberText.alignment = TextAlignmentOptions.Center;
                memberText.font = CreditsCreator.Instance.m_TMPFont;
                memberText.UpdateFontAsset();
                memberText.enableWordWrapping = true;
                memberText.OverflowMode = TextOverflowModes.Overflow;
                // Word wrapping is on and the text box is 750 units wide, so a long name wraps
                // within that width.
                memberText.textContainer.width = 750f;
                memberText.fontSize = CreditsCreator.Instance.m_fontSize;
                memberText.color = CreditsCreator.Instance.m_fontColor;
                memberText.richText = false;
            }
        }

        private Vector3 _GetTransformLocalPosition(int lineIndex, float characterSize)
        {
            float yCoordinate = lineIndex * -1f / 8f * ((45f * characterSize) + 30f + CreditsCreator.Instance.m_additionalLineSpacing);
            return new Vector3(0f, yCoordinate, 0f);
        }

        private string m_groupName = string.Empty;
        private GameObject m_groupObj;
        private List<string> m_members;
        private float m_lastMemberLocalYCoordinate;
    }

    public enum CreditsAnimation
    {
        SCROLLING_UP,
        DONE
    };

    #region Cross-Script Interactions
    /// <summary>
    /// Holds the most recently woken creator; every Group reaches its settings and its parent
    /// through it.
    /// </summary>
    private static CreditsCreator s_creditsCreator = null;
    public static CreditsCreator Instance
    { get { return s_creditsCreator; } }

    /// <summary>
    /// Scales the character size and extra line spacing, and with them every line step, so it must
    /// run before members are created and before Finish to affect the layout.
    /// </summary>
    public void Multiply(float factor)
    {
        m_scrollingSpeed *= factor;
        m_additionalLineSpacing *= factor;
        m_characterSize *= factor;
    }

    /// <summary>
    /// Must be called before AddGroup or AddSpace because it creates the entry list; calling it
    /// again discards the entries added so far and restarts line counting at 0.
    /// </summary>
    public void Initialize(CreditsAnimation animType)
    {
        _Initialize(animType);
    }

    /// <summary>
    /// Returns true only once the state is DONE, which is one call after the scroll finishes.
    /// Before Initialize the state is already DONE, so it returns true at once.
    /// </summary>
    public bool UpdateAnimation(float deltaTime)
    {
        return _UpdateAnimation(deltaTime);
    }

    public void AddGroup(Group groupAdd)
    {
        _AddGroup(groupAdd);
    }

    public void AddSpace(int spaceCount)
    {
        _AddSpace(spaceCount);
    }

    public void Finish()
    {
        _Finish();
    }

    public Vector3 TransformScale
    {
        set { this.transform.localScale = value; }
    }
    #endregion

    #region Unity Hooks
    void Awake()
    {
        s_creditsCreator = this;
    }

    private void Update()
    {
    }
    #endregion

    #region Implementations
    private void _Initialize(CreditsAnimation animType)
    {
        m_groupList = new List<Group>();
        m_currentType = animType;
        m_lineIndex = 0;
    }

    private void _SampleUsage()
    { 
        Group creditsGroup = new Group("Credits", this.transform);
        this.AddGroup(creditsGroup);
        this.AddSpace(1);
        Group projMgrs = new Group("Project Managers", this.transform);
        projMgrs.AddMember("First Name"); projMgrs.AddMember("Second Name");
        projMgrs.InitializeMembers();
        this.AddGroup(projMgrs);
        Group devs = new Group("Developers", this.transform);
        devs.AddMember("First Dev"); devs.AddMember("Second Dev");
        devs.InitializeMembers();
        this.AddGroup(devs);
        this.Finish();
    }

    /// <summary>
    /// Walks the entries in the order they were added, keeping a running line index for heading
    /// positions. A spacer adds one line, and a group with members jumps the index past its last
    /// member before adding one more line.
    /// </summary>
    private void _Finish()
    {
        for(int i = 0; i < m_groupList.Count; i++)
        {
            if(m_groupList[i].Name == string.Empty)
            {
                m_lineIndex++;
                continue;
            }
            GameObject group = _InitializeGroup(m_groupList[i]);
            group.transform.localPosition = _GetTransformLocalPosition(m_lineIndex, m_characterSize);
            float lastMemberOffset = m_groupList[i].LastMemberYPosition;
            if (lastMemberOffset != 0) m_lineIndex = _GetLineIndex(group.transform.localPosition.y + lastMemberOffset, m_characterSize);
            // Set only when the final entry is a named group, because spacers leave the loop early
            // through continue.
            if (i == m_groupList.Count - 1) m_lastGroup = group.transform;
            m_lineIndex++;
        }

        m_textList = new List<TextMeshPro>();
        foreach(TextMeshPro t in this.transform.GetComponentsInChildren<TextMeshPro>())
        {
            m_textList.Add(t);
        }

        // The scroll starts from the creator's current world y, so the creator must already be
        // positioned when Finish runs; the timer restarts at 0.
        m_source = this.transform.position.y;
        m_timer = 0f;
        // Scroll target is the creator y that brings the last group up to the top of the screen; it
        // requires at least one named group, since m_lastGroup is otherwise null.
        m_destination = m_source - (m_lastGroup.transform.position.y - UILib.ScreenToWorldPos(new Vector2(0f, Screen.height)).y);
    }

    /// <summary>
    /// Adds the renderer and text components to the heading object the Group already created. It is
    /// called once per named group from _Finish, which is also when the heading text first appears.
    /// </summary>
    private GameObject _InitializeGroup(Group newGroup)
    {
        GameObject retval = newGroup.GroupObj;
        MeshRenderer renderer = retval.AddComponent<MeshRenderer>();
        renderer.castShadows = false;
        renderer.receiveShadows = false;
        renderer.material = m_fontMaterial;
        renderer.sortingLayerName = this.m_sortingLayerName;
        renderer.sortingOrder = this.m_sortingOrder;

        TextMeshPro groupText = retval.AddComponent<TextMeshPro>();
        groupText.text = newGroup.Name;
        groupText.alignment = TextAlignmentOptions.Center;
        groupText.font = m_TMPFont;
        groupText.UpdateFontAsset();
        groupText.enableWordWrapping = true;
        groupText.OverflowMode = TextOverflowModes.Overflow;
        groupText.textContainer.width = 750f;
        groupText.fontSize = this.m_fontSize;
        groupText.color = this.m_fontColor;
        groupText.richText = false;
        return retval;
    }

    private Vector3 _GetTransformLocalPosition(int lineIndex, float characterSize)
    {
        float yCoordinate = lineIndex * -1f / 8f * ((45f * characterSize) + 30f + m_additionalLineSpacing);
        return new Vector3(0f, yCoordinate, 0f);
    }

    /// <summary>
    /// Inverse of _GetTransformLocalPosition; rounding up sends a y that falls between two lines to
    /// the next line down.
    /// </summary>
    private int _GetLineIndex(float yLocalCoordinate, float characterSize)
    {
        return Mathf.CeilToInt(-8f * yLocalCoordinate / ((45f * characterSize) + 30f + m_additionalLineSpacing));
    }

    private void _AddGroup(Group groupAdd)
    {
        m_groupList.Add(groupAdd);
    }

    /// <summary>
    /// Each spacer is a nameless Group; zero or negative counts add nothing.
    /// </summary>
    private void _AddSpace(int spaceCount)
    {
        if (spaceCount <= 0) return;
        else
        {
            for(int i = 0; i < spaceCount; i++)
            {
                m_groupList.Add(new Group(string.Empty, this.transform));
            }
        }
    }

    /// <summary>
    /// While scrolling, the move is applied first and the end is checked afterward. The scroll ends
    /// when the last group's screen y reaches the top of the screen or the timer reaches 1,
    /// whichever comes first.
    /// </summary>
    private bool _UpdateAnimation(float deltaTime)
    {
        switch(m_currentType)
        {
            case CreditsAnimation.SCROLLING_UP:
                _MoveUp(deltaTime);
                if(m_lastGroup != null)
                {
                    if(_GetUIScreenPosition(m_lastGroup.position).y >= Screen.height || m_timer >= 1f)
                    {
                        m_currentType = CreditsAnimation.DONE;
                    }
                }
                break;
            case CreditsAnimation.DONE:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only the flag matters: while it is set, _MoveUp stops advancing the timer and Pan drives it
    /// instead.
    /// </summary>
    public void IsPausing(bool isPausing)
    {
        if (m_isPausing != isPausing)
        {
            m_isPausing = isPausing;
        }
    }

    /// <summary>
    /// Adds movement to the timer only while paused, then applies the position either way. The
    /// timer is not clamped, but SmoothStep clamps its t to 0..1. Pulling the timer below 0 holds
    /// the list at the start, and a value of 1 or more ends the scroll on the next update.
    /// </summary>
    public void Pan(float movement)
    {
        if(m_isPausing)
        {
            m_timer += movement;
        }
        Vector3 pos = this.transform.position;
        pos.y = Mathf.SmoothStep(m_source, m_destination, m_timer);
        this.transform.position = pos;

    }

    /// <summary>
    /// Positions the list from the current timer before advancing it, so the new value shows on the
    /// next call. At 0.04 per second, an unpaused scroll takes 25 seconds to reach the end.
    /// </summary>
    private void _MoveUp(float deltaTime)
    {
        Vector3 pos = this.transform.position;
        pos.y = Mathf.SmoothStep(m_source, m_destination, m_timer);
        this.transform.position = pos;
        if(!m_isPausing)
        {
            m_timer += deltaTime * 0.04f;
        }
    }

    private void _ScrollingAnimation()
    {
        for(int i = 0; i < m_textList.Count; i++)
        {
            TextMeshPro text = m_textList[i];
            if(_ChangeAlpha(text))
            {
            }
        }
    }

    private bool _ChangeAlpha(TextMeshPro text)
    {
        if(text == null) return false;
        float yPosInScreen = _GetUIScreenPosition(text.transform.position).y;
        if(yPosInScreen < Screen.height * SCREEN_START_FADE) return false;
        Color color = text.color;
        if (yPosInScreen < Screen.height * SCREEN_END_FADE)
        {
            color.a = 1f - (1f / (Screen.height * (SCREEN_END_FADE - SCREEN_START_FADE))) * (yPosInScreen - Screen.height * SCREEN_START_FADE);
        }else
        {
            color.a = 0f;
            return true;
        }
        text.color = color;
        return false;
    }

    private Vector3 _GetUIWorldPosition(Vector2 screenPosition)
    {
        return UILib.ScreenToWorldPos(screenPosition);
    }

    private Vector2 _GetUIScreenPosition(Vector3 worldPosition)
    {
        return UILib.WorldToScreenPos(worldPosition);
    }
    #endregion

    [SerializeField]
    private Material m_fontMaterial;
    [SerializeField]
    private TextMeshProFont m_TMPFont;
    [SerializeField]
    private float m_characterSize = 5f;
    [SerializeField]
    private int m_fontSize = 5;
    [SerializeField]
    private Color m_fontColor = Color.white;
    [SerializeField]
    private float m_scrollingSpeed = 10f;
    [SerializeField]
    private float m_additionalLineSpacing;
    [SerializeField]
    private string m_sortingLayerName = string.Empty;
    [SerializeField]
    private int m_sortingOrder = 5;

    /// <summary>
    /// Starts as DONE, so UpdateAnimation reports finished until Initialize sets a real state.
    /// </summary>
    private CreditsAnimation m_currentType = CreditsAnimation.DONE;
    private List<Group> m_groupList;
    /// <summary>
    /// Transform of the final entry when it is a named group; its screen height decides when
    /// scrolling ends.
    /// </summary>
    private Transform m_lastGroup;
    /// <summary>
    /// Heading-grid line where the next entry will go; it is only meaningful during _Finish.
    /// </summary>
    private int m_lineIndex;
    private const float SCREEN_START_FADE = 0.6f;
	private const float SCREEN_END_FADE = 0.8f;
    private List<TextMeshPro> m_textList;
    /// <summary>
    /// World y of the creator at the start and at the end of the scroll, both set by _Finish.
    /// </summary>
    private float m_source, m_destination;
    /// <summary>
    /// Scroll progress: 0 at m_source, 1 at m_destination.
    /// </summary>
    private float m_timer;
    bool m_isPausing = false;
}
