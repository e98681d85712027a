/*
 * A per-scene component that holds the main camera, the root TaskManager and a prefab table. It
 * builds GameObjects and scene layers from that table by key.
 */
using UnityEngine;
using TELSALIA.Foundation;

namespace TELSALIA.Process
{
    public class SceneModel : MonoBehaviour
    {
        [SerializeField]
        protected Camera _mainCamera;
        public Camera MainCamera { get { return _mainCamera; } }

        [SpaceAttribute(20.0f)]
        [SerializeField]
        protected TaskManager _rootTask;

        [SerializeField]
        PrefabMap _prefabs = new PrefabMap();

        public PrefabMap Prefabs { get { return _prefabs; } }

        public TaskManager RootTask { get { return _rootTask; } }

        public virtual void OnEnterFrame()
        {
        }

        public virtual void OnLeaveFrame()
        {
        }

        /// <summary>
        /// Returns null when the table gives no prefab for the key. The clone is renamed to the
        /// prefab's name, dropping Unity's "(Clone)" suffix; SceneFrameBase.FindLayer(string)
        /// matches on that name.
        /// </summary>
        public GameObject InstantiatePrefab(string key)
        {
            var prefab = Prefabs[key];
            if (prefab == null) return null;

            var go = GameObject.Instantiate(prefab);
            if (go == null) return null;

            go.name = prefab.name;
            return go;
        }

        /// <summary>
        /// A prefab without a TLayer component is destroyed at once and null is returned. Otherwise
        /// the layer is initialized with argv before return, so it is ready to push.
        /// </summary>
        public TLayer InstantiateLayer<TLayer>(string key, params object[] argv) where TLayer : SceneLayerBase
        {
            var go = InstantiatePrefab(key);
            if (go == null) return default(TLayer);
            
            var sceneLayer = go.GetComponent<TLayer>();
            if (sceneLayer == null)
            {
                GameObject.DestroyImmediate(go);
                return default(TLayer);
            }

            sceneLayer.Initialize(argv);
            return sceneLayer;
        }
    }
}
