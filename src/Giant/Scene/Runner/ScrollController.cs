/*
 * Streams a scrolling field of pooled objects. Two strip buffers of ground, part and side ids are
 * filled from randomly picked template strips, and their rows become ScrollObjects as the scroll
 * distance advances. Awake builds the difficulty-indexed record lists and the group-name queues
 * before the first buffer fill, since GenerateFieldStrip_ reads both, then calls Reset. Each Tick
 * advances Distance by the model's scroll speed, spawns every row between the previous and current
 * pointer, updates live objects, and then frees the objects queued by RemoveObject. A spawned
 * row's ground cell is zeroed, so each row spawns once per fill, and freed objects go back to
 * per-id pools that AllocateObject reuses.
 */
using UnityEngine;
using System.Collections.Generic;
using TELSALIA.Utility;
using TELSALIA.Foundation;
using TELSALIA.Process;
using TELSALIA.Media;
using Giant;
using Giant.MasterData;

namespace Giant.Scene.Runner {
    public class ScrollController : MonoBehaviour {
        [System.Serializable]
        public class FieldPrefabMapPair : InspectableKvp<int, GameObject> {}
        [System.Serializable]
        public class FieldPrefabMap : InspectableMap<int, GameObject, FieldPrefabMapPair> {}
        /// <summary>
        /// Hands out a group's strips in shuffled order. When the index passes the end, the list is
        /// shuffled in place and reading restarts at 0, so between shuffles each enqueued strip is
        /// returned once before any repeats.
        /// </summary>
        [System.Serializable]
        public class StripQueue {
            [SerializeField]
            List<FieldStrip> _strips = new List<FieldStrip>();
            /// <summary>
            /// Starts at int.MaxValue so that the very first Dequeue shuffles.
            /// </summary>
            [SerializeField]
            private int _index = int.MaxValue;
            // -------------------------------------------------- //
            public int Count{
                get{ return _strips.Count;}
            }
            // -------------------------------------------------- //
            public void Enqueue( FieldStrip strip){
                _strips.Add( strip);
            }
            public FieldStrip Dequeue(){
                // An empty queue yields null, and GenerateFieldStrip_ replaces null with the
                // zero-length default strip.
                if( Count <= 0){ return null; }
                if( _index >= Count){
                    // Each position is swapped with a random index from GenRand(0, Count).
                    for( int i = 0; i < Count; ++i){
                        int j = MathHelper.GenRand( 0, Count);
                        FieldStrip tmp = _strips[i];
                        _strips[i] = _strips[j];
                        _strips[j] = tmp;
                    }
                    _index = 0;
                }
                var strip = _strips[_index ++];
                return strip;
            }
        }
        /// <summary>
        /// Free lists keyed by id. A list is created on the first AllocateObject for that id, so
        /// FreeObject only pools ids that have been allocated.
        /// </summary>
        public class ObjectPool : Dictionary<int, List<ScrollObject>>{}

        [SerializeField]
        TheModel _model;
        [SerializeField]
        GameObject _poolNode;
        [SerializeField]
        FieldStrips _stripSamples;
        /// <summary>
        /// Zero-length strip used in place of any group that yields no strip.
        /// </summary>
        FieldStrip _stripDefault;
        [SerializeField]
        int _stripLength = 50;
        [SerializeField]
        int _stripWidth = 7;
        [SerializeField]
        FieldPrefabMap _fieldPrefabs = new FieldPrefabMap();
        bool _enabled = true;
        float _timeScale = 1.0f;
        /// <summary>
        /// Group number (strip index / 5) that _recoverTable was built for. It is -1 until the
        /// first build, which marks the first group.
        /// </summary>
        int _recoverPointer = -1;
        /// <summary>
        /// Required recovery-cell count for each strip of the current group of five, indexed by
        /// strip index % 5.
        /// </summary>
        int[] _recoverTable = new int[5]{ 0, 0, 0, 0, 0 };
        /// <summary>
        /// Ground id of the last spawned row, kept across calls so that a Ground row right after id
        /// 2 or 3 is spawned as id 4.
        /// </summary>
        int _lastGroundId = -1;
        /// <summary>
        /// Double buffer: strip index s is written to and read from buffer s &amp; 1, so one strip
        /// can be regenerated while the other is still being spawned.
        /// </summary>
        FieldStrip[] _stripBuffers = new FieldStrip[2];
        /// <summary>
        /// Last spawn pointer, a row number 32 rows ahead of Distance; the next Tick spawns from
        /// this row.
        /// </summary>
        int _lastPointer;
        ObjectPool _objectPool = new ObjectPool();
        List<ScrollObject> _scrollObjects = new List<ScrollObject>();
        /// <summary>
        /// Objects queued by RemoveObject, freed only at the end of Tick or in Reset.
        /// </summary>
        List<ScrollObject> _removeObjects = new List<ScrollObject>();
        /// <summary>
        /// Strip records grouped by Difficulty; list i holds difficulty i + 1.
        /// </summary>
        List<List<GiantStripRecord>> _stripSet = new List<List<GiantStripRecord>>();
        /// <summary>
        /// Sample strips grouped by GroupName.
        /// </summary>
        Dictionary<string, StripQueue> _stripMap = new Dictionary<string, StripQueue>();
        // -------------------------------------------------- //
        TheModel Model {
            get{ return _model; }
        }
        // -------------------------------------------------- //
        public bool IsEnabled {
            get{ return _enabled; }
        }
        bool Enabled {
            set{ _enabled = value; }
        }
        /// <summary>
        /// Multiplies dt in Tick; 0 stops scrolling and passes dt 0 to objects.
        /// </summary>
        public float TimeScale {
            get{ return _timeScale; }
            set{ _timeScale = value; }
        }
        /// <summary>
        /// Stored in the model, so anything reading Model.Distance sees the same value.
        /// </summary>
        public double Distance {
            get{ return Model.Distance; }
            set{ Model.Distance = value; }
        }
        // -------------------------------------------------- //
        void Awake (){
            // The default strip and both lookup tables must exist before GenerateFieldStrip_ runs
            // below.
            _stripDefault = ScriptableObject.CreateInstance<FieldStrip>();
            _stripDefault.Length = 0;
            SetupStripSet_();
            SetupStripMap_();
            // Both buffers get a first fill with strip index 0 and no recovery requirement; Reset
            // then overwrites buffer 0.
            for( int i = 0; i < _stripBuffers.Length; ++i){
                _stripBuffers[i] = ScriptableObject.CreateInstance<FieldStrip>();
                _stripBuffers[i].Length = _stripLength;
                _stripBuffers[i].Width = _stripWidth;
                GenerateFieldStrip_( _stripBuffers[i], 0, 0);
            }
            Reset ();
        }
        void Update () {
        }
		public void SetEnable( bool value = true){
            Enabled = value;
		}
        /// <summary>
        /// Returns every live and queued object to its pool, turns buffer 0 into plain ground rows,
        /// restarts at Distance 50 and spawns rows 0 to 82, so the field is populated before
        /// scrolling starts.
        /// </summary>
        public void Reset(){
			_recoverPointer = -1;
            // RemoveObject only queues, so the actual freeing happens in the loop after the live
            // list is cleared.
            for( int i = 0; i < _scrollObjects.Count; ++ i){
                var obj = _scrollObjects[i];
                RemoveObject( obj);
            }
            _scrollObjects.Clear ();
            for( int i = 0; i < _removeObjects.Count; ++i){
                var obj = _removeObjects[i];
                FreeObject( obj);
            }
            _removeObjects.Clear();
			var stripBuffer = _stripBuffers[0];
			stripBuffer.Clear();
			// Every row of buffer 0 gets the Ground id, so each opening row spawns ground.
			for( int i = 0; i < stripBuffer.Length; ++i){
				stripBuffer.SetGroundId( i, LandformId.Ground);
			}
            Distance = 50;
            // Rows 0 to 82 reach into strip 1, so this call also regenerates buffer 1 and builds
            // the first recovery table.
            GenerateObjects_( 0, 82 );
            _lastPointer = 82;
            SetEnable( true);
            // A zero-length Tick: Distance stays 50, the pointer stays 82 and row 82 is already
            // spawned, so it only calls OnUpdate(0) on every live object. The controller is then
            // left disabled until SetEnable.
            Tick( 0);
            SetEnable( false);
        }
        /// <summary>
        /// Returns 0 in every case, including when disabled.
        /// </summary>
        public int Tick( float dt) {
            if( ! IsEnabled){ return 0; }
            double k_distance_rate = 1;
            dt *= _timeScale;
            int prevPointer = _lastPointer;
            Distance += Model.ScrollSpeed * dt;
            // Spawning runs 32 rows ahead of Distance, one row per unit; e.g. Distance 50 gives
            // pointer 82.
            int currPointer = (int)( Distance / k_distance_rate) + 32;
            _lastPointer = currPointer;
            // Both ends are inclusive, so the previous pointer's row is visited again, but its
            // ground cell is already zeroed and nothing respawns.
            GenerateObjects_( prevPointer, currPointer);
            for( int i = 0; i < _scrollObjects.Count; ++ i){
                var obj = _scrollObjects[i];
                obj.OnUpdate(dt);
            }
            // Freeing waits until after the update loop, so removals don't change _scrollObjects
            // while it is being walked.
            for( int i = 0; i < _removeObjects.Count; ++i){
                var obj = _removeObjects[i];
                FreeObject( obj);
            }
            _removeObjects.Clear();
            return 0;
        }
        /// <summary>
        /// Spawns rows prevPointer through currPointer from the strip buffers. Before that it
        /// refreshes the recovery table when a new group of five strips begins, and regenerates the
        /// buffer for the strip that currPointer entered.
        /// </summary>
        void GenerateObjects_( int prevPointer, int currPointer){
            double k_distance_rate = 1;
            int prevStripIndex = prevPointer / _stripLength;
            int currStripIndex = currPointer / _stripLength;
            // With 50-row strips a group spans 250 rows. In the first group, first = 1 keeps slot
            // 0 out of the draw, so strip 0 never gets a requirement. For example, at difficulty 2
            // slots 1 and 2 are set to 1 and then shuffled over slots 1 to 4.
            if( _recoverPointer != currStripIndex / 5){
                int len = _recoverTable.Length;
                for( int i = 0; i < len; ++i){
                    _recoverTable[i] = 0;
                }
                int first = 0;
                if( _recoverPointer < 0){
                    first = 1;
                }
                if( Model.Difficulty == 1){
                    _recoverTable[first] = 1;
                }else{
                    _recoverTable[first] = 1;
                    _recoverTable[first+1] = 1;
                }
                // Only slots from first onward take part in the shuffle.
                for( int i = first; i < len; ++i){
                    int n = MathHelper.GenRand( first, len);
                    int tmp = _recoverTable[ i];
                    _recoverTable[ i] = _recoverTable[ n];
                    _recoverTable[ n] = tmp;
                }
                _recoverPointer = currStripIndex / 5;
            }
            // Only one strip is regenerated per call: the strip of currPointer, written into
            // buffer currStripIndex & 1.
            if( prevStripIndex != currStripIndex){
                GenerateFieldStrip_( _stripBuffers[currStripIndex & 1], currStripIndex, _recoverTable[ currStripIndex % 5]);
            }
            int pointer = prevPointer;
            for( int s = 0; s <= currPointer - prevPointer; ++s, ++pointer){
                // Equals (pointer / _stripLength) % 2, matching the buffer chosen by strip index &
                // 1; e.g. pointer 82 with length 50 reads row 32 of buffer 1.
                int stripIndex = (pointer % (_stripLength * 2)) / _stripLength;
                int areaIndex = pointer % _stripLength;
                var worldPos = new Vector3( 0, 0, (float)(pointer * k_distance_rate));
                var stripBuffer = _stripBuffers[ stripIndex & 1];
                int id = stripBuffer.GetGroundId( areaIndex);
                // Rows with no ground id are skipped whole, including their parts and side
                // objects.
                if( id > 0){
                    if( id == LandformId.Ground){
                        if( _lastGroundId == 2 || _lastGroundId == 3){
                            id = 4;
                        }
                    }
                    _lastGroundId = id;
                    // Zeroing the ground cell marks the row as spawned.
                    stripBuffer.SetGroundId( areaIndex, 0);
                    ScrollObject fieldGround = AllocateObject( id);
                    if( fieldGround != null){
                        fieldGround.transform.localPosition = worldPos;
                    }
                    // nextIsRecovery is kept per row. After an id-100 cell it adds an id-101
                    // object at each later column, until a cell with id 102 clears it.
                    bool nextIsRecovery = false;
                    for( int w = 0; w < _stripWidth; ++w){
                        // Columns are centred on x = 0; with width 7 they run from -3 to 3.
                        worldPos.x = -3 + w;
                        id = stripBuffer.GetPartsId( areaIndex, w);
                        if( id == 102){
                            nextIsRecovery = false;
                        }
                        ScrollObject fieldParts = AllocateObject( id);
                        if( fieldParts != null){
                            fieldParts.transform.localPosition = worldPos;
                            if( id == 120){
                                // Id 120 is pushed further ahead by 5 times (pointer - Distance) /
                                // ScrollSpeed; e.g. pointer 82, Distance 50 and speed 10 add 16 to
                                // z.
                                fieldParts.transform.localPosition = worldPos + new Vector3( 0, 0, (float)(5 * (pointer - Distance) / Model.ScrollSpeed));
                            }else if( id == 130){
                                // Ids 130 and 131 also get an id-121 object one unit ahead, which
                                // is passed to the fetched component's SetMissile.
                                var missile = AllocateObject( 121);
                                if( missile != null){
                                    missile.transform.localPosition = worldPos + new Vector3( 0 , 0, 1);
                                    var launcher = fieldParts.GetComponent<ScrollObj131>();
                                    var mi = missile.GetComponent<ScrollObj121>();
                                    launcher.SetMissile( mi);
                                }
                            }else if( id == 131){
                                var missile = AllocateObject( 121);
                                if( missile != null){
                                    missile.transform.localPosition = worldPos + new Vector3( 0 , 0, 1);
                                    var launcher = fieldParts.GetComponent<ScrollObj130>();
                                    var mi = missile.GetComponent<ScrollObj121>();
                                    launcher.SetMissile( mi);
                                }
                            }
                        }
                        if( nextIsRecovery){
                            fieldParts = AllocateObject( 101);
                            if( fieldParts != null){
                                fieldParts.transform.localPosition = worldPos;
                            }
                        }
                        if( id == 100){
                            nextIsRecovery = true;
                        }
                    }
                    // Only ids 106 and 140 are placed at the sides: on the left at x -6 or -8 with
                    // Direction 1, on the right at x 6 or 8 with Direction -1. Other non-zero ids
                    // are ignored.
                    id = stripBuffer.GetOutsideLeftId( areaIndex);
                    if( id != 0){
                        if( id == 106){
                            var obj = AllocateObject( id);
                            obj.Direction = 1;
                            worldPos.x = -6;
                            obj.transform.localPosition = worldPos;
                        }else if( id == 140){
                            var obj = AllocateObject( id);
                            obj.Direction = 1;
                            worldPos.x = -8;
                            obj.transform.localPosition = worldPos;
                        }
                    }
                    id = stripBuffer.GetOutsideRightId( areaIndex);
                    if( id != 0){
                        if( id == 106){
                            var obj = AllocateObject( id);
                            obj.Direction = -1;
                            worldPos.x = 6;
                            obj.transform.localPosition = worldPos;
                        }else if( id == 140){
                            var obj = AllocateObject( id);
                            obj.Direction = -1;
                            worldPos.x = 8;
                            obj.transform.localPosition = worldPos;
                        }
                    }
                    // Distance markers appear at rows 150, 250, 350 and so on. The label shows
                    // (pointer - 50) * 10 with the current culture's group separator; e.g. row 150
                    // gives "-1,000m-" under comma grouping.
                    if( pointer >= 100 && (pointer % 100) == 50){
                        float charWidth = 0.8f;
                        var distanceString = "-" + ((pointer - 50) * 10).ToString("N0") + "m-";
                        // Labels are centred at 0.8 units per character and trimmed by half a
                        // character when wider than 6. "-1,000m-" has 8 characters, so 6.4 is
                        // trimmed to 6.0 and the first character sits at -2.6.
                        float distanceStringWidth = distanceString.Length * charWidth;
                        if( distanceStringWidth > 6){
                            distanceStringWidth -= charWidth * 0.5f;
                        }
                        float distanceStringLeft = distanceStringWidth * -0.5f + charWidth * 0.5f;
                        for( int j = 0; j < distanceString.Length; ++ j){
                            worldPos.x = distanceStringLeft;
                            distanceStringLeft += charWidth;
                            ScrollObject obj = null;
                            if( distanceString[j] == 'm'){
                                obj = AllocateObject( 170);
                            }else if( distanceString[j] == ','){
                                obj = AllocateObject( 171);
                                // A comma pulls the following character 0.4 units closer.
                                distanceStringLeft -= 0.4f;
                            }else if( distanceString[j] == '-'){
                                obj = AllocateObject( 172);
                            }else{
                                // Digits map to ids 160 to 169.
                                obj = AllocateObject( 160 + (distanceString[j] - '0'));
                            }
                            obj.transform.localPosition = worldPos + Vector3.forward * 0.5f;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reuses the oldest pooled object for the id or instantiates its prefab. It then resets
        /// the object, binds it to the model and this controller, parents it here, activates it and
        /// adds it to the live list. Returns null for ids &lt;= 0, when no prefab is found, or when
        /// the instance has no ScrollObject.
        /// </summary>
        public ScrollObject AllocateObject( int id){
            if( id <= 0){ return null; }
            ScrollObject ret = null;
            List<ScrollObject> pool;
            if( ! _objectPool.TryGetValue( id, out pool)){
                pool = new List<ScrollObject>();
                _objectPool.Add( id, pool);
            }
            if( pool.Count > 0){
                ret = pool[0];
                pool.RemoveAt( 0);
            }else{
                var prefab = _fieldPrefabs[id];
                if( prefab != null){
                    var instance = Instantiate<GameObject>( prefab);
                    instance.name = prefab.name;
                    ret = instance.GetComponent<ScrollObject>();
                }
            }
            if( ret != null){
                ret.Reset();
                ret.Model = Model;
                ret.Controller = this;
                ret.Id = id;
                ret.transform.parent = transform;
                ret.gameObject.SetActive( true);
                _scrollObjects.Add( ret);
            }
            return ret;
        }
        /// <summary>
        /// Parks the object under _poolNode, inactive at the origin, takes it off the live list and
        /// returns it to the pool for its Id.
        /// </summary>
        void FreeObject( ScrollObject freeObject){
            freeObject.transform.parent = _poolNode.transform;
            freeObject.transform.localPosition = Vector3.zero;
            freeObject.gameObject.SetActive( false);
            if( freeObject != null){
                _scrollObjects.Remove( freeObject);
                List<ScrollObject> pool;
                if( _objectPool.TryGetValue( freeObject.Id, out pool)){
                    pool.Add( freeObject);
                }
            }
        }
        /// <summary>
        /// Only queues objects that are currently live, and each only once; they stay live until
        /// the queue is drained at the end of Tick or in Reset.
        /// </summary>
        public void RemoveObject( ScrollObject removeObject){
            if( removeObject == null || ! _scrollObjects.Contains( removeObject)){
                return ;
            }
            if( ! _removeObjects.Contains( removeObject)){
                _removeObjects.Add( removeObject);
            }
        }
        /// <summary>
        /// Refills buffer with up to four template strips drawn for a weighted random record of the
        /// current difficulty. It keeps only requiredRecoverCount recovery cells, fills empty
        /// ground with Ground, and scatters 20 filler parts over the first rows. areaIndex is the
        /// strip index; here only its parity matters.
        /// </summary>
        void GenerateFieldStrip_( FieldStrip buffer, int areaIndex, int requiredRecoverCount){
            buffer.Clear();

            FieldStrip[] strips = new FieldStrip[4];

            // Model.Difficulty must lie between 1 and the highest record difficulty.
            var stripSet = _stripSet[ Model.Difficulty - 1];

            int recoverCount = 0;
            // Up to 10 draws are tried until the strips carry at least requiredRecoverCount
            // recovery cells; if none does, the last draw is used.
            for( int count = 0; count < 10; ++count){
                int probSum = 0;
                for( int i = 0; i < stripSet.Count; ++i){
                    var stripSource = stripSet[i];
                    probSum += stripSource.Probability;
                }
                // Weighted pick: n walks down the records' probabilities. With probabilities 3 and
                // 1, n = 2 stops at the first (2 - 3 < 0) and n = 3 at the second (0 - 1 < 0).
                int n = MathHelper.GenRand( 0, probSum);
                for( int i = 0; i < stripSet.Count; ++i){
                    var stripSource = stripSet[i];
                    int prob = stripSource.Probability;
                    n -= prob;
                    if( n < 0){
                        strips[0] = GetStripWithGroupName_( stripSource.Strip1);
                        strips[1] = GetStripWithGroupName_( stripSource.Strip2);
                        strips[2] = GetStripWithGroupName_( stripSource.Strip3);
                        strips[3] = GetStripWithGroupName_( stripSource.Strip4);
                        for( int j = 0; j < strips.Length; ++ j){
                            if( strips[j] == null){
                                strips[j] = _stripDefault;
                            }
                        }
                        break;
                    }
                }
                recoverCount = 0;
                for( int i = 0; i < strips.Length; ++i){
                    recoverCount += strips[i].RecoverCount;
                }
                if( recoverCount >= requiredRecoverCount){
                    break;
                }
            }

            // Sized at least 1, so the array exists even when there are no recovery cells.
            int[] recoverAddress = null;
            if( recoverCount > 0){
                recoverAddress = new int[ recoverCount];
            }else{
                recoverAddress = new int[ 1];
            }

            // Strips go into rows 10 to 49. unused is the slack left after their combined length,
            // and it is split into random gaps before each strip.
            int unused = 40;
            for( int i = 0; i < strips.Length; ++i){
                unused -= strips[i].Length;
            }

            int recoverIndex = 0;
            int placeIndex = 10;
            for( int i = 0; i < strips.Length; ++i){
                var strip = strips[i];
                if( strip.Length <= 0){ continue; }
                // For example, lengths 10, 10, 10 and 0 leave 10 spare. Gaps of 3, 4 and 2 place
                // the strips at rows 13-22, 27-36 and 39-48, and the empty strip is skipped.
                int n = MathHelper.GenRand( 0, unused);
                unused -= n;
                placeIndex += n;
                int j = placeIndex;
                for( int k = 0; k < strip.Length; ++k){
                    buffer.SetGroundId( j + k, strip.GetGroundId( k));
                    buffer.SetOutsideLeftId( j + k, strip.GetOutsideLeftId( k));
                    for( int l = 0; l < strip.Width; ++l){
                        int id = strip.GetPartsId( k, l);
                        buffer.SetPartsId( j + k, l, id);
                        // Records the flat cell index of each recovery part, so extra ones can be
                        // removed after the shuffle.
                        if( FieldStrip.IsRecoverId( id)){
                            recoverAddress[ recoverIndex] = buffer.PartsIndexAt( j + k, l);
                            recoverIndex ++;
                        }
                    }
                    buffer.SetOutsideRightId( j + k, strip.GetOutsideRightId( k));
                }
                placeIndex += strip.Length;
            }
            // Rows outside the placed strips get plain ground, so every row spawns.
            for( int k = 0; k < buffer.Length; ++k){
                if( buffer.GetGroundId( k) == 0){
                    buffer.SetGroundId( k, LandformId.Ground);
                }
            }

            // Shuffling first makes the kept recovery cells a random subset.
            for( int i = 0; i < recoverCount; ++i){
                int j = MathHelper.GenRand( 0, recoverCount);
                int tmp = recoverAddress[i];
                recoverAddress[i] = recoverAddress[j];
                recoverAddress[j] = tmp;
            }

            // Keeps the first requiredRecoverCount addresses; the rest become id 108 if they held
            // 111, or empty otherwise. With 3 found and 1 required, 1 stays and 2 change.
            for( int i = requiredRecoverCount; i < recoverCount; ++i){
                int id = buffer.GetCellWithIndex( recoverAddress[i]);
                if( id == 111){
                    id = 108;
                }else{
                    id = 0;
                }
                buffer.SetCellWithIndex( recoverAddress[i], id); 
            }

            // Odd strip indices start the filler at row 2 rather than row 0.
            int dummyAreaBegin = 0;
            if( areaIndex > 0 && (areaIndex % 2) == 1){
                dummyAreaBegin = 2;
            }

            // Places exactly 20 fillers in empty cells of rows dummyAreaBegin to 9; an occupied
            // cell repeats the iteration.
            for( int i = 0; i < 20; ++i){
                int x = MathHelper.GenRand( 0, _stripWidth);
                int row = MathHelper.GenRand( dummyAreaBegin, 10);
                if( buffer.GetPartsId( row, x) == 0){
                    // A filler id is a hundreds base from GenRand(2, 5) plus a small random
                    // offset.
                    int id = MathHelper.GenRand( 2, 5) * 100;
                    switch( id){
                    case 200:   id += MathHelper.GenRand( 0, 6); break;
                    case 300:   id += MathHelper.GenRand( 0, 6); break;
                    case 400:   id += MathHelper.GenRand( 0, 7); break;
                    }
                    buffer.SetPartsId( row, x, id);
                }else{
                    // retry
                    --i;
                    continue;
                }
            }
        }
        /// <summary>
        /// Builds one list for each difficulty from 1 up to the highest in the strip master;
        /// difficulties with no records get empty lists. Every record's Difficulty must be at least
        /// 1.
        /// </summary>
        void SetupStripSet_(){
            var set = Model.StripMaster;
            var records = set.Records;
            int maxDifficulty = 0;
            for( int i = 0; i < records.Count; ++i){
                var record = records[i];
                if( record.Difficulty > maxDifficulty){
                    maxDifficulty = record.Difficulty;
                }
            }
            for( int i = 0; i < maxDifficulty; ++i){
                _stripSet.Add( new List<GiantStripRecord>());
            }
            for( int i = 0; i < records.Count; ++i){
                var record = records[i];
                _stripSet[record.Difficulty - 1].Add( record);
            }
        }
        /// <summary>
        /// Adds every sample strip to the queue for its GroupName.
        /// </summary>
        void SetupStripMap_(){
            var strips = _stripSamples.Items;
            for( int i = 0; i < strips.Count; ++i){
                AddStripToGroup_( strips[i]);
            }
        }
        void AddStripToGroup_( FieldStrip strip){
            string groupName = strip.GroupName;
            StripQueue queue;
            if( ! _stripMap.TryGetValue( groupName, out queue)){
                queue = new StripQueue();
                _stripMap.Add( groupName, queue);
            }
            queue.Enqueue( strip);
        }
        /// <summary>
        /// Returns null when no queue has the group name, or when its queue is empty.
        /// </summary>
        FieldStrip GetStripWithGroupName_( string groupName){
            StripQueue queue;
            if( ! _stripMap.TryGetValue( groupName, out queue)){
                return null;
            }
            return queue.Dequeue();
        }
	}
}
