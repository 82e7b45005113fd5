/*
 * Read-only string table entry that holds one text value, with a setter and a getter. When shown
 * as a string, it gives its entity id, not its text.
 */
using System;
using System.Xml.Serialization;
using Core.Data.Entities;
using Core.Data.Annotations;

namespace MelviNex.DataEntities
{
	[Serializable]
  [DisplayName("String Table")]
	[ReadOnly]
	public class StringType : RootEntity
	{
    [Ordered]
    [Expose]
    [DisplayName("String")]
		public string str;

    public StringType(){}

    public void SetString(string a_str) { str = a_str; }
    public string GetString() { return str; }

    public override string ToString()
    {
      return entityId;
    }
  }
}
