/*
 * Reskins an actor model from data set in the inspector. Named child transforms get their renderer
 * materials swapped. Accessory prefabs are attached to the model's attach nodes, and item models
 * get a shared material. Light probes on spawned renderers are tied to the actor's light probe
 * anchor. The material-swapping overload finishes by calling ApplyAccessories, so a full reskin
 * replaces earlier accessories.
 */
using UnityEngine;
using System.Linq;

public class ActorSkin : MonoBehaviour {
    [SerializeField]
    private SkinNode[] m_skinNodes;
    [SerializeField]
    private SkinAccessory[] m_accessories;
    [SerializeField]
    private Material	m_itemMaterial;

    /// <summary>
    /// Nodes whose transform or renderer is missing are logged and skipped, so a partial match
    /// still skins the rest.
    /// </summary>
    public void ApplySkin(ActorModel a_actorModel) {
        foreach (SkinNode node in m_skinNodes) {
            Transform child = TransformUtility.FindChild(a_actorModel.transform, node.TransformName);
            if (child == null) {
                Debug.LogError("Could not find child transform " + node.TransformName +
                               " for " + a_actorModel.transform.name);
                continue;
            }
            if (child.renderer == null) {
                Debug.LogError("Could not find renderer on " + child.name);
                continue;
            }
            // Replaces the whole material array, so the node's array order maps onto the
            // renderer's material slots.
            child.renderer.materials = node.Materials;
        }
        ApplyAccessories(a_actorModel);
    }

    public void ApplySkin(Item a_item, ActorModel a_actorModel) {
        a_item.Material = m_itemMaterial;
    }

    /// <summary>
    /// The item material is applied before the anchor check, so renderers still get it when the
    /// anchor is missing; only the probe setup is skipped, with one warning per renderer.
    /// </summary>
    public void ApplySkin(ItemModel a_itemModel, ActorModel a_actorModel) {
        foreach (Renderer renderer in a_itemModel.GetComponentsInChildren<Renderer>()) {
            if(m_itemMaterial != null) {
                renderer.material = m_itemMaterial;
            }
            Transform lightProbeAnchor = a_actorModel.LightProbeAnchor;
            if (lightProbeAnchor == null) {
                Debug.LogWarning("Actorskin " + this.transform.name + " cannot find light probe anchor on " + a_actorModel.transform.name);
                continue;
            }
            renderer.useLightProbes = true;
            renderer.lightProbeAnchor = lightProbeAnchor;
        }
    }

    public void ApplyAccessories(ActorModel a_actorModel) {
        // Clears every child under accessory nodes first, so repeated calls don't stack
        // accessories; Unity defers Destroy to the end of the frame, so iterating the children
        // while destroying them is fine.
        foreach (ActorModel.AttachNode node in a_actorModel.attachNodes) {
            if (!node.isAccessoryNode) {
                continue;
            }
            foreach (Transform accessory in node.transform) {
                Destroy(accessory.gameObject);
            }
        }
        if (m_accessories == null) {
            return;
        }
        foreach (SkinAccessory accessory in m_accessories) {
            // Matches by name across all attach nodes, not just accessory ones; with duplicate
            // names the first match wins.
            ActorModel.AttachNode attachNode =
                a_actorModel.attachNodes.FirstOrDefault(n => n.name == accessory.NodeName);
            Transform parent = attachNode != null ? attachNode.transform : null;
            if (parent == null) {
                Debug.LogError("Could not find accessory node " + accessory.NodeName + " for " +
                               a_actorModel.transform.name);
                continue;
            }
            var prefabObject = Instantiate(accessory.Prefab) as GameObject;
            prefabObject.transform.parent = parent;
            // Resets the local transform so the prefab sits exactly at the node's origin with unit
            // scale.
            prefabObject.transform.localPosition = Vector3.zero;
            prefabObject.transform.localScale = Vector3.one;
            prefabObject.transform.localRotation = Quaternion.identity;

            Transform lightProbeAnchor = a_actorModel.LightProbeAnchor;
            if (lightProbeAnchor == null) {
                Debug.LogWarning("Actorskin " + this.transform.name + " cannot find light probe anchor on " + a_actorModel.transform.name);
                // The accessory stays attached but is left without light probe setup.
                continue;
            }
            prefabObject.renderer.useLightProbes = true;
            prefabObject.renderer.lightProbeAnchor = lightProbeAnchor;

            ProbeSpecLight probe = prefabObject.GetComponent<ProbeSpecLight>();
            if(probe != null) {
                probe.LightProbeAnchor = lightProbeAnchor;
            }
        }
    }

    [System.Serializable]
    private class SkinNode {
        [SerializeField]
        private Material[] m_materials;
        [SerializeField]
        private string m_transformName;
        public string TransformName {
            get { return m_transformName; }
        }

        public Material[] Materials {
            get { return m_materials; }
        }
    }

    [System.Serializable]
    private class SkinAccessory {
        [SerializeField]
        private GameObject m_prefab;
        [SerializeField]
        private string m_nodeName;

        public GameObject Prefab {
            get { return m_prefab; }
        }
        public string NodeName {
            get { return m_nodeName; }
        }
    }
}
