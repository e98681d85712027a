/*
 * Stores a level strip as Length rows of integer cell IDs, kept row-major in one flat array. Each
 * row has Width + 3 columns: ground at 0, outer left at 1, Width part columns from 2, and outer
 * right last. Cells allocates the array lazily, and changing Length or Width drops it, which
 * erases every stored value. Row/column accessors return -1 for out-of-range reads and ignore
 * out-of-range writes. RecoverCount changes only when SetupRecoverCount is called, and GroupName
 * is cached until SheetNo or Length changes.
 */
using UnityEngine;
using System;

namespace Giant.Scene.Runner
{
    /// <summary>
    /// 生成する情報をセルデータで持つ
    /// 構造
    /// 000 000 000 ... 000 000 000 
    /// 000 000 000 ... 000 000 000 
    /// 000 000 000 ... 000 000 000 
    /// 000 000 000 ... 000 000 000 
    /// </summary>
    public class FieldStrip : ScriptableObject
    {
        /// <summary>
        /// This is not updated by cell writes; call SetupRecoverCount after editing cells.
        /// </summary>
        [SerializeField] private int _recoverCount = 0;
        /// <summary>
        /// The array is null until first accessed through Cells, or after a size change.
        /// </summary>
        [SerializeField] private int[] _cells      = null;
        [SerializeField] private int _sheetNo      = 1;
        [SerializeField] private int _length       = 50;
        [SerializeField] private int _width        = 7;

        /// <summary>グループ名</summary>
        private string _groupName = string.Empty;

        /// <summary>シートNo</summary>
        public int SheetNo {
            get { return _sheetNo; }
            // Only the cached name is cleared, so GroupName rebuilds with the new letter; the
            // cells are kept.
            set { _sheetNo = value; _groupName = string.Empty; }
        }

        /// <summary>セルデータの行数</summary>
        public int Length {
            get { return _length; }
            set {
                // Setting the same value keeps the cells; a different length discards all cell
                // data and the group name.
                if (value != _length) {
                    _length = value;
                    _groupName = string.Empty;
                    _cells = null;
                }
            }
        }
        
        /// <summary>セルデータの列数</summary>
        public int Width {
            get { return _width; }
            set {
                // The group name survives a width change, because it depends only on SheetNo and
                // Length.
                if (value != _width) {
                    _width = value;
                    _cells = null;
                }
            }
        }

        /// <summary>リカバリ設置数</summary>
        public int RecoverCount {
            get { return _recoverCount; }
            private set { _recoverCount = value; }
        }

        /// <summary>リカバリを持つ</summary>
        public bool HasRecover
        {
            get {
                return RecoverCount > 0;
            }
        }

        /// <summary>グループ名を取得する</summary>
        public string GroupName {
            get {
                if (string.IsNullOrEmpty(_groupName)) {
                    // SheetNo picks the letter and GroupNo the digit; for example, SheetNo 2 with
                    // Length 18 gives 'B' and 3, so "B3".
                    _groupName = ((char)('A' + (SheetNo - 1))) + GroupNo.ToString();
                }
                return _groupName;
            }
        }

        /// <summary>グループNoを取得する</summary>
        public int GroupNo {
            get {
                // The length bands are 21 or more for 4, 16–20 for 3, 11–15 for 2, and anything
                // shorter for 1.
                if(Length >= 21) {
                    return 4;
                }
                else if (Length >= 16) {
                    return 3;
                }
                else if (Length >= 11) {
                    return 2;
                }
                return 1;
            }
        }

        /// <summary>セル配列</summary>
        private int[] Cells {
            get {
                if (_cells == null) {
                    var length = _length;
                    // A non-positive length still allocates one row, but IndexAt_ checks _length,
                    // so every row is rejected anyway.
                    if (length <= 0) {
                        length = 1;
                    }

                    // For example, the defaults of 50 rows and width 7 give 50 × 10 = 500 cells.
                    var count = length * (2 + _width + 1);
                    if (count > 0) {
                        _cells = new int[count];
                    }
                    else {
                        // This happens only when _width is -3 or less; Cells then returns null.
                        _cells = null;
                    }
                }
                return _cells;
            }
        }

        /// <summary>
        /// 指定IDがリカバー関連か
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>結果</returns>
        public static bool IsRecoverId(int id) {
            return (id == 110 || id == 111);
        }

        /// <summary>
        /// 指定の行、列にあるセルのインデックスを取得する。
        /// また、列は地面と外側の2列を加味していないので注意すること。
        /// </summary>
        public int PartsIndexAt(int row, int col)
        {
            // Part column 0 maps to raw column 2; the returned flat index fits GetCellWithIndex
            // and SetCellWithIndex.
            return IndexAt_(row, 2 + col);
        }

        /// <summary>
        /// 指定の行、列にあるセルのインデックスを取得する
        /// </summary>
        private int IndexAt_(int row, int col)
        {
            if (row < 0 || row >= _length) {
                return -1;
            }

            // The column limit covers the ground, outer-left and outer-right columns as well as
            // the parts.
            if (col < 0 || col >= 2 + _width + 1) {
                return -1;
            }

            // For example, row 3, raw column 4 with width 7 gives 3 × 10 + 4 = 34.
            return row * (2 + _width + 1) + col;
        }

        /// <summary>
        /// 指定の行、列にあるセル値を取得する
        /// </summary>
        public int GetCellAt(int row, int col)
        {
            var i = IndexAt_(row, col);
            if (i < 0) {
                return -1;
            }
            return Cells[i];
        }

        /// <summary>
        /// インデックスから値を取得する
        /// </summary>
        public int GetCellWithIndex(int index)
        {
            if (index < 0) {
                return -1;
            }

            // Only negative indices are caught; an index past the end throws from the array
            // access.
            return Cells[index];
        }

        /// <summary>
        /// 指定の行、列のセルに値を設定する
        /// </summary>
        public void SetCellAt(int row, int col, int value)
        {
            var i = IndexAt_(row, col);
            if (i < 0) {
                return;
            }

            // Going through Cells allocates the array on the first write.
            Cells[i] = value;
        }

        /// <summary>
        /// インデックスから値を設定する
        /// </summary>
        public void SetCellWithIndex(int index, int value)
        {
            if (index < 0) {
                return;
            }

            Cells[index] = value;
        }

        /// <summary>
        /// 地面IDを取得する
        /// </summary>
        public int GetGroundId(int row)
        {
            return GetCellAt(row, 0);
        }

        /// <summary>
        /// 地面IDを設定する
        /// </summary>
        public void SetGroundId(int row, int value)
        {
            SetCellAt(row, 0, value);
        }

        /// <summary>
        /// 外側左側のパーツIDを取得する
        /// </summary>
        public int GetOutsideLeftId(int row)
        {
            return GetCellAt(row, 1);
        }

        /// <summary>
        /// 外側左側のパーツIDを設定する
        /// </summary>
        public void SetOutsideLeftId(int row, int value)
        {
            SetCellAt(row, 1, value);
        }

        /// <summary>
        /// パーツIDを取得する
        /// </summary>
        public int GetPartsId(int row, int col)
        {
            return GetCellAt(row, 2 + col);
        }

        /// <summary>
        /// パーツIDを設定する
        /// </summary>
        public void SetPartsId(int row, int col, int value)
        {
            SetCellAt(row, 2 + col, value);
        }

        /// <summary>
        /// 外側右側のパーツIDを取得する
        /// </summary>
        public int GetOutsideRightId(int row)
        {
            // The outer right is the last raw column, 2 + _width.
            return GetCellAt(row, 2 + _width);
        }

        /// <summary>
        /// 外側右側のパーツIDを設定する
        /// </summary>
        public void SetOutsideRightId(int row, int value)
        {
            SetCellAt(row, 2 + _width, value);
        }

        /// <summary>
        /// セルデータをクリアする
        /// </summary>
        public void Clear()
        {
            var cells = Cells;
            // This zeroes every column, including ground and outer columns, and allocates the
            // array if needed.
            for(int i= 0; i < cells.Length; ++i) {
                cells[i] = 0;
            }
        }

        /// <summary>
        /// リカバリ設置数をカウントする。
        /// </summary>
        public void SetupRecoverCount()
        {
            int c = 0;
            for(int row = 0; row < _length; ++row) {
                // Only part columns are scanned, so IDs in the ground or outer columns are never
                // counted.
                for(int col = 0; col < _width; ++col) {
                    var id = GetPartsId(row, col);
                    if (IsRecoverId(id)) {
                        ++c;
                    }
                }
            }
            
            RecoverCount = c;
        }

        /// <summary>
        /// 全ての要素をダンプする
        /// </summary>
        public void Dump()
        {
            var h = _length;
            var w = 2 + _width + 1;
            var s = string.Empty;
            for(int row = 0; row < h; ++row) {
                for(int col = 0; col < w; ++col) {
                    // GetCellAt is used with raw columns here, so the ground and outer columns
                    // appear in each line.
                    s += string.Format("{0:000} ", GetCellAt(row, col));
                }
                s += Environment.NewLine;
            }

            Debug.Log(s);
        }

    } // class FieldStrip
} // namespace Giant.Scene.Runner
