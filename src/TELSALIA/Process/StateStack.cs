/*
 * A stack of state procedures driven once per frame by Update, which ticks the top state
 * repeatedly while it returns Continue and stops on any other result. Slot 0 holds a permanent
 * dummy state, so Index 1 means empty. Slots are Value objects reused between pushes rather than
 * reallocated. The forwarding properties (Phase, Count, Timer, Label, ExtraObject) read and write
 * the current top entry, so they must be set after the Push they belong to. The Yield helpers push
 * built-in waits that call an optional callback each tick until a count or timer runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TELSALIA.Foundation;

namespace TELSALIA.Process
{
    [Serializable]
    public class StateStack
    {
        /// <summary>
        /// Holds the state of one entry; the same Value object is reused each time its slot is
        /// pushed.
        /// </summary>
        [Serializable]
        public class Value
        {
            /// <summary>
            /// Bumped by Recycle on every Push into this slot; Tick compares it before and after
            /// running the process.
            /// </summary>
            ulong _cycleCount;
            Func<StateStackResult> _currentProc;
            Action _privateProc;
            int _tagId;
            bool _began = true;
            int _phase;
            int _count;
            float _timer;
            string _label = String.Empty;
            object _extra;

            ulong CycleCount { get { return _cycleCount; } set { _cycleCount = value; } }

            public Func<StateStackResult> CurrentProcess { get { return _currentProc; } set { _currentProc = value; } }

            public Action PrivateProcess { get { return _privateProc; } set { _privateProc = value; } }

            public int TagId { get { return _tagId; } set { _tagId = value; } }

            public bool Began { get { return _began; } set { _began = value; } }

            public int Phase { get { return _phase; } set { _phase = value; } }

            public int Count { get { return _count; } set { _count = value; } }

            public float Timer { get { return _timer; } set { _timer = value; } }

            public string Label { get { return _label; } set { _label = value; } }

            public object ExtraObject { get { return _extra; } set { _extra = value; } }

            /// <summary>
            /// Runs the process and then clears Began, unless the slot was re-pushed during the
            /// call, for example by Swap from inside the process. In that case the new process
            /// keeps Began true for its first tick. A null process counts as Exit.
            /// </summary>
            public StateStackResult Tick()
            {
                var resultCode = StateStackResult.Exit;

                if (CurrentProcess != null)
                {
                    var count = CycleCount;
                    resultCode = CurrentProcess();
                    if (CycleCount == count)
                    {
                        Began = false;
                    }
                }

                return resultCode;
            }

            public void Recycle()
            {
                CycleCount++;
            }

            public static Value Factory(Func<StateStackResult> proc = null)
            {
                var value = new Value();
                value.CurrentProcess = proc;
                return value;
            }
        }

        /// <summary>
        /// Only grows; Pull clears an entry's delegates and extra object but keeps the entry for
        /// the next Push.
        /// </summary>
        List<Value> _values = new List<Value>();

        int _index;

        Value _top;

        /// <summary>
        /// Caps consecutive Continue results within one Update; reaching the cap throws.
        /// </summary>
        static readonly int LoopThreshold = 1000;

        StateStack _next;

        public StateStack()
        {
            // The dummy base state returns Exit, so an empty stack ends Update at once.
            Push(DummyProc_);
        }

        List<Value> Values { get { return _values; } }

        int Index { get { return _index; } set { _index = value; } }

        Value Top { get { return _top; } set { _top = value; } }

        StateStack Next { get { return _next; } set { _next = value; } }

        public Func<StateStackResult> CurrentProcess { get { return Top.CurrentProcess; } }

        Action PrivateProcess { get { return Top.PrivateProcess; } set { Top.PrivateProcess = value; } }

        public int TagId { get { return Top.TagId; } }

        public bool Began { get { return Top.Began; } }

        public int Phase { get { return Top.Phase; } set { Top.Phase = value; } }

        public int Count { get { return Top.Count; } set { Top.Count = value; } }

        public float Timer { get { return Top.Timer; } set { Top.Timer = value; } }

        public string Label { get { return Top.Label; } set { Top.Label = value; } }

        public object ExtraObject { get { return Top.ExtraObject; } set { Top.ExtraObject = value; } }

        public bool IsEmpty() { return Index <= 1; }

        /// <summary>
        /// Clears slots 1 and up and points the top back at the dummy base; slot 0 is never cleared
        /// here.
        /// </summary>
        public void Clear()
        {
            for (int n = 1; n < Index; n++)
            {
                var value = Values[n];
                value.CurrentProcess = null;
            }
            Index = 1;
            SetTop_();
        }

        public void Init(
            Func<StateStackResult> proc = null,
            int phase = 0,
            int count = 0,
            float timer = 0.0f,
            string label = "",
            object extra = null
        )
        {
            Clear();
            if (proc != null)
            {
                Push(proc, phase, count, timer, label, extra);
            }
        }

        public void Push(
            Func<StateStackResult> proc,
            int phase = 0,
            int count = 0,
            float timer = 0.0f,
            string label = "",
            object extra = null
        )
        {
            // A new Value is created only when every existing slot is in use; otherwise the slot
            // at Index is reused and fully reset below.
            if (Index >= Values.Count)
            {
                Values.Add(Value.Factory(proc));
            }
            Index += 1;
            SetTop_();
            Top.CurrentProcess = proc;
            Top.PrivateProcess = null;
            Top.TagId = 0;
            Top.Began = true;
            Top.Phase = phase;
            Top.Count = count;
            Top.Timer = timer;
            Top.Label = label;
            Top.ExtraObject = extra;
            Top.Recycle();
        }

        /// <summary>
        /// Clears the popped slot's delegates and extra object, but leaves Phase, Count, Timer and
        /// Label until the next Push resets them. Pulling the base leaves Index at 0, and SetTop_
        /// throws.
        /// </summary>
        public void Pull()
        {
            Index = Index - 1;

            var value = Values[Index];

            value.CurrentProcess = null;
            value.PrivateProcess = null;
            value.ExtraObject = null;

            SetTop_();
        }

        /// <summary>
        /// Pull and Push land in the same slot, so its cycle count changes and a Swap made from
        /// inside a running state leaves Began true for the replacement.
        /// </summary>
        public void Swap(
            Func<StateStackResult> proc,
            int phase = 0,
            int count = 0,
            float timer = 0.0f,
            string label = "",
            object extra = null)
        {
            Pull();
            Push(proc, phase, count, timer, label, extra);
        }

        /// <summary>
        /// A state returning Continue lets the new top, whether freshly pushed or newly exposed,
        /// run in the same call; 1000 Continues in a row throw. Any other result ends the loop,
        /// after updating the chained Next stack if one is set.
        /// </summary>
        public void Update()
        {
            int n;
            for (n = 0; n < LoopThreshold; n++)
            {
                if (Top.Tick() != StateStackResult.Continue)
                {
                    if (Next != null)
                    {
                        Next.Update();
                    }
                    break;
                }
            }
            if (n >= LoopThreshold)
            {
                throw new Exception("StateStack: Process was interrupted.");
            }
        }

        /// <summary>
        /// Allows Index from 1 to 99, which is the base plus at most 98 pushed states; one more
        /// Push throws.
        /// </summary>
        void SetTop_()
        {
            if (Index < 1)
            {
                throw new Exception("StateStack: Stack is empty.");
            }

            if (Index > 99)
            {
                throw new Exception("StateStack: Too many state.");
            }

            Top = Values[Index - 1];
        }

        static StateStackResult DummyProc_() { return StateStackResult.Exit; }

        static void DummyCall_() { }

        /// <summary>
        /// Decrements first, calls the callback while Count is 0 or more, and pops at 0 or less.
        /// YieldWaitFrames(3) runs the callback three times and pops on the third tick; 0 pops at
        /// once with no call.
        /// </summary>
        StateStackResult WaitFrames_()
        {
            Count--;

            if (Count >= 0)
            {
                if (PrivateProcess != null) PrivateProcess();
            }

            if (Count <= 0) Pull();

            return StateStackResult.Yield;
        }

        /// <summary>
        /// PrivateProcess and Count are set after Push because they write the new top; a null
        /// callback becomes a no-op.
        /// </summary>
        public void YieldWaitFrames(
            int frames,
            Action call = null
        )
        {
            if (call == null)
            {
                call = DummyCall_;
            }
            Push(WaitFrames_);
            PrivateProcess = call;
            Count = frames;
        }

        /// <summary>
        /// The callback runs while Timer is still non-negative, before Director.RealTime is
        /// subtracted, so it also runs on the tick that ends the wait.
        /// </summary>
        StateStackResult WaitForRealSeconds_()
        {
            if (Timer >= 0.0f)
            {
                if (PrivateProcess != null) PrivateProcess();
            }

            Timer -= Director.RealTime;
            if (Timer <= Mathf.Epsilon) Pull();

            return StateStackResult.Yield;
        }

        public void YieldWaitForRealSeconds(
            float timer,
            Action call = null
        )
        {
            if (call == null)
            {
                call = DummyCall_;
            }
            Push(WaitForRealSeconds_);
            PrivateProcess = call;
            Timer = timer;
        }

        /// <summary>
        /// Works like the real-seconds wait but counts down by Director.DeltaTime.
        /// </summary>
        StateStackResult WaitForDeltaSeconds_()
        {
            if (Timer >= 0.0f)
            {
                if (PrivateProcess != null) PrivateProcess();
            }

            Timer -= Director.DeltaTime;
            if (Timer <= Mathf.Epsilon) Pull();

            return StateStackResult.Yield;
        }

        public void YieldWaitForDeltaSeconds(
            float timer,
            Action call = null
        )
        {
            if (call == null)
            {
                call = DummyCall_;
            }
            Push(WaitForDeltaSeconds_);
            PrivateProcess = call;
            Timer = timer;
        }
    }
}
