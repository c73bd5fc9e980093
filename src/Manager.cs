/*
 * Forms a tree of managers in which each node runs its own hook and passes the call on to its
 * children. Subclasses override the underscore hooks, while the public methods keep the parent and
 * child links. Pause and Unpause visit the children before the node, Update and Dispose visit the
 * node first, and HasInitialized needs the node and its whole subtree to be ready.
 */
using UnityEngine;
using System.Collections.Generic;

public class Manager
{
    protected Manager m_parent = null;
    /// <summary>
    /// Null whenever there are no children: RemoveChild resets it to null after removing the last
    /// one, so callers must check for null.
    /// </summary>
    protected List<Manager> m_children = null;
	
	#region ABSTRACT FUNCTIONS
	protected virtual void _Initialize (params object [] param) { }
	protected virtual void _Update (float dt) { }
	protected virtual void _Pause() { }
	protected virtual void _Unpause() { }
	protected virtual void _Dispose() { }
	/// <summary>
	/// Defaults to false, so a subclass that does not override it never counts as initialized.
	/// </summary>
	protected virtual bool _HasInitialized() { return false; }
	#endregion
	
	#region 
	public Manager Parent { get { return m_parent; } }
	public List<Manager> Children { get { return m_children; } }

	/// <summary>
	/// Detaches from any current parent before joining the new one; a null parent leaves the node
	/// where it is.
	/// </summary>
	public void SetParent (Manager parent)
	{
		if (parent == null) return;

		RemoveParent ();
		parent.AddChild (this);
	}

	public bool RemoveParent ()
	{
		if (m_parent == null) return false;

		return m_parent.RemoveChild (this);
	}
	
	public void AddChild (Manager child)
	{
		if (child == null) return;
		if (m_children == null) m_children = new List<Manager>();
		child.m_parent = this;
		m_children.Add(child);
	}
	
	public bool RemoveChild (Manager child)
	{
		if (child == null) return false;
		if (m_children == null) return false;
		if (!m_children.Contains (child)) return false;
		
		child.m_parent = null;
		m_children.Remove (child);
		if (m_children.Count == 0) m_children = null;

		return true;
	}
	
	public void Initialize (params object [] param)
	{
		_Initialize(param);
	}
	
	public void Update (float dt)
	{
		_Update(dt);
		
		if (m_children == null) return;
		// The bounds are checked again on each pass because a child's update may remove children
		// or empty the list.
		int children_count = m_children.Count;
		for (int i = 0; i < children_count; ++i)
		{
			if (m_children == null) break;
			if (i >= m_children.Count) break;
			//This will handle cases where a child is disposed when a child's update is still in progress
			if ( m_children[i] == null ) continue;
			m_children[i].Update(dt);
		}
	}
	
	public void Pause ()
	{
		if (m_children != null)
		{
			for (int i = 0; i < m_children.Count; i++)
			{
				m_children [i].Pause ();
			}
		}
		
		_Pause ();
	}

	public void Unpause ()
	{
		if (m_children != null)
		{
			for (int i = 0; i < m_children.Count; i++)
			{
				m_children [i].Unpause ();
			}
		}
		
		_Unpause ();
	}
	
	/// <summary>
	/// Children are unlinked before they are disposed, so their RemoveParent finds no parent and
	/// leaves this list unchanged while it is being walked.
	/// </summary>
	public void Dispose ()
	{	
		_Dispose ();

		if (m_children != null)
		{
			for (int i = 0; i < m_children.Count; i++)
			{
				m_children [i].m_parent = null;
				m_children [i].Dispose ();
			}
		}
		
		RemoveParent ();
		m_parent = null;
		m_children = null;
	}
	
	/// <summary>
	/// A node whose own check fails reports false without asking its children.
	/// </summary>
	public bool HasInitialized ()
	{
		if (_HasInitialized ())
		{
			if (m_children != null)
			{
				for (int i = 0; i < m_children.Count; i++)
				{
					if (!m_children [i].HasInitialized ()) 
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		return false;
	}
	#endregion
}
