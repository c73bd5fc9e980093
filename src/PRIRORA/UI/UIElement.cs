/*
 * Wraps a transform with an axis-aligned hit rectangle in world units, used for layout queries and
 * touch tests. Construction takes the rectangle from a BoxCollider2D, given or found on the object
 * and scaled by the transform's absolute lossy scale, or else from a SpriteRenderer's world
 * bounds. The rectangle is cached as a center offset and half-extents, so the edge properties
 * follow the live position, while size changes need UpdateCollider. IsHit tests a point against
 * the rectangle, optionally checking the collider's live bounds first.
 */
using UnityEngine;

namespace PRIRORA.UI
{
    /// <summary>
    /// Base UI object wrapper
    /// Has utility functions to handle size, position, and basic touch-ware
    /// </summary>
    public class UIElement
    {
        protected Transform m_transform;
        /// <summary>
        /// Collider found at construction; IsHit tests its live bounds only after
        /// willUseActualCollider(true).
        /// </summary>
        protected BoxCollider2D m_actualCollider;
        protected bool m_willUseCollider = false;

        /// <summary>
        /// Half-extents and center offset in world units after scaling; m_oldSize and m_oldCenter
        /// hold the collider's unscaled size and center for later rescaling.
        /// </summary>
        protected Vector2 m_colliderSize = Vector2.zero;
        protected Vector2 m_colliderCenter = Vector2.zero;

        protected Vector2 m_oldSize = Vector2.zero;
        protected Vector2 m_oldCenter = Vector2.zero;

        public UIElement(Transform trans, BoxCollider2D boxCol = null)
        {
            _Initialize(trans, boxCol);
        }

        /// <summary>
        /// Off by default and reset at construction. When on, IsHit also accepts points inside the
        /// BoxCollider2D's current bounds, which follow the transform.
        /// </summary>
        public void willUseActualCollider(bool willUse)
        {
            m_willUseCollider = willUse;
        }

        //Query click
        public virtual bool IsHit(Vector2 worldPos)
        {
            return _IsHit(worldPos);
        }

        //Update the object
        public virtual void Update(float dt)
        {
        }

        /// <summary>
        /// Edges combine the live position with the cached half-extents: half-extents (3, 1) at
        /// center (5, 0) give width 6, height 2, left 2, right 8, top 1 and bottom -1.
        /// </summary>
        public float Height
        {
            get
            {
                return m_colliderSize.y * 2;
            }
        }
        public float Top
        {
            get
            {
                return Center.y + m_colliderSize.y;
            }
        }
        public float Bottom
        {
            get
            {
                return Center.y - m_colliderSize.y;
            }
        }
        public float Width
        {
            get
            {
                return m_colliderSize.x * 2;
            }
        }
        public float Left
        {
            get
            {
                return Center.x - m_colliderSize.x;
            }
        }
        public float Right
        {
            get
            {
                return Center.x + m_colliderSize.x;
            }
        }
        public Vector2 Center
        {
            get
            {
                // A null transform, left by a failed construction or by a missing collider and
                // sprite, makes every edge measure from the origin.
                if (m_transform == null)
                {
                    return Vector2.zero;
                }
                return (Vector2)m_transform.position + m_colliderCenter;
            }
        }
        /// <summary>
        /// False when the element has no transform.
        /// </summary>
        public bool IsGameObjectActiveInHeirarchy
        {
            get
            {
                if (m_transform != null)
                {
                    return m_transform.gameObject.activeInHierarchy;
                }
                return false;
            }
        }
        public Transform transform
        {
            get
            {
                return m_transform;
            }
        }
        /// <summary>
        /// Takes an unscaled local center and full size and applies the current absolute lossy
        /// scale; for example, size (2, 1) with scale (3, -2) yields half-extents (3, 1). The
        /// unscaled values are not stored for the parameterless overload.
        /// </summary>
        public void UpdateCollider(Vector2 newCenter, Vector2 newSize)
        {
            if (m_transform == null)
            {
                return;
            }
            //Apply scale
            float colliderXScale = Mathf.Abs(m_transform.lossyScale.x);
            float colliderYScale = Mathf.Abs(m_transform.lossyScale.y);
            m_colliderCenter.x = newCenter.x * (colliderXScale);
            m_colliderCenter.y = newCenter.y * (colliderYScale);
            m_colliderSize.x = newSize.x * 0.5f * (colliderXScale);
            m_colliderSize.y = newSize.y * 0.5f * (colliderYScale);
        }
        /// <summary>
        /// Recomputes the rectangle from the collider values read at construction under the current
        /// scale, for use after the transform was rescaled.
        /// </summary>
        public void UpdateCollider()
        {
            if (m_transform == null)
            {
                return;
            }
            //Apply scale
            float colliderXScale = Mathf.Abs(m_transform.lossyScale.x);
            float colliderYScale = Mathf.Abs(m_transform.lossyScale.y);
            m_colliderCenter.x = m_oldCenter.x * (colliderXScale);
            m_colliderCenter.y = m_oldCenter.y * (colliderYScale);
            m_colliderSize.x = m_oldSize.x * 0.5f * (colliderXScale);
            m_colliderSize.y = m_oldSize.y * 0.5f * (colliderYScale);
        }

        private void _Initialize(Transform trans, BoxCollider2D boxCol)
        {
            // With a null transform the element stays inert: no rectangle and no collider, so the
            // edges sit at the origin and IsHit returns false.
            if (trans == null)
            {
                Debug.LogError("argument is null");
                return;
            }
            m_transform = trans;
            if (trans.gameObject.layer != LayerMask.NameToLayer("UI"))
            {
            }
            _InitializeColliderRegion(boxCol);
        }

        private void _InitializeColliderRegion(BoxCollider2D boxCol)
        {
            //Get the size from the components
            m_willUseCollider = false;
            if (boxCol == null)
            {
                boxCol = m_transform.gameObject.GetComponent<BoxCollider2D>();
            }
            float colliderXScale = Mathf.Abs(m_transform.lossyScale.x);
            float colliderYScale = Mathf.Abs(m_transform.lossyScale.y);
            //Watch out for 0 scales
            if(colliderXScale == 0 && colliderYScale == 0)
            {
                // Only when both axes are zero is the scale treated as 1, so the rectangle keeps
                // the collider's size; a single zero axis still collapses that dimension.
                colliderXScale = 1;
                colliderYScale = 1;
            }
            //If so, use it
            if (boxCol != null)
            {
                //Apply scale
                m_oldCenter = boxCol.center;
                // Unscaled values are kept so UpdateCollider() can rescale later.
                m_oldSize = boxCol.size;
                m_colliderCenter.x = boxCol.center.x * (colliderXScale);
                m_colliderCenter.y = boxCol.center.y * (colliderYScale);
                m_colliderSize.x = boxCol.size.x * 0.5f * colliderXScale;
                m_colliderSize.y = boxCol.size.y * 0.5f * colliderYScale;
            }
            //Otherwise, use the sprite as the collider
            else
            {
                var sprite = m_transform.gameObject.GetComponent<SpriteRenderer>();
                if (sprite != null)
                {
                    //Just use the center.
                    m_colliderCenter = Vector2.zero;
                    // sprite.bounds already lies in world space, so no scale is applied.
                    m_colliderSize.x = (sprite.bounds.size.x * 0.5f);
                    m_colliderSize.y = (sprite.bounds.size.y * 0.5f);
                }
                else
                {
                    Debug.LogError("UIElements must have a BoxCollider2D component or a SpriteRenderer");
                    // Clearing the transform disables the element: Center returns zero and
                    // UpdateCollider does nothing.
                    m_transform = null;
                }
            }
            // Null when no collider was found, which keeps IsHit on the cached rectangle.
            m_actualCollider = boxCol;
        }

        private bool _IsHit(Vector2 worldPos)
        {
            //If there is an actual collider, test against its bounds first
            if(m_actualCollider != null)
            {
                if (m_willUseCollider)
                {
                    // Tests strictly against the collider's current world bounds, so a point
                    // exactly on an edge misses. Here max holds the lower corner and min the upper
                    // corner, and the comparisons read accordingly.
                    Vector3 max = m_actualCollider.bounds.min;
                    Vector3 min = m_actualCollider.bounds.max;
                    if (worldPos.y > max.y && worldPos.y < min.y)
                    {
                        if (worldPos.x > max.x && worldPos.x < min.x)
                        {
                            return true;
                        }
                    }
                }
            }

            // The cached-rectangle test is also strict: center (0, 0) with half-extents (1, 0.5)
            // hits only for x in (-1, 1) and y in (-0.5, 0.5).
            if (worldPos.y > Bottom && worldPos.y < Top)
            {
                if (worldPos.x > Left && worldPos.x < Right)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
