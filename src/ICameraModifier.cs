/*
 * Interface for a modifier that applies its changes to a given Transform.
 */
using UnityEngine;

public interface ICameraModifier
{
    void Apply(Transform a_transform);
}
