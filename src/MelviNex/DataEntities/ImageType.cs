/*
 * An image entity backed by an icon sheet. Unlike IconType, it has no cell position and always
 * maps to the full texture.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;
using UnityEngine;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Images")]
	public class ImageType : RootEntity
	{
		[PrefabReference]
		[DisplayName("Icon Sheet")]
		public string iconSheet;

		#region Icon
		/// <summary>
		/// Resolves the sheet by name through AssetManager on each call.
		/// </summary>
		private IconSheet ResolveIconSheet()
		{
			return AssetManager.GetAsset<IconSheet>(iconSheet);
		}
		#endregion

		public override string ToString ()
		{
			return string.Format("{0}", entityId);
		}

		#region public interface
		public Material GetMaterial ()
		{
		    var icons = ResolveIconSheet();
		    // Yields null when the sheet is not found.
		    return icons != null ? icons.Material : null;
		}

		public Rect GetUVs ()
		{
			// Always returns the full 0..1 rectangle, because the image uses the whole texture.
			return new Rect(0, 0, 1, 1);
		}

		#endregion
	}
}
