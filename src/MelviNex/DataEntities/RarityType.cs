/*
 * Editable rarity record with name and icon references, flags for store, trash, common and
 * identification, an integer modifiers value and a colour code.
 */
using System;
using System.Xml.Serialization;
using Core.Data.Entities;
using Core.Data.Annotations;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Rarities")]
	public class RarityType : RootEntity 
	{
		
		[DisplayName("Name")]
		public EntityRef<StringType> name;
		[DisplayName("In Store")]
		public bool inStore = true;
		[DisplayName("Is Trash?")]
		public bool isTrash;
    [DisplayName("Is Common?")]
    public bool isCommon;
		[DisplayName("Modifiers")]
		public int modifiers;
		[DisplayName("Requires Ident")]
		public bool requiresIdent;
		[DisplayName("Colour Code")]
		public string colourCode;
		[DisplayName("Icon")]
		public EntityRef<IconType> icon;

		public RarityType(){}

    /// <summary>
    /// Returns the entity id of the referenced name string, not its text. When that id is null or
    /// empty, it falls back to this rarity's own entity id.
    /// </summary>
    public override string ToString()
    {
      if (!string.IsNullOrEmpty(name.entityId))
      {
        return name.entityId;
      }
      else
      {
        return entityId;
      }
    }
  }
}
