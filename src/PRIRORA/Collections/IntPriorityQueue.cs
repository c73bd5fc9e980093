using System.Collections.Generic;

namespace PRIRORA.Collections
{
	/// <summary>
	/// Priority queue. Low int value means higher priority. Higher int value means lower priority.
	/// </summary>
	public class IntPriorityQueue<T>
	{
		/// <summary>
		/// The queue keeps nodes sorted by ascending priority, so index 0 is always the next item
		/// out.
		/// </summary>
		protected struct PriorityNode
		{
			public int priority;
			public T content;
			
			public PriorityNode(T content, int priority)
			{
				this.priority		= priority;
				this.content		= content;
			}
		}
		
		protected List<PriorityNode> m_contents;
		
		public IntPriorityQueue()
		{
			m_contents				= new List<PriorityNode>();
		}

		/// <summary>
		/// How many content objects in the queue.
		/// </summary>
		public int Count
		{
			get
			{
				return m_contents == null ? 0 : m_contents.Count;
			}
		}

		/// <summary>
		/// Get the content object by index.
		/// </summary>
		public T this [int index]
		{
			get
			{
				if (m_contents == null) {return default(T);}
				// Index 0 is the next to be dequeued; an out-of-range index throws.
				return m_contents[index].content;
			}
		}
		
		/// <summary>
		/// Adds the content to the queue with its priority.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="priority">The smaller the value, the higher its priority (first to be dequeued). Less than 0 won't be added. Default is highest int value.</param>
		public void Enqueue(T value, int priority = int.MaxValue)
		{
			// Negative priorities are ignored without any signal.
			if (priority < 0 || m_contents == null) {return ;}
			
			PriorityNode node = new PriorityNode(value, priority);

			// Inserts before the first strictly greater priority, so equal priorities keep arrival
			// order. For example, adding 3 to [1,3,3] appends it after both 3s.
			for (int a = 0; a < m_contents.Count; a++)
			{
				if (node.priority < m_contents[a].priority)
				{
					m_contents.Insert(a, node);
					return ;
				}
			}

			m_contents.Add(node);
		}
		
		/// <summary>
		/// Removes the content with the lowest value. Returns default if empty.
		/// </summary>
		/// <returns></returns>
		public T Dequeue()
		{
			// An empty queue returns default(T), which cannot be told apart from a stored default
			// value.
			if (m_contents == null || m_contents.Count == 0)
			{
				return default(T);
			}
			
			PriorityNode node = m_contents[0];
			m_contents.RemoveAt(0);
			
			return node.content;
		}
		
		/// <summary>
		/// Dequeue all contents.
		/// </summary>
		public void Clear()
		{
			if (m_contents == null || m_contents.Count == 0) {return;}
			
			m_contents.Clear();
		}
	}
}
