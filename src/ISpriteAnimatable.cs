/*
 * Interface for sprite animation stepped by time, with previous and next links.
 */
using UnityEngine;

public interface ISpriteAnimatable
{
    bool StepAnim(float time);
    ISpriteAnimatable prev { get; set; }
    ISpriteAnimatable next { get; set; }
}
