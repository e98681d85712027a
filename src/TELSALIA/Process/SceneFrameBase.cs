/*
 * Hosts a stack of scene layers on a Unity object and applies frame-wide settings in Awake. Layers
 * chain downward through PrevLayer, with CurrentLayer as the top. Each Tick passes control to the
 * top layer and adopts the layer it returns as the new top, so layers push, pull or swap
 * themselves by changing that return value. Ticking comes from Update when UpdateEnabled is set;
 * otherwise the frame is handed to Director.EnterSceneFrame. A StateStack provides timed waits and
 * scene transitions built from stacked states.
 */
using UnityEngine;
using TELSALIA.Foundation;

namespace TELSALIA.Process
{
    public class SceneFrameBase : MonoBehaviour
    {
        /// <summary>
        /// Read once in Awake to choose between ticking from Update and calling
        /// Director.EnterSceneFrame; changing UpdateEnabled later only switches Update's tick on or
        /// off.
        /// </summary>
        [SerializeField]
        bool _updateEnabled;
        [SerializeField]
        bool _multiTouch;

        public bool UpdateEnabled { get { return _updateEnabled; } set { _updateEnabled = value; } }

        SceneLayerBase _currentLayer;
        protected SceneLayerBase CurrentLayer
        {
            get { return _currentLayer; }
            private set { _currentLayer = value; }
        }

        /// <summary>
        /// A negative value leaves Director.TimeScale untouched in Awake.
        /// </summary>
        [SerializeField]
        float _timeScale = 1.0f;

        /// <summary>
        /// Zero or below leaves Application.targetFrameRate as it was.
        /// </summary>
        [SerializeField]
        int _targetFps = 30;

        [SerializeField]
        StateStack _automaton = new StateStack();

        protected StateStack Automaton { get { return _automaton; } }

        protected StateStack Sm { get { return _automaton; } }

        public float Dt { get { return Director.DeltaTime; } }

        protected virtual void Awake()
        {
            if (_timeScale >= 0.0f)
            {
                Director.TimeScale = _timeScale;
            }

            if (_targetFps > 0)
            {
                Application.targetFrameRate = _targetFps;
            }

            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Input.multiTouchEnabled = _multiTouch;

            // Portrait is the only orientation allowed for autorotation.
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;

            if (!UpdateEnabled)
            {
                Director.EnterSceneFrame(this);
            }
        }

        protected virtual void Update()
        {
            if (UpdateEnabled)
            {
                Tick();
            }
        }

        protected virtual void OnDestroy()
        {
            // Runs whatever UpdateEnabled was, pairing with the EnterSceneFrame call in Awake.
            Director.LeaveSceneFrame(this);
        }

        /// <summary>
        /// With a current layer, that layer's PushLayer links the new one above it (PrevLayer,
        /// parent transform, OnEnter). The first layer is parented under the frame and entered
        /// here. Either way the new layer becomes CurrentLayer at once, not on the next Tick.
        /// </summary>
        public virtual void PushLayer(SceneLayerBase layer)
        {
            if (CurrentLayer != null)
            {
                CurrentLayer.PushLayer(layer);
            }
            else
            {
                layer.transform.parent = transform;
                layer.OnEnter();
            }

            CurrentLayer = layer;
        }

        /// <summary>
        /// Walks from the top layer down through PrevLayer and returns the first layer of type
        /// TLayer, or null when none matches.
        /// </summary>
        public TLayer FindLayer<TLayer>() where TLayer : SceneLayerBase
        {
            SceneLayerBase layer = CurrentLayer;
            while (layer != null)
            {
                if (layer is TLayer)
                {
                    return layer as TLayer;
                }
                layer = layer.PrevLayer;
            }
            return default(TLayer);
        }

        /// <summary>
        /// Matches on the GameObject name, case-sensitive; SceneModel.InstantiatePrefab names
        /// clones after their prefab, so that name is the one to pass.
        /// </summary>
        public SceneLayerBase FindLayer(string layerName)
        {
            SceneLayerBase layer = CurrentLayer;
            while (layer != null)
            {
                if (string.Equals(layer.name, layerName))
                {
                    return layer;
                }
                layer = layer.PrevLayer;
            }
            return null;
        }

        public void DumpLayer()
        {
        }

        /// <summary>
        /// Lists layer names from the top down, one per line; with no layers it returns an empty
        /// string.
        /// </summary>
        public string DumpLayerString()
        {
            var s = string.Empty;
            var layer = CurrentLayer;
            while (layer != null)
            {
                s = s + layer.name + "\n";
                layer = layer.PrevLayer;
            }
            return s;
        }

        /// <summary>
        /// The top layer returns the layer that should lead next: itself normally, the new layer
        /// after PushLayer or SwapLayer, or its PrevLayer after PullLayer, which may be null.
        /// </summary>
        public virtual void Tick()
        {
            if (CurrentLayer != null)
            {
                CurrentLayer = CurrentLayer.Tick();
            }
        }

        /// <summary>
        /// Counts Sm.Timer down by Dt and pops itself at about zero: with Timer 0.1 and Dt 0.04 it
        /// pops on the third tick (0.06, 0.02, -0.02). Returning Yield ends this frame's Update
        /// after each tick.
        /// </summary>
        protected StateStackResult StateWaitDeltaTime()
        {
            var result = StateStackResult.Yield;

            Sm.Timer -= Dt;
            if (Sm.Timer <= Mathf.Epsilon) Sm.Pull();

            return result;
        }

        protected void PushStateWaitDeltaTime(float timer)
        {
            Sm.Push(StateWaitDeltaTime);
            Sm.Timer = timer;
        }

        /// <summary>
        /// Starts the load only on the entry's first tick, when Began is true, then keeps yielding
        /// so the state stays on the stack.
        /// </summary>
        protected StateStackResult StateTransition()
        {
            var result = StateStackResult.Yield;

            if (Sm.Began)
            {
                TransitionController.Instance.LoadScene(Sm.Label, Sm.Timer);
            }

            return result;
        }

        /// <summary>
        /// Label and Timer are set while the transition entry is still on top, because those
        /// setters write the top entry. The optional wait goes above it and runs first; when it
        /// pops, the transition ticks with Began still true and starts the load.
        /// </summary>
        protected void PushStateTransition(string sceneName, float duration = 0.5f, float wait = 0.5f)
        {
            Sm.Push(StateTransition);

            Sm.Label = sceneName;
            Sm.Timer = duration;

            if (wait > 0.0f)
            {
                PushStateWaitDeltaTime(wait);
            }
        }
    }
}
