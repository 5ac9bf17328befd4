/*
 * Keeps the ordered list of figures for a canvas layer. Add rejects a figure that is already
 * present, and figures can be looked up by index or by Id.
 */
using System;
using System.Collections.Generic;
using ScanCanvas.Collections;
using ScanCanvas.Misc;
using ScanCanvas.Structures;

namespace ScanCanvas.Canvas {
	public class CanvasContainer : PanelWrapper, ICanvasContainer {
		private Collections<IFigure> mItems;
		public IFigure this[int index] {
			get {
				return Items[index];
			}
		}
		public CollectionOrder Order {
			get { return Owner.Owner.Order; }
		}
		public IList<IFigure> Items {
			get {
				return mItems.Items;
			}
		}

		public CanvasContainer(ViewSize viewSize) : base(viewSize) {
			mItems = new Collections<IFigure>(CollectionOrder.Stack);
		}

		/// <summary>
		/// Leaves mItems and ViewSize unset, and every collection member here dereferences mItems.
		/// </summary>
		public CanvasContainer() { }
		#region ICollection Member
		/// <summary>
		/// Returns -1 and adds nothing when the item is already in the list. Otherwise it returns
		/// the index reported by mItems.Add.
		/// </summary>
		public int Add(IFigure item) {
			if (mItems.IndexOf(item) > -1) {
				return -1;
			}
			return mItems.Add(item);
		}

		public void Remove(IFigure item) {
			mItems.Remove(item);
		}

		public void Remove(int Id) {
			mItems.Remove(Id);
		}

		public void Clear() {
			mItems.Clear();
		}


		/// <summary>
		/// Linear scan that returns the first figure with a matching Id, or null when none matches.
		/// </summary>
		public IFigure Find(int Id) {
			IFigure fig = null;
			foreach (IFigure item in mItems.Items) {
				if (item.Id == Id) {
					fig = item;
					break;
				}
			}
			return fig;
		}

		/// <summary>
		/// With three items, indexes 0 to 2 are valid while -1 and 3 are not.
		/// </summary>
		public bool IsValid(int index) {
			return (index > -1 && index < Items.Count);
		}
		#endregion
	}
}
