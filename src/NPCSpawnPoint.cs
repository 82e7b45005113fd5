/*
 * Spawns non-player characters that can be talked to. Each queued actor gets a proximity sensor
 * and an interaction component given the talk particle, and a spawn is attempted every frame.
 */
using UnityEngine;

public class NPCSpawnPoint : SpawnPoint
{
    public GameObject npcTalkParticle;
    
    protected override void OnQueueActorInstance(Actor actor)
    {
        base.OnQueueActorInstance(actor);
        
        actor.gameObject.AddComponent<ProximitySensor>();
        actor.gameObject.AddComponent<NPCInteractable>().SpawnTalkParticle(npcTalkParticle);
    }
    
    void OnDrawGizmos()
    {
        Gizmos.color = new Color(1.0f, 0.5f, 1.0f, 0.25f);
        Gizmos.DrawSphere(transform.position, 0.5f);
    }
    
    private void Update()
    {
        TrySpawn();
    }
}
