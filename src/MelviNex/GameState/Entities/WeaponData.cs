/*
 * Holds a saved weapon item that links to its weapon type and derives damage and speed figures
 * from it. The base stat properties read the type and fall back to 0 when the link holds no value.
 * Maintenance runs the base item checks, then rejects a null or unresolved type link. Damage and
 * speed start from the base stats, and matching attribute modifiers add multipliers only for
 * identified items.
 */
using System;
using System.Collections.Generic;
using Core.Data.Entities;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Modifiers;
using UnityEngine;

namespace MelviNex.GameState.Entities {
    [Serializable]
    public class WeaponData : ItemData {
        //------------
        public EntityRef<WeaponType> weaponType;
        //------------

        //------------
        public int baseDmg { get { return weaponType.hasValue? weaponType.entity.baseDmg : 0; } }
        public int rndDmg { get { return weaponType.hasValue? weaponType.entity.rndDmg : 0; } }
        public float speed { get { return weaponType.hasValue? weaponType.entity.speed : 0; } }
        public float range { get { return weaponType.hasValue ? weaponType.entity.range : 0; } }

        //------------
        public override Type InstanceType { get { return typeof(Weapon); } }
        //------------
        public WeaponData( EntityRef<WeaponType> weaponType, string name, RarityType rarity, IEnumerable<EntityRef<AttributeType>> attributes ) :
            base( weaponType.entity, name, rarity, attributes ) {
            this.weaponType = weaponType;
        }
        //------------
        public WeaponData() { }
        //------------
            

        //------------
        // base configures all the references
        public override bool PerformMaintenance() {
            // The base item checks must pass first, and a failure there skips the type checks.
            if ( !base.PerformMaintenance() ) return false;
            var wt = this.weaponType;
            if( wt == null ) {
                Core.Env.Logger.LogWarning( "Weapon Data has null type" );
                return false;
            }
            if( !wt.isValidAndHasValue ) {
                Core.Env.Logger.LogWarning( "Weapon Data broken link to type " + wt.entityId );
                return false;
            }
            return true;
        }

        //------------
        public override string ToString() {
            try {
                var s = name;
                if ( this.rarity != null ) {
                    s += " (" + rarity.entity.ToString() + ")";
                }
                // The range is printed only when the type resolves, e.g. baseDmg 4 and rndDmg 3
                // print "Damage: 4-7".
                if ( this.weaponType != null && this.weaponType.entity != null ) {
                    s += "\n  Damage: ";
                    s += weaponType.entity.baseDmg;
                    s += "-";
                    s += weaponType.entity.baseDmg + weaponType.entity.rndDmg;
                }
                s += "\n  Speed: ";
                s += speed;
                foreach ( var attrib in this.attributes ) {
                    s += "\n + ";
                    s += attrib.modifier.ToString();
                }
                return s;
                
            }catch ( Exception ) {
                return "ToString() error";
            }
        }

        //------------
        public void GetMinMaxDamage( out ModifiableFloat minDmg, out ModifiableFloat maxDmg ) {
            // The maximum is base plus random damage, e.g. baseDmg 4 and rndDmg 3 give 4 and 7
            // before modifiers.
            minDmg = this.baseDmg;
            maxDmg = minDmg + this.rndDmg;
            // Unidentified weapons keep the unmodified range.
            if ( isIdentified ) {            
                foreach ( var attr in this.attributes ) {                
                    ApplyModifierToDamage( attr.modifier, ref minDmg, ref maxDmg );
                }
            }
        }

        //------------
        public string GetDamageForDisplay() {
            ModifiableFloat min, max;
            this.GetMinMaxDamage( out min, out max );
            // Both ends are floored, so 4.9 and 7.6 show as "4 - 7".
            return String.Format( "{0} - {1}", Mathf.FloorToInt(min), Mathf.FloorToInt(max) );
        }

        //------------
        public ModifiableFloat GetSpeed() {
            // Only identified weapons get attack-speed multipliers; others return the base speed.
            var spd = (ModifiableFloat)this.speed;
            if( this.isIdentified) {
                attributes.ForEach( a => ApplyModifierToSpeed( a.modifier, ref spd ) );
            }
            return spd;
        }

        //------------
        public string GetSpeedForDisplay() {
            return ((ModifiableFloat)this.speed).Value.ToString( "F" );
        }

        //------------
        private static void ApplyModifierToDamage( ModifierType a_modifier, ref ModifiableFloat a_minDmg, ref ModifiableFloat a_maxDmg ) {
            // A flat attack-damage ratio scales both ends of the range by the same multiplier.
            if ( a_modifier is AttackDamageStatModifierType ) {
                var admod = a_modifier as AttackDamageStatModifierType;
                a_minDmg.AddMultiplier( admod.attackDamageRatio );
                a_maxDmg.AddMultiplier( admod.attackDamageRatio );
            } else if ( a_modifier is HitTriggerModifierType ) {
                var htmod = a_modifier as HitTriggerModifierType;
                // A hit trigger counts only at a chance of 1.0 or above, so a chance of 0.5 adds
                // nothing. Each instant-damage modifier it carries then scales both ends, and
                // other target modifiers are skipped.
                if ( htmod.chance >= 1.0f ) {
                    foreach ( var m in htmod.targetModifiers ) {
                        if ( m is DamageInstantModifierType ) {
                            var damod = m as DamageInstantModifierType;
                            a_minDmg.AddMultiplier( damod.damageRatio );
                            a_maxDmg.AddMultiplier( damod.damageRatio );
                        }
                    }
                }
            }
        }

        //------------
        private static void ApplyModifierToSpeed( ModifierType a_modifier, ref ModifiableFloat a_speed ) {
            // Only attack-speed stat modifiers change speed, and every other modifier type leaves
            // it as is.
            if ( a_modifier is AttackSpeedStatModifierType ) {
                var asmod = a_modifier as AttackSpeedStatModifierType;
                a_speed.AddMultiplier( asmod.attackSpeedRatio );
            }
        }
    }
}
