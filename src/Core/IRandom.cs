/*
 * Interface that returns random values within a float range or an int range.
 */
using System;

namespace Core
{
    public interface IRandom
    {
        float Range(float min, float max);
        int Range(int min,int max);
    }
}
