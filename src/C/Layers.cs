/*
 * Static layer-mask helpers: OnlyIncluding sets bit 1 << layer for each listed layer, and
 * EverythingBut inverts that mask.
 */
using UnityEngine;

namespace C
{
	public static class Layers
	{
		public const int DEFAULT = 0;
		public const int TRANSPARENT_FX = 1;
		public const int IGNORE_RAYCAST = 2;
		public const int WATER = 4;
		public const int UI = 5;

		public static int OnlyIncluding(params int[] layers)
		{
			var result = 0;

			foreach (var layer in layers)
			{
				result |= 1 << layer;
			}

			return result;
		}

		public static int EverythingBut(params int[] layers)
		{
			// For layers 2 and 4, OnlyIncluding gives 20, and this gives ~20 = -21, which has
			// every other bit set.
			return ~OnlyIncluding(layers);
		}

		public static bool IsInLayerMask(this int layer, LayerMask mask)
		{
			// OR-ing in a bit that is already set leaves the mask unchanged, so this is true only
			// when the layer's bit is set; mask 20 (layers 2 and 4) gives true for 4 and false for
			// 3.
			return mask == (mask | (1 << layer));
		}
	}
}
