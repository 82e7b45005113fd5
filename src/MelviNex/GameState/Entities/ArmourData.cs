/*
 * Holds a saved armour item that adds a link to its armour type on top of the shared item data,
 * and derives the armour value shown to the player. Maintenance runs the base item checks first,
 * then rejects the item when the type link is null or no longer resolves. The armour figure starts
 * from the type's armourValue divided by 4. Only when the item is identified does each attribute's
 * armour ratio get added as a multiplier.
 */
using System;
using System.Collections.Generic;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Modifiers;

namespace MelviNex.GameState.Entities {
    [Serializable]
    public class ArmourData : ItemData {
        //------------
        public EntityRef<ArmourType> armourType;
        //------------

        //------------
        public override Type InstanceType { get { return typeof(Armour); } }
        //------------
        public ArmourData( EntityRef<ArmourType> armourType, string name, RarityType rarity, IEnumerable<EntityRef<AttributeType>> attributes ) :
            base( armourType.entity, name, rarity, attributes ) {
            // The base constructor received the resolved entity, while this field keeps the
            // reference itself so it can be saved and re-checked during maintenance.
            this.armourType = armourType;
        }

        //------------
        public ArmourData() { }
        //------------
        
        //------------
        // base configures all the references
        public override bool PerformMaintenance() {
            // The base checks must pass first, so the type checks never run on an item whose
            // shared references are already broken.
            if ( !base.PerformMaintenance() ) return false;
            var at = this.armourType;
            if( at == null ) {
                Core.Env.Logger.LogWarning( "Armour Data has null armour type" );
                return false;
            }
            // A non-null reference can still hold an id that no longer resolves, so the id is
            // logged to trace the missing type.
            if( !at.isValidAndHasValue ) {
                Core.Env.Logger.LogWarning( "Armour Data broken link to ArmourType " + at.entityId );
                return false;
            }
            return true;
        }

        //------------
        public override string ToString() {
            // Any exception while building the text returns a fixed message instead of propagating
            // out of ToString.
            try {
                var s = name;
                if ( this.rarity != null ) {
                    s += " (" + rarity.entity.ToString() + ")";
                }
                s += "\n  Armour Value: ";
                // This prints the unmodified base, e.g. armourValue 20 prints 5, and attribute
                // modifiers are listed below rather than folded into the number.
                s += this.armourType.entity.armourValue / 4f;
                foreach ( var attrib in this.attributes ) {
                    s += "\n + ";
                    s += attrib.modifier.ToString();
                }
                return s;
                
            }catch ( Exception ) {
                return "ToString() Error";
            }
            
        }        

        //------------
        private static void ApplyModifierToArmour( ModifierType a_modifier, ref ModifiableFloat a_armour ) {
            // Only armour-stat modifiers change the value, and every other modifier type is
            // ignored.
            if ( a_modifier is ArmourStatModifierType ) {
                var am = a_modifier as ArmourStatModifierType;
                a_armour.AddMultiplier( am.armourRatio );
            }
        }

        //------------
        public ModifiableFloat GetArmour() {
            var armour = (ModifiableFloat)( this.armourType.entity.armourValue/4f );
            // Unidentified items report only the base, so armourValue 20 yields 5 whatever
            // attributes they carry.
            if( this.isIdentified) {
                attributes.ForEach( a => ApplyModifierToArmour( a.modifier, ref armour ) );
            }
            return armour;
        }

        //------------
        public string GetArmourForDisplay() {
            return this.GetArmour().Value.ToString( "F" );
        }
    }
}
