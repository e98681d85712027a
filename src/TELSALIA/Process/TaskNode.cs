/*
 * Keeps a tree of update tasks built on BaseObject, with structural changes deferred to
 * OnEnterFrame. Append only queues a node in _waiting, and Kill only flags it. The parent's next
 * OnEnterFrame removes killed children, admits queued ones, re-sorts by priority when needed and
 * recurses. Tick runs OnUpdate over the tree, with non-negative priorities handled before negative
 * ones at each level. Parent links keep the Unity transform hierarchy in step with the task tree.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TELSALIA.Foundation;

namespace TELSALIA.Process
{
    public class TaskNode : BaseObject
    {
        [SerializeField]
        [HeaderAttribute("----- TaskNode")]
        protected int _priority;

        /// <summary>
        /// Set on every node queued by Append.
        /// </summary>
        [SerializeField]
        bool _slaveMode;

        protected bool _enabled = true;

        protected bool _killed;

        protected bool _needsSort;

        protected TaskNode _manager;

        protected TaskNode _parent;

        protected List<TaskNode> _children;

        protected List<TaskNode> _waiting;

        /// <summary>
        /// Static scratch list shared by all nodes; OnEnterFrame empties it before recursing, so
        /// nested calls start with it empty.
        /// </summary>
        static List<TaskNode> _removes = new List<TaskNode>();

        public int Priority
        {
            get { return _priority; }

            // Only a real change marks the parent for re-sorting, which happens on the parent's
            // next OnEnterFrame.
            set
            {
                if (_priority != value)
                {
                    _priority = value;

                    if (Parent != null)
                    {
                        Parent.NeedsSort = true;
                    }
                }
            }
        }

        public bool IsSlaveMode { get { return _slaveMode; } }

        protected bool SlaveMode { set { _slaveMode = value; } }

        public virtual bool Enabled { get { return _enabled; } set { SetActive(value); } }

        public bool IsKilled { get { return _killed; } }

        public bool NeedsSort { get { return _needsSort; } set { _needsSort = value; } }

        public TaskNode Manager { get { return _manager; } set { _manager = value; } }

        /// <summary>
        /// Also reparents the transform; null moves it to the scene root.
        /// </summary>
        public TaskNode Parent { get { return _parent; } private set { if (gameObject != null) { if (value == null) { transform.parent = null; } else { transform.parent = value.transform; } } _parent = value; } }

        public List<TaskNode> Children { get { return _children; } }

        /// <summary>
        /// Visible only if this node and every ancestor report visible.
        /// </summary>
        public override bool IsVisible
        {
            get
            {
                if (!base.IsVisible)
                    return false;

                if (Parent == null)
                    return true;

                return Parent.IsVisible;
            }
        }

        public virtual void OnEnter()
        {
        }

        /// <summary>
        /// Children are called with the default recursive true, so the whole subtree gets OnLeave.
        /// </summary>
        public virtual void OnLeave(bool recursive = true)
        {
            if (!recursive) return;

            if (Children == null) return;

            for (var n = 0; n < Children.Count; n++)
            {
                var task = Children[n];
                task.OnLeave();
            }
        }

        /// <summary>
        /// Runs three stages in order: drop killed children, admit queued ones, then sort and
        /// recurse. A node that has never had anything appended has no _waiting and stops after the
        /// first stage.
        /// </summary>
        public virtual void OnEnterFrame()
        {
            if (Children != null)
            {
                for (int n = 0; n < Children.Count; n++)
                {
                    var task = Children[n];
                    if (task.IsKilled)
                    {
                        _removes.Add(task);
                    }
                }
                if (_removes.Count > 0)
                {
                    for (int n = 0; n < _removes.Count; n++)
                    {
                        var task = _removes[n];
                        // The removed child and its subtree get OnLeave; the child then leaves the
                        // list and has its GameObject destroyed.
                        task.OnLeave();
                        task.RemoveFromParent();
                        // Cleared only after RemoveFromParent, which needs Parent to find the
                        // list.
                        task.Parent = null;
                        task.Discard();
                    }
                    _removes.Clear();
                }
            }

            if (_waiting == null) return;

            if (Children == null)
            {
                _children = new List<TaskNode>();
            }

            for (var n = 0; n < _waiting.Count; n++)
            {
                var task = _waiting[n];
                // A node killed while still queued is discarded without entering the tree or
                // getting OnEnter.
                if (!task.IsKilled)
                {
                    Children.Add(task);
                    task.Parent = this;
                    task.OnEnter();
                    NeedsSort = true;
                }
                else
                {
                    task.Discard();
                }
            }
            _waiting.Clear();
            if (NeedsSort)
            {
                // Sorts higher priority first, with ties going to the higher Id: priorities 5 and
                // 2 give 3, so 5 sorts ahead, and equal priorities with Ids 7 and 4 put 7 ahead.
                // The long casts keep the difference from overflowing, as with int.MaxValue minus
                // int.MinValue.
                Children.Sort((a, b) => {
                    long result = (long)a.Priority - (long)b.Priority;
                    if (result == 0)
                    {
                        result = a.Id - b.Id;
                    }
                    if (result > 0) return -1;
                    else if (result < 0) return 1;
                    return 0;
                });
                NeedsSort = false;
            }
            for (var n = 0; n < Children.Count; n++)
            {
                var task = Children[n];
                task.OnEnterFrame();
            }
        }

        public override void SetActive(bool value = true)
        {
            base.SetActive(value);

            _enabled = value;
        }

        /// <summary>
        /// Disabled or killed nodes skip themselves and their whole subtree. At each level the
        /// order is: own OnUpdate if priority is 0 or more, children with priority 0 or more, own
        /// OnUpdate if negative, then negative children, each in the order sorted by OnEnterFrame.
        /// </summary>
        public override void Tick(float dt)
        {
            base.Tick(dt);

            if (!Enabled) return;

            if (IsKilled) return;

            if (Priority >= 0)
            {
                OnUpdate(dt);
            }

            int n = 0, j = 0;

            if (Children != null)
            {
                // The child count is taken once and reused as the bound of the second pass.
                j = Children.Count;
                for (; n < j; n++)
                {
                    var task = Children[n];
                    if (task.Priority >= 0)
                    {
                        task.Tick(dt);
                    }
                }
            }

            if (_priority < 0)
            {
                OnUpdate(dt);
            }

            if (Children != null)
            {
                for (n = 0; n < j; n++)
                {
                    var task = Children[n];
                    if (task.Priority < 0)
                    {
                        task.Tick(dt);
                    }
                }
            }
        }

        public virtual int OnUpdate(float dt) { return 0; }

        public virtual void OnLeaveFrame()
        {
            if (Children != null)
            {
                for (var n = 0; n < Children.Count; n++)
                {
                    var task = Children[n];
                    task.OnLeaveFrame();
                }
            }
        }

        /// <summary>
        /// Only flags the node, and Tick and FindWithId skip it from then on; the parent's next
        /// OnEnterFrame does the actual removal.
        /// </summary>
        public virtual void Kill() { _killed = true; }

        protected virtual void Discard()
        {
            if (gameObject != null) Destroy(gameObject);
        }

        /// <summary>
        /// With a parent given, the item is queued on that parent instead. Either way it joins
        /// Children only at the next OnEnterFrame of the node that queued it.
        /// </summary>
        public virtual void Append(TaskNode item, TaskNode parent = null)
        {
            if (parent != null)
            {
                parent.Append(item, null);
            }
            else
            {
                item.SlaveMode = true;
                if (_waiting == null) _waiting = new List<TaskNode>();
                _waiting.Add(item);
            }
        }

        public void Remove(TaskNode item)
        {
            // Removal is deferred; the node is only killed here.
            item.Kill();
        }

        /// <summary>
        /// Leaves Parent set; OnEnterFrame clears it afterward.
        /// </summary>
        public void RemoveFromParent()
        {
            if (Parent != null)
            {
                Parent.Children.Remove(this);
            }
        }

        /// <summary>
        /// Searches depth-first. Ids of 0 or below never match, and a killed node hides its whole
        /// subtree.
        /// </summary>
        public TaskNode FindWithId(long id)
        {
            if (id <= 0) return null;

            if (IsKilled) return null;

            if (Id == id) return this;

            if (Children == null) return null;

            TaskNode hit = null;
            for (var n = 0; n < Children.Count; n++)
            {
                hit = Children[n].FindWithId(id);
                if (hit != null) break;
            }
            return hit;
        }

        /// <summary>
        /// Works pre-order: this node first if it is a TNode, then each child's subtree; killed
        /// nodes are included.
        /// </summary>
        public void Collection<TNode>(List<TNode> list) where TNode : TaskNode
        {
            var l = this as TNode;
            if (l != null)
            {
                list.Add(l);
            }
            if (Children != null)
            {
                for (var n = 0; n < Children.Count; n++)
                {
                    var task = Children[n];
                    task.Collection(list);
                }
            }
        }

        public void Dump() { }
    }
}
