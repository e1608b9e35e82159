/*
 * Emulates XNA touch input on top of Unity. TouchPanel.GetState refills one shared TouchCollection
 * from Unity's current touches, turning each into a TouchLocation with an XNA state. The
 * collection wraps a list, and its enumerator walks a snapshot array through TouchCollectionEnum.
 * TouchLocation equality compares id, state and position, which the list's Contains, IndexOf and
 * Remove depend on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FlowerGarden;
using UnityEngine;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Microsoft.Xna.Framework.Input.Touch
{

    /// <summary>
    /// Each IList and ICollection member forwards to the inner list, and IsReadOnly is always
    /// false.
    /// </summary>
    public class TouchCollection : ICollection<TouchLocation>, IList<TouchLocation>
    {
        private IList<TouchLocation> touches = new List<TouchLocation>();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public TouchLocation this[int index]
        {
            get { return this.touches[index]; }
            set { this.touches[index] = value; }
        }

        public int Count
        {
            get { return this.touches.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public int IndexOf(TouchLocation item)
        {
            return this.touches.IndexOf(item);
        }

        public void Insert(int index, TouchLocation item)
        {
            this.touches.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            this.touches.RemoveAt(index);
        }

        public void Add(TouchLocation item)
        {
            this.touches.Add(item);
        }

        public void Clear()
        {
            this.touches.Clear();
        }

        public bool Contains(TouchLocation item)
        {
            return this.touches.Contains(item);
        }

        public void CopyTo(TouchLocation[] array, int arrayIndex)
        {
            this.touches.CopyTo(array, arrayIndex);
        }

        public bool Remove(TouchLocation item)
        {
            return this.touches.Remove(item);
        }

        /// <summary>
        /// Iterates a copy of the stored touches, in the order they were added.
        /// </summary>
        public IEnumerator<TouchLocation> GetEnumerator()
        {
            // Because of the copy, Add, Remove or Clear during a foreach leave that loop's items
            // unchanged and do not trip the inner List's modification check.
            var array = new TouchLocation[this.touches.Count];
            this.touches.CopyTo(array, 0);
            return new TouchCollectionEnum(array);
        }
    }

    public class TouchCollectionEnum : IEnumerator<TouchLocation>
    {

        public TouchLocation[] _touches;

        public TouchCollectionEnum(TouchLocation[] list)
        {
            _touches = list;
        }

        /// <summary>
        /// The position starts before the first item, so MoveNext must be called once before
        /// Current is valid.
        /// </summary>
        int position = -1;

        object IEnumerator.Current
        {
            get { return Current; }
        }


        public bool MoveNext()
        {
            position++;
            return (position < _touches.Length);
        }

        public void Reset()
        {
            position = -1;
        }

        public TouchLocation Current
        {
            get
            {
                // Reading Current before the first MoveNext, or after MoveNext has returned false,
                // indexes out of range; the error is logged and rethrown as
                // InvalidOperationException.
                try
                {
                    return _touches[position];
                }
                catch (IndexOutOfRangeException ex)
                {
                    AnalyticsUtils.Error("exception in TouchCollectionEnum.Current: " + ex.Message, ex.StackTrace, ex.StackTrace);
                    throw new InvalidOperationException();
                }
            }
        }

        public void Dispose()
        {
        }
    }

	public struct TouchLocation : System.IEquatable<TouchLocation>
    {

        public TouchLocationState State { get; set; }

        public Vector2 Position { get; set; }

        public int Id { get; set; }

        /// <summary>
        /// Two touches are equal only when id, state and position all match, so the same finger in
        /// a new state counts as a different entry.
        /// </summary>
        public bool Equals(TouchLocation touchLocation)
        {
            return Id == touchLocation.Id && State == touchLocation.State && Position.Equals(touchLocation.Position);
        }
    }

    public class TouchPanel
    {
        /// <summary>
        /// One collection is reused on every call, so a collection returned earlier is cleared and
        /// refilled by the next GetState; callers must copy it to keep a frame's touches.
        /// </summary>
        private static TouchCollection touches = new TouchCollection();

        private static bool oldMouseDown = false;
        private static Vector2 oldMousePos = new Vector2();

        /// <summary>
        /// Rebuilds the shared collection from Unity's touches, flipping Y so the origin is
        /// top-left. A finger held still reads as Moved with an unchanged position, as on XNA.
        /// </summary>
        internal static TouchCollection GetState()
        {
            touches.Clear();
            foreach (UnityEngine.Touch t in UnityEngine.Input.touches)
            {
                TouchLocation loc;
                loc = new TouchLocation ();
                loc.Id = t.fingerId;
                loc.Position = new Vector2(t.position.x, LanvaNor.Renderer.Instance.FullHeight - t.position.y);
                switch (t.phase)
                {
                    case UnityEngine.TouchPhase.Began:
                        loc.State = TouchLocationState.Pressed;
                        break;
                    case UnityEngine.TouchPhase.Ended:
                    case UnityEngine.TouchPhase.Canceled:
                        loc.State = TouchLocationState.Released;
                        break;
                    case UnityEngine.TouchPhase.Moved:
                    case UnityEngine.TouchPhase.Stationary:
                        loc.State = TouchLocationState.Moved;
                        break;
                    // A phase not listed above is left out of the collection.
                    default:
                        continue;
                }
                touches.Add (loc);
            }

            return touches;
        }
    }

}
