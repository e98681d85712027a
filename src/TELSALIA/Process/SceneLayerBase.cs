/*
 * Forms one entry in a linked stack of scene layers, each with its own StateStack. A layer's Tick
 * runs its state machine, whose states may call PushLayer, PullLayer or SwapLayer to change which
 * layer Tick returns; the owning frame adopts that value as its top. Layers removed by PullLayer
 * or SwapLayer go into a static queue shared by all layers. The next Tick of any layer drains that
 * queue by calling OnLeave and destroying auto-delete GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;
using TELSALIA.Foundation;

namespace TELSALIA.Process
{
    public class SceneLayerBase : MonoBehaviour
    {
        SceneLayerBase _tickLayer;

        SceneLayerBase _prevLayer;

        bool _isTopMost;

        bool _needsDive;

        /// <summary>
        /// Defaults to true: a removed layer's GameObject is destroyed when the removal queue is
        /// drained.
        /// </summary>
        bool _needsAutoDelete = true;

        StateStack _automaton = new StateStack();

        public bool IsAutoDelete { get { return _needsAutoDelete; } }

        public bool NeedsAutoDelete { set { _needsAutoDelete = value; } }

        protected SceneLayerBase TickLayer { get { return _tickLayer; } set { _tickLayer = value; } }

        public SceneLayerBase PrevLayer { get { return _prevLayer; } private set { _prevLayer = value; } }

        public bool IsTopMost { get { return _isTopMost; } private set { _isTopMost = value; } }

        bool IsDive { get { return _needsDive; } }

        bool NeedsDive { set { _needsDive = value; } }

        /// <summary>
        /// The base ignores argv and only resets the state machine; SceneModel.InstantiateLayer
        /// calls this right after instantiating the layer.
        /// </summary>
        public virtual void Initialize(params object[] argv)
        {
            Reset();
        }

        protected virtual void Reset()
        {
            Sm.Clear();
        }

        /// <summary>
        /// Static and shared by every layer, so a removal queued by one layer is finished by
        /// whichever layer ticks next.
        /// </summary>
        static List<SceneLayerBase> _removedLayers = new List<SceneLayerBase>();

        protected StateStack Automaton { get { return _automaton; } }

        protected StateStack Sm { get { return _automaton; } }

        public virtual void OnEnter()
        {
        }

        public virtual void OnLeave()
        {
            Reset();
        }

        public virtual SceneLayerBase Tick()
        {
            // Defaults the return value to this layer; Push, Pull or Swap calls made by states
            // during Sm.Update overwrite it.
            TickLayer = this;

            NeedsDive = false;

            Sm.Update();

            // IsDive is cleared at the start of every Tick. If a state sets it during Sm.Update,
            // the layer below also ticks this frame, and its return value is ignored.
            if (IsDive && (PrevLayer != null))
            {
                PrevLayer.Tick();
            }

            // Drained after the state update, so a layer that pulls or swaps itself this tick gets
            // OnLeave, which clears its states, before Tick returns.
            for (int n = 0; n < _removedLayers.Count; n++)
            {
                var layer = _removedLayers[n];

                layer.OnLeave();

                if (layer.IsAutoDelete && layer.gameObject != null)
                {
                    Destroy(layer.gameObject);
                }
            }
            _removedLayers.Clear();

            return TickLayer;
        }

        /// <summary>
        /// OnEnter runs before PrevLayer and the parent are set. Passing null makes Tick return
        /// null, which leaves the frame with no current layer.
        /// </summary>
        public virtual void PushLayer(SceneLayerBase nextLayer)
        {
            if (nextLayer != null)
            {
                nextLayer.OnEnter();

                nextLayer.PrevLayer = this;
                nextLayer.IsTopMost = true;
                nextLayer.transform.parent = transform;
            }

            TickLayer = nextLayer;
            IsTopMost = false;
        }

        /// <summary>
        /// Hands the top to the layer below by returning it from Tick. This layer is unlinked and
        /// queued; its OnLeave and destruction wait until the queue is drained.
        /// </summary>
        public virtual void PullLayer()
        {
            if (PrevLayer != null)
            {
                PrevLayer.IsTopMost = true;
            }

            TickLayer = PrevLayer;

            PrevLayer = null;
            IsTopMost = false;

            _removedLayers.Add(this);
        }

        /// <summary>
        /// The new layer takes this layer's place, with the same PrevLayer and the same transform
        /// parent, so it sits beside this one in the hierarchy rather than under it.
        /// </summary>
        public virtual void SwapLayer(SceneLayerBase nextLayer)
        {
            if (nextLayer != null)
            {
                nextLayer.OnEnter();

                nextLayer.PrevLayer = PrevLayer;
                nextLayer.IsTopMost = true;
                nextLayer.transform.parent = transform.parent;
            }

            TickLayer = nextLayer;
            PrevLayer = null;
            IsTopMost = false;

            _removedLayers.Add(this);
        }

        /// <summary>
        /// Pops itself and the state under it, then returns Continue so the newly exposed state
        /// runs in the same Update. With base, A, B, StatePull on the stack, A ticks next.
        /// </summary>
        protected StateStackResult StatePull()
        {
            Sm.Pull();
            Sm.Pull();

            return StateStackResult.Continue;
        }

        /// <summary>
        /// Decrements before checking, so PushStateWaitForFrames(2) pops on the second tick, and 0
        /// or less pops on the first.
        /// </summary>
        protected StateStackResult StateWaitForFrames()
        {
            Sm.Count--;
            if (Sm.Count <= 0) Sm.Pull();

            return StateStackResult.Exit;
        }

        protected void PushStateWaitForFrames(int frames)
        {
            Sm.Push(StateWaitForFrames, count: frames, label: null);
        }

        /// <summary>
        /// Behaves exactly like the real-seconds wait.
        /// </summary>
        protected StateStackResult StateWaitForSeconds()
        {
            return StateWaitForRealSeconds();
        }

        protected void PushStateWaitForSeconds(float seconds)
        {
            Sm.Push(StateWaitForSeconds, timer: seconds, label: null);
        }

        protected StateStackResult StateWaitForRealSeconds()
        {
            Sm.Timer -= Director.RealTime;
            if (Sm.Timer <= Mathf.Epsilon) Sm.Pull();

            return StateStackResult.Exit;
        }

        protected void PushStateWaitForRealSeconds(float seconds)
        {
            Sm.Push(StateWaitForRealSeconds, timer: seconds, label: null);
        }

        protected StateStackResult StateWaitForDeltaSeconds()
        {
            // When Director.TimeScale is zero or below, the wait ends at once instead of counting
            // down.
            if (Director.TimeScale <= Mathf.Epsilon)
            {
                Sm.Pull();
                return StateStackResult.Exit;
            }

            Sm.Timer -= Director.DeltaTime;
            if (Sm.Timer <= Mathf.Epsilon) Sm.Pull();

            return StateStackResult.Exit;
        }

        protected void PushStateWaitForDeltaSeconds(float seconds)
        {
            Sm.Push(StateWaitForDeltaSeconds, timer: seconds, label: null);
        }

        /// <summary>
        /// Calls LoadScene once, on the entry's first tick, with a fixed 0.5; the state then keeps
        /// yielding and stays on the stack.
        /// </summary>
        protected virtual StateStackResult StateTransition()
        {
            if (Sm.Began)
            {
                TransitionController.Instance.LoadScene(Sm.Label, 0.5f);
            }

            return StateStackResult.Yield;
        }

        protected void PushStateTransition(string level)
        {
            Sm.Push(StateTransition);

            // Set after Push because Label writes the new top entry.
            Sm.Label = level;
        }
    }
}
