/*
 * A ScrollObject subtype that adds no behaviour of its own to the base class.
 */
using UnityEngine;
using TELSALIA.Process;

namespace Giant.Scene.Runner {
    public class ScrollObj001 : ScrollObject {
        // -------------------------------------------------- //
	}
}
