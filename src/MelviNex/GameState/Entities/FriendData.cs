/*
 * Builds the snapshot of a player's profile that friends see: names, ids, a data set version and a
 * trimmed summary of each character holding only class, level and name. The parameterless
 * constructor leaves characters null, which PerformMaintenance accepts.
 */
using System;
using System.Collections.Generic;
using Core.Data.Entities;
using Core.Data.StateManager;
using MelviNex.DataEntities;

namespace MelviNex.GameState.Entities
{
  public class FriendData : IEntityContainer, IMaintainable
  {
    public List<FriendCharacterData> characters;
    public Guid profileId;
    public Guid publicToken;
    public string facebookId;
    public string firstName;
    public string lastName;
    public int dataSetVersion;

    public FriendData()
    {
    }

    public FriendData( PlayerProfile profile, Guid profileId, Guid publicToken, int profileDataSetVersion )
    {
      facebookId = profile.facebookId;
      firstName = profile.firstName;
      lastName = profile.lastName;
      dataSetVersion = profileDataSetVersion;
      this.publicToken = publicToken;
      this.profileId = profileId;

      // only a summary of each character is shared with friends
      characters = new List<FriendCharacterData>();
      // Each summary copies the class reference, level and name at construction, so later changes
      // to the profile are not reflected.
      foreach( CharacterData character in profile.characters )
      {
        characters.Add( new FriendCharacterData {
          characterClass = character.characterClass,
          level = character.level,
          name = character.name
        } );
      }
    }

    /// <summary>
    /// Always returns true. It only drops character summaries that are null or whose class no
    /// longer resolves, and never rejects the friend entry itself.
    /// </summary>
    public bool PerformMaintenance()
    {
      if( characters != null )
      {
        characters.RemoveAll( c => c == null || c.PerformMaintenance() == false );
      }
      return true;
    }

    public class FriendCharacterData : IEntityContainer, IMaintainable
    {
      public EntityRef<ClassType> characterClass;
      public int level;
      public string name;

      public bool PerformMaintenance()
      {
        if( characterClass == null || characterClass.isValidAndHasValue == false )
        {
          return false;
        }
        return true;
      }
    }
  }
}
