using UnityEngine;

/// <summary>
/// A defines space along the ground (xz plane) with a predefined area to spawn `SpawnPoint's in
/// </summary>
public class SpawnRegion : MonoBehaviour
{
    /// <summary>
    /// Footprint on the xz plane from local scale alone. Parent scale and y are ignored. Example:
    /// scale (4, 2, 3) gives 12.
    /// </summary>
    public float GetSpawnArea()
    {
        return transform.localScale.x * transform.localScale.z;
    }

    private void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Vector3 size = new Vector3(1f, 1f, 1f);
        Gizmos.color = new Color(1f, 0f, 0f, 0.25f);
        // A unit cube in local space, so the drawn box matches the area from GetSpawnArea.
        Gizmos.DrawCube(Vector3.zero, size);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Vector3 size = new Vector3(1f, 1f, 1f);
        Gizmos.color = new Color(1f, 0f, 0f, 1f);
        Gizmos.DrawWireCube(Vector3.zero, size);
    }
}
