/*
 * Keeps a generic tree in which each node holds a value, a list of children and a link back to its
 * parent. Nodes are only created through Add, which sets both links, so Parent and the children
 * lists stay in step. The public members hand off to static recursive helpers. These walk the
 * subtree depth first and match values with Equals.
 */
using System;
using System.Collections.Generic;

namespace ELDETEC {

	/// <summary>
	/// Generic tree container
	/// </summary>
	public class TreeContainer<T> {
		
		/// <summary>
		/// list of children
		/// </summary>
		private List<TreeContainer<T>> children = null;
		/// <summary>
		/// parent instance
		/// </summary>
		private TreeContainer<T> parent = null;
		/// <summary>
		/// own value
		/// </summary>
		private T _value;
	
		/// <summary>
		/// Tree structured data
		/// </summary>
		public TreeContainer(T v) {
			this.parent = null;
			this.children = new List<TreeContainer<T>>();
			this._value = v;
		}
	
		/// <summary>
		/// get parent node
		/// </summary>
		public TreeContainer<T> Parent {
			get {
				return this.parent;
			}
		}
	
		/// <summary>
		/// get own value
		/// </summary>
		public T Value {
			get {
				return _value;
			}
		}

		/// <summary>
		/// Determine whether the specified value is included
		/// </summary>
		public bool Contains(T v) {
			if( EqualityComparer<T>.Default.Equals(this.Value, v) ) return true;
			foreach (var child in GetChildren() ) {
				if( child.Contains(v) ) {
					return true;
				}
			}
			return false;
		}
	
		/// <summary>
		/// list of children
		/// </summary>
		public List<TreeContainer<T>> GetChildren() {
			// Returns the live list, so edits made by callers change the tree directly and set no
			// parent links.
			return this.children;
		}
	
		/// <summary>
		/// root is true
		/// </summary>
		public bool IsRoot {
			get {
				return this.parent == null;
			}
		}
	
		/// <summary>
		/// has children is true
		/// </summary>
		public bool HasChild {
			get {
				return this.CountChildren == 0 ? false : true;
			}
		}
	
		/// <summary>
		/// Number of children
		/// </summary>
		public int CountChildren {
			get {
				return this.children.Count;
			}
		}
	
		/// <summary>
		/// Total number of children
		/// </summary>
		public int CountAllChildren {
			get {
				// Starts at -1 so the node itself is not counted: a root with two leaf children
				// goes -1, 0, 1, 2 and returns 2.
				int count = -1;
				getChildNodeCount(this, ref count);
				return count;
			}
		}
	
		/// <summary>
		/// to understand the hierarchy level
		/// </summary>
		public int GetDepth() {
			return getDepth(this);
		}
	
		/// <summary>
		/// Add a node
		/// </summary>
		public TreeContainer<T> Add(T v) {
			return addChild(this, v);
		}
	
		/// <summary>
		/// delete node
		/// </summary>
		public void Remove(T v) {
			removeChild(this, v);
		}

		/// <summary>
		/// Debug Dump
		/// </summary>
		public void DumpAllNode() {
			dumpAllNode(this);
		}
	
		/// <summary>
		/// delete all nodes
		/// </summary>
		public void Clear() {
			clear(this);
		}
	
		/// <summary>
		/// Debug Display tree structure below the specified node
		/// </summary>
		static void dumpAllNode(TreeContainer<T> t) {
			string v = t.Value == null ? "null" : t.Value.ToString();
			// PadLeft takes the total width, so a two-character value at depth 2 gets width 10 and
			// eight leading spaces.
			int spaces = 4 * getDepth(t);		// Indent number
			int len = spaces + v.Length;		// Indented character string length
			UnityEngine.Debug.Log( v.PadLeft(len) );
			if ( t.HasChild ) {
				foreach (var child in t.GetChildren() ) {
					dumpAllNode(child );
				}
			}
		}
	
		/// <summary>
		/// Add a child node
		/// </summary>
		static TreeContainer<T> addChild(TreeContainer<T> parent_node, T child_value) {
			var child = new TreeContainer<T>(child_value);
			// This back link is what lets IsRoot, GetDepth and removeChild walk upward.
			child.parent = parent_node;
			parent_node.children.Add(child);
			return child;
		}
	
		/// <summary>
		/// Delete node
		/// </summary>
		static void removeChild(TreeContainer<T> t, T v) {
			// Takes the first match in depth-first order, which may be t itself.
			var r = searchChild(t, v);	// get removal node
			if ( r == null ) return;
			clear(r);
			// A root has no parent list, so it stays in place and only its descendants are
			// unlinked.
			if ( ! r.IsRoot ) r.Parent.GetChildren().Remove( r );
		}
	
		/// <summary>
		/// search for child node
		/// </summary>
		static TreeContainer<T> searchChild(TreeContainer<T> t, T v) {
			if ( EqualityComparer<T>.Default.Equals(t.Value, v) ) return t;
			foreach ( var child in t.GetChildren() ) {
				var ret = searchChild(child, v);
				if ( ret != null ) return ret;
			}
			return null;
		}
	
		/// <summary>
		/// delete all nodes
		/// </summary>
		static void clear(TreeContainer<T> node) {
			if ( ! node.HasChild ) return;
			// Each direct child is recursed into first, then loses its parent link and its own
			// child list; this node's list is emptied last.
			foreach ( var child in node.GetChildren() ) {
				clear(child);
				child.parent = null;
				child.GetChildren().Clear();
			}
			node.children.Clear();
		}
	
		/// <summary>
		/// Get the total number of all child nodes
		/// </summary>
		static void getChildNodeCount(TreeContainer<T> node, ref int count) {
			++count;
			if ( node.HasChild ) {
				foreach ( var child in node.GetChildren() ) {
					getChildNodeCount(child, ref count);
				}
			}
		}
	
		/// <summary>
		/// Hierarchy depth
		/// </summary>
		static int getDepth(TreeContainer<T> t) {
			int count = 0;
			var node = t;
			// Counts the parent hops up to the root, so a root has depth 0 and its children depth
			// 1.
			while( ! node.IsRoot ) {
				node = node.Parent;
				++count;
			}
			return count;
		}
	}
}
