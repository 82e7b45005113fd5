/*
 * Base for icons cut from a shared icon sheet asset. Each icon names its sheet and the column and
 * row of its cell, and computes its material and texture coordinates from the loaded sheet.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;
using UnityEngine;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Icons")]
	[JsonPolymorphic]
	public abstract class IconType : RootEntity
	{
		[DisplayName("Icon Sheet")]
		[PrefabReference]
		public string iconSheet;

		[DisplayName("Column")]
		public int column;

		[DisplayName("Row")]
		public int row;

		public override string ToString ()
		{
			return string.Format("{0}", entityId);
		}

		/// <summary>
		/// The sheet is looked up by name through AssetManager on every call, not cached on the
		/// entity.
		/// </summary>
		private IconSheet ResolveIconSheet()
		{
			return AssetManager.GetAsset<IconSheet>(iconSheet);
		}

		public Material GetMaterial ()
		{
			var sheet = ResolveIconSheet();
			// Returns null when the sheet cannot be resolved, so callers must handle a missing
			// material.
			return sheet != null ? sheet.Material : null;
		}

		public Rect GetUVs ()
		{
			var sheet = ResolveIconSheet();

			// Cell coordinates are only computed when both the sheet and its material are present,
			// and otherwise the fallback below is used.
			if (sheet != null && sheet.Material != null)
			{
				// The float cast avoids integer division. For example, 64-pixel icons on a
				// 512-pixel texture give 0.125 instead of 0.
				var widthRatio = (float) sheet.IconWidth / sheet.TextureWidth;
				var heightRatio = (float) sheet.IconHeight / sheet.TextureHeight;

				// Rows count down from the top while UV y counts up from the bottom. With 0.125
				// ratios, column 2 and row 1 give x 0.25, y 1 - 2*0.125 = 0.75, and a width and
				// height of 0.125.
				return new Rect (column * widthRatio, 1 - (row + 1) * heightRatio, widthRatio, heightRatio);
			}

			// Falls back to the whole texture.
			return new Rect(0, 0, 1, 1);
		}
	}
}
