/*
 * Interface for looking up a named attach node as a Transform.
 */
using UnityEngine;

public interface IAttachable {
    Transform FindAttachNode( string attachNodeName );

}
