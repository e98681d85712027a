/*
 * Wraps a list of FieldStrip assets in a ScriptableObject so it can be serialized as one asset.
 * The indexer returns null for an out-of-range index instead of throwing, while Items hands out
 * the list itself for direct edits.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Giant.Scene.Runner
{
    /// <summary>
    /// FieldStrip クラスのリストをシリアライズできるようにラップしました。
    /// </summary>
    public class FieldStrips : ScriptableObject
    {
        [SerializeField] private List<FieldStrip> _items = new List<FieldStrip>();

        /// <summary>リスト</summary>
        public List<FieldStrip> Items { get { return _items; } }

        /// <summary>取得</summary>
        public FieldStrip this[int index]
        {
            get {
                if (index < 0 || index >= Items.Count) {
                    return null;
                }
                return Items[index];
            }
        }

        /// <summary>総数</summary>
        public int Count {
            get { return Items.Count; }
        }

    } // class FieldStrips
} // namespace Giant.Scene.Runner
