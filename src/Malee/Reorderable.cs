using System;
using UnityEngine;

namespace Malee {
	/// <summary>A custom PropertyAttribute that an array can be tagged with to gain extra abilities.</summary>
	public class ReorderableAttribute : PropertyAttribute {

		public bool add;
		public bool remove;
		public bool draggable;
		public string headerNameProperty;

		public ReorderableAttribute() : this(null) { }
		public ReorderableAttribute(string headerNameProperty) : this(true, true, true, headerNameProperty) { }

		public ReorderableAttribute(bool add, bool remove, bool draggable, string headerNameProperty = null) {
			this.add = add;
			this.remove = remove;
			this.draggable = draggable;
			this.headerNameProperty = headerNameProperty;
		}
	}

	/// <summary>A wrapper class representing the array/list being drawn by the Reorderable attribute.</summary>
	[Serializable]
	public abstract class ReorderableArray<T> {
		
		[SerializeField]
		private int id;
		
		/// <summary>The array being drawn by the Reorderable.</summary>
		[SerializeField]
		private T[] array = new T[0];

		/// <summary>Default constructor for ReorderableArrays.</summary>
		public ReorderableArray() : this(0) { }

		/// <summary>Creates a ReorderableArray with a predefined number of elements.</summary>
		public ReorderableArray(int length) {
			array = new T[length];
		}

		/// <summary>An indexer used to access elements in the Reorderable array.</summary>
		public T this[int index] {
			get { return array[index]; }
			set { array[index] = value; }
		}

		/// <summary>Length of the array as maintained by the Reorderable</summary>
		public int Length {
			get { return array.Length; }
		}

		/// <summary>The raw array of the Reorderable array.</summary>
		public T[] Array {
			// This is the backing array itself. Writes to it change the list, and Add and Remove
			// replace it, so don't keep a reference across those calls.
			get { return array; }
		}

		public void Add(T value) {
			// The array grows by one per call and copies every element, so n Adds copy on the
			// order of n² elements.
			System.Array.Resize(ref array, array.Length + 1);
			array[array.Length - 1] = value;
		}

		/// <summary>
		/// Only the first element equal to value is removed, using T's Equals. If nothing matches,
		/// the array is left unchanged.
		/// </summary>
		public void Remove(T value) {
			int index = System.Array.IndexOf(array, value);
			if(index >= 0) {
				int length = array.Length;
				T[] newArray = new T[length - 1];
				// Copies the items before index, then the tail shifted left by one. Removing index
				// 1 from a length-4 array copies 1 item and then 2 items into a new array of 3.
				System.Array.Copy(array, newArray, index);
				System.Array.Copy(array, index + 1, newArray, index, length - (index + 1));
				array = newArray;
			}
		}
	}
}
