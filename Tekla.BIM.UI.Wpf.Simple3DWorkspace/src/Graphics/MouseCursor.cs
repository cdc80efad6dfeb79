/*
 * An immutable cursor description of bitmap, hot spot and transparent colour that CreateCursor
 * hands to the viewport. Equality and hashing use all three values, so equal cursors can be
 * matched as dictionary keys.
 */
using System;
using System.Drawing;
using Tekla.BIM.Toolkit;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
	public sealed class MouseCursor : IEquatable<MouseCursor>
	{
		/// <summary>
		/// A null bitmap is rejected here, so CursorBitmap is never null.
		/// </summary>
		public MouseCursor(Bitmap cursorBitmap, Point hotSpot, Color transparentColor)
		{
			if (cursorBitmap == null)
				throw new ArgumentNullException("cursorBitmap");

			CursorBitmap = cursorBitmap;
			HotSpot = hotSpot;
			TransparentColor = transparentColor;
		}

		public Bitmap CursorBitmap { get; private set; }
		public Point HotSpot { get; private set; }
		public Color TransparentColor { get; private set; }

		public override bool Equals(object other)
		{
			return other is MouseCursor && Equals((MouseCursor)other);
		}

		public bool Equals(MouseCursor other)
		{
			if (other == null)
				return false;

			if (other == this)
				return true;

			// The bitmaps are compared by reference, so two copies of the same image are unequal;
			// Point and Color compare by value.
			return
				CursorBitmap == other.CursorBitmap &&
				HotSpot == other.HotSpot &&
				TransparentColor == other.TransparentColor;
		}

		/// <summary>
		/// Combines the bitmap's hash with the hot spot's and colour's hashes, so equal cursors
		/// hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return
				HashCode.GetHashCode(
					HashCode.GetHashCode(CursorBitmap),
					HotSpot.GetHashCode(),
					TransparentColor.GetHashCode());
		}
	}
}
