/*
 * Interface for getting and setting a render camera, with or without a camera argument.
 */
using UnityEngine;

public interface IUseCamera {
    void SetCamera();
    void SetCamera( Camera c );

    Camera RenderCamera
    {
        get;
        set;
    }

}
