/*
 * Abstract component base whose subclasses define their own Enter and Exit steps.
 */
using UnityEngine;

public abstract class GameState : MonoBehaviour
{
    public abstract void Enter();
    public abstract void Exit();
}
