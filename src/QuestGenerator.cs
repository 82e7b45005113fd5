/*
 * Holds the inputs for building one quest and drives it through generation, map loading and
 * population. The live generator is exposed through a static Instance until Done clears it.
 * Generate must run first, because Load and PopulateMap do nothing before it.
 */
using System;
using UnityEngine;
using MelviNex.GameState.Entities;

[Serializable]
public class QuestGenerator
{   
    public static QuestGenerator Instance;
    public PlayerProfile profile;
    public CharacterData character;
    public ManifestCard manifest;
    public QuestData questData;
    
    public int generateSeed;
    public int populateSeed;
    
    Quest m_questInstance;
    
    public QuestGenerator(
        PlayerProfile profile, 
        CharacterData character, 
        ManifestCard manifest,
        QuestData questData)
    {
        this.profile = profile;
        this.character = character;
        this.manifest = manifest;
        this.questData = questData;
        // Random.Range with integers excludes int.MaxValue, so both seeds lie from 0 up to
        // int.MaxValue minus one.
        this.generateSeed = UnityEngine.Random.Range(0, int.MaxValue);
        this.populateSeed = UnityEngine.Random.Range(0, int.MaxValue);
        
        Instance = this;
    }
    
    public void Generate()
    {
        // We always use the same level gen seed. That way you can know what a level will look like if you replay it
        UnityEngine.Random.seed = generateSeed;
        
        // Each call replaces any earlier quest instance with a new one.
        m_questInstance = questData.quest.entity.InstantiateQuest();
        m_questInstance.CookQuest(profile, character, manifest, questData);
    }
    
    public void Load()
    {
        if (m_questInstance != null)
        {
            m_questInstance.LoadMap();
        }
    }
    
    public void PopulateMap()
    {
        if (m_questInstance != null)
        {
            m_questInstance.PopulateMap();
        }
    }
    
    public void Done()
    {
        Instance = null;
    }
}
